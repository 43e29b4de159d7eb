// The example story and its database, as they would be filled in the Unity inspector.
using System.Collections.Generic;
using UnityEngine;
using static Ui;

/// <summary>
/// Supplies the example's data. Fill puts three items, three characters with affection tiers, two
/// CG images and two custom variables into the database. Write appends dialogue nodes and choices
/// to core's lists. Node and Choice set the shared defaults, and each node then adds its own
/// effects. The story runs 0→1→2→3. Node 3 offers three choices leading to 4, 5 or 6, then play
/// goes on to 7, then randomly to 8 or 9, then to the timed choice at 10. From there it reaches 11,
/// 12 or 13. Node 13 loads build index 3 starting at node 20, and node 21 loads the credits, index
/// 2.
/// </summary>
public static class Story
{
    /// <summary>
    /// The values overlap (Alice and Courage are 0; Bob, Gold and Key are 1; Sam and Map are 2)
    /// because each group is used as an id in a different list: characters, custom variables and
    /// items.
    /// </summary>
    public const int Alice = 0, Bob = 1, Sam = 2, Courage = 0, Gold = 1, Key = 1, Map = 2;

    public static void Fill(CE_Database db)
    {
        // Categories 1 and 2 match the inventory buttons "Tools" and "Papers", which call
        // setCategory(1) and setCategory(2).
        db.items_list.Add(new Items { id = Key, name = "Key", image = Art("key"), description = "An old iron key.", category = 1 });
        db.items_list.Add(new Items { id = Map, name = "Map", image = Art("map"), description = "A map of the town.", category = 2 });
        db.items_list.Add(new Items { id = 3, name = "Coin", image = Art("coin"), description = "A shiny coin.", category = 1 });
        // The arguments are id, name, description, gender, age and starting affection; Bob starts
        // at 10, the others at 0.
        db.characters.Add(Character(Alice, "Alice", "Your guide through town.", 1, 21, 0));
        db.characters.Add(Character(Bob, "Bob", "Alice's neighbour.", 0, 24, 10));
        db.characters.Add(Character(Sam, "Sam", "A traveller nobody knows.", 2, 30, 0));
        db.cg_list.Add(new cg { id = 1, sprite = Art("cg_painting", 640, 360) });
        db.cg_list.Add(new cg { id = 2, sprite = Art("cg_sunset", 640, 360) });
        // Courage starts at 1 and is marked permanent; Gold starts at 3 and is not.
        db.custom_variables.Add(new customVariable { id = Courage, value = 1, permanent = true });
        db.custom_variables.Add(new customVariable { id = Gold, value = 3, permanent = false });
    }

    static info Character(int id, string name, string description, int gender, int age, int affection)
    {
        // The avatar art is named from the lowercased name, so "Alice" gives "alice_avatar" at
        // 64x64; every character has max_affection 100.
        info character = new info { id = id, name = name, description = description, gender = gender, age = age, current_affection = affection, max_affection = 100, avatar = Art(name.ToLower() + "_avatar", 64, 64) };
        // The affection tiers are 20, 50 and 100, in ascending order.
        character.affection_list.Add(new affection { minimum_affection_value = 20, relationship_status = "Stranger" });
        character.affection_list.Add(new affection { minimum_affection_value = 50, relationship_status = "Friend" });
        character.affection_list.Add(new affection { minimum_affection_value = 100, relationship_status = "Close friend" });
        return character;
    }

    static dialogue Node(int node, string speaker, string text, int next)
    {
        // The label is the node id plus at most 24 characters of text, so node 0 gets "0: Welcome
        // to the example s...". display_name is true for any speaker that is not null, even "".
        return new dialogue
        {
            node = node, label = node + ": " + (text.Length > 24 ? text.Substring(0, 24) + "..." : text), content = text, next_node = next,
            display_name = speaker != null, character_name = speaker, text_area_sensitive = true, dispawn_prev_options = true,
        };
    }

    static choice Choice(int node, string text, int next)
    {
        // The choice's label and content are the same text; node is the dialogue node it belongs
        // to.
        return new choice { node = node, label = text, content = text, next_node = next };
    }

    public static void Write(ChoiceEngineCore core, GameObject prefabs)
    {
        // These sprites are created once and reused by several nodes.
        Sprite alice = Art("alice", 300, 600), bob = Art("bob", 300, 600), street = Art("bg_street", 1280, 720);
        // The cat and balloon templates are made under the prefab holder and then only referenced
        // by nodes.
        GameObject cat = Picture(prefabs, "Cat", Art("cat", 200, 150)).gameObject;
        GameObject balloon = Picture(prefabs, "Balloon", Art("balloon", 50, 80)).gameObject;
        List<dialogue> d = core.dialogue_prefs;
        List<choice> c = core.choice_options;

        dialogue n = Node(0, "Narrator", "Welcome to the example story. Click the text to go on.", 1);
        n.change_background = true;
        n.background_image = street;
        n.change_sound = true;
        n.sound = Sound("theme");
        // One entry per character slot, with Alice in the first. In prefabs the cat takes the
        // third position; char_scale has a single entry.
        n.characters = new List<Sprite> { alice, null, null };
        n.prefabs = new List<GameObject> { null, null, cat };
        n.char_scale = new List<float> { 1.5f };
        d.Add(n);

        n = Node(1, "Alice", "Hello! Before we start, what is your name?", 2);
        n.requestPlayerName = true;
        n.characters = new List<Sprite> { alice };
        d.Add(n);

        // "[name]" stands where the name asked for at node 1 goes. The node sets Alice's affection
        // to 30, which clears the 20 that the "Call Bob" choice checks.
        n = Node(2, "Alice", "Nice to meet you, [name]. Take this key and this map.", 3);
        n.items = new List<int> { Key, Map };
        n.characters = new List<Sprite> { alice };
        n.affectionsToUpdate.Add(new affectionUpdate { character_id = Alice, set_affection = true, affection = 30 });
        d.Add(n);

        // Node 3 names itself as its next node and turns off text_area_sensitive, so the choices
        // below carry the story on. Its speaker is "" but displayPlayerName is set.
        n = Node(3, "", "Thank you! Where shall we go?", 3);
        n.displayPlayerName = true;
        n.text_area_sensitive = false;
        n.characters = new List<Sprite> { alice };
        d.Add(n);
        choice o = Choice(3, "Walk to the park", 4);
        // Courage by route to node 7: the park subtracts 2 and node 4 adds 2, so 1 - 2 + 2 = 1;
        // the library leaves 1 - 1 = 0; Bob sets it to 5.
        o.alterCustomVariable.Add(new alterCustomVariable { variableId = Courage, toSubtract = 2 });
        o.sound_on_click = true;
        o.sound = Sound("click", 0.2f);
        c.Add(o);
        o = Choice(3, "Open the old library (needs the key)", 5);
        o.itemCheck.Add(Key);
        // If the item check on Key fails, this choice sends play to the park (node 4) instead.
        o.next_node_item_fail = 4;
        c.Add(o);
        o = Choice(3, "Call Bob (needs Alice's trust)", 6);
        o.affectionsCheck.Add(new affectionCheck { characterId = Alice, minimumRequiredAffection = 20 });
        o.next_node_affection_fail = 4;
        // Besides the affection check with its fallback to node 4, this choice invokes the
        // function named "example" with no delay.
        o.functionsToInvoke.Add(new invokeInfo { functionName = "example", delay = 0 });
        c.Add(o);

        n = Node(4, "Alice", "The park is quiet today. Look, a balloon!", 7);
        n.change_background = true;
        n.background_image = Art("bg_park", 1280, 720);
        n.change_sound = true;
        n.fade = true;
        n.sound = Sound("park_theme");
        n.play_once = true;
        n.sound_once = Sound("birds", 2f);
        n.characters = new List<Sprite> { alice };
        n.animate_sprite = true;
        n.loop_animation = true;
        n.animation_sprites = new List<Sprite> { Art("alice_wave_1", 300, 600), Art("alice_wave_2", 300, 600) };
        n.animation_delay = 0.5f;
        n.affectionsToUpdate.Add(new affectionUpdate { character_id = Alice, increase_affection = true, affection = 10 });
        n.alterCustomVariables.Add(new alterCustomVariable { variableId = Courage, toAdd = 2 });
        // The balloon is placed at (200, 100, 0) with the custom scale (2, 2, 1).
        n.objectsToSpawn.Add(new objectSpawnData { prefabToSpawn = balloon, coordinates = new Vector3(200, 100, 0), setCustomScale = true, customScale = new Vector3(2, 2, 1) });
        d.Add(n);

        n = Node(5, "Narrator", "Dusty shelves everywhere. Behind them hangs an old painting.", 7);
        n.change_background = true;
        n.background_image = Art("bg_library", 1280, 720);
        n.kill_previous_clip = true;
        n.characters = new List<Sprite> { alice };
        n.animate_sprite = true;
        n.animation_sprites = new List<Sprite> { Art("alice_surprised_1", 300, 600), Art("alice_surprised_2", 300, 600) };
        n.animation_delay = 0.5f;
        n.cg_to_unlock.Add(1);
        n.functionsToInvoke.Add(new invokeInfo { functionName = "example", delay = 0.5f });
        // Bob's affection field is spelled as the type defines it.
        n.affectionsToUpdate.Add(new affectionUpdate { character_id = Bob, descrease_affection = true, affection = 5 });
        n.alterCustomVariables.Add(new alterCustomVariable { variableId = Courage, toSubtract = 1 });
        d.Add(n);

        n = Node(6, "Bob", "Hi! It is raining, come in.", 7);
        n.setBackgroundVideo = true;
        // The clip carries only a name, so Game.Screen would print it as "video: rain (loop)"
        // while it plays.
        n.backgroundVideo = new UnityEngine.Video.VideoClip { name = "rain" };
        n.loopBackgroundVideo = true;
        // Bob appears in the second slot and the first is left empty.
        n.characters = new List<Sprite> { null, bob };
        n.affectionsToUpdate.Add(new affectionUpdate { character_id = Bob, set_affection = true, affection = 50 });
        n.alterCustomVariables.Add(new alterCustomVariable { variableId = Courage, setExactValue = true, toSet = 5 });
        d.Add(n);

        n = Node(7, "Narrator", "Later that day...", 8);
        n.DisableBackgroundImage = true;
        n.next_is_random = true;
        // Node 7 picks 8 or 9 at random, and its Courage check names 9 as the redirect when the
        // check fails.
        n.random_nodes = new List<int> { 8, 9 };
        n.variableCheck.Add(new variableCheck { variableId = Courage, checkMoreThan = true, valueToCheck = 0, redirectNodeIdOnCheckFail = 9 });
        d.Add(n);

        n = Node(8, "Narrator", "A cat crosses your path.", 10);
        n.change_background = true;
        n.background_image = street;
        d.Add(n);

        n = Node(9, "Narrator", "A dog barks at you.", 10);
        n.change_background = true;
        n.background_image = street;
        d.Add(n);

        // Like node 3, node 10 loops to itself; the countdown set in Scenes redirects from here to
        // node 11.
        n = Node(10, "Alice", "The sun sets. Quick, decide!", 10);
        n.text_area_sensitive = false;
        n.characters = new List<Sprite> { alice };
        d.Add(n);
        o = Choice(10, "Climb the hill (needs courage)", 12);
        // This choice checks Courage against 1 and falls back to node 11.
        o.variableCheck.Add(new variableCheck { variableId = Courage, checkMoreThan = true, valueToCheck = 1, redirectNodeIdOnCheckFail = 11 });
        c.Add(o);
        o = Choice(10, "Let fate decide", 13);
        o.next_is_random = true;
        o.random_nodes = new List<int> { 12, 13 };
        c.Add(o);

        d.Add(Node(11, "Narrator", "You hesitated, and the moment passed.", 13));
        d.Add(Node(12, "Narrator", "From the hilltop the whole town glows.", 13));

        n = Node(13, "Narrator", "This is the end of chapter 1. Click to go on.", 20);
        n.loadLevelOnClick = true;
        // Build index 3 is chapter_2, built by the same GameScene method, and play starts there at
        // node 20, which is also next_node.
        n.loadLevelBuildSettingsIndex = 3;
        n.fadeOnLoading = true;
        n.customStartingNode = 20;
        d.Add(n);

        n = Node(20, "Narrator", "Chapter 2: the next morning.", 21);
        n.change_background = true;
        n.background_image = street;
        n.change_sound = true;
        n.sound = Sound("morning_theme");
        d.Add(n);

        n = Node(21, "Narrator", "The end. Click to see the credits.", 0);
        n.loadLevelOnClick = true;
        // Build index 2 is the credits scene.
        n.loadLevelBuildSettingsIndex = 2;
        d.Add(n);
    }
}
