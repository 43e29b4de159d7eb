/*
 * Tests quick save and load, named saves with thumbnails, and the confirm prompts for overwriting,
 * loading and deleting. It also covers saves made in another scene, the save icon, rejection of
 * save files holding another type, CGs kept across games, and the main menu's load screen. Each
 * save writes a .dat file with a .png thumbnail into the test's own folder, which File resolves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J17 to J19: saving and loading, in the game and from the main menu, and unlocked CGs across games.
public class SaveTests : Play
{
    public SaveTests() { NewGame(); }

    /// <summary>
    /// The path of a file in this test's save folder.
    /// </summary>
    string File(string name) { return Path.Combine(folder, name); }

    /// <summary>
    /// Names a new save through the escape menu; an empty name falls back to "save".
    /// </summary>
    void NewSave(string name) { Do("key escape", "press Save", "press New save", "type Save " + name, "press Save"); }

    [Fact]
    public void QuickLoadBringsBackTheQuickSavedGame()
    {
        // Node 2 hands out the items, and node 4 brings the park background, its music and Courage
        // 3.
        Jump(2);
        Jump(4);
        Db.custom_variables[Story.Gold].value = 7;
        Do("key escape", "press Quick save");
        Assert.True(System.IO.File.Exists(File("playerData.dat")) && System.IO.File.Exists(File("playerData.png")));
        // These changes come after the save, and the load must undo them: node 6, a dropped item
        // and five seconds of play.
        Jump(6);
        Db.items_list[0].obtained = false;
        Do("wait 5", "key escape", "press Quick load");
        // State comes back as nodes 0, 2 and 4 left it. Gold, set to 7 by hand before the save,
        // reads 0. Alice's 40 is the 30 seen after node 2 plus the 10 that node 4 gives alone.
        Assert.Equal(new[] { 0, 2, 4 }, Core.nodes);
        Assert.Equal(Dialogue(4).content, Text);
        Assert.Equal("bg_park", Core.background_object.GetComponent<Image>().sprite.name);
        AudioSource music = Core.GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.clip.name == "park_theme" && music.volume == 1f);
        Assert.Equal(new[] { 40, 10, 0 }, Db.characters.Select(c => c.current_affection));
        Assert.True(Db.items_list[0].obtained);
        Assert.Equal(3, Db.custom_variables[Story.Courage].value);
        Assert.Equal(0, Db.custom_variables[Story.Gold].value);
    }

    [Fact]
    public void ASaveOnANodeWithChoicesLoadsWithItsChoices()
    {
        Jump(3);
        // The last wait lets the restored node's text finish, so its choices show.
        Do("wait 3", "key escape", "press Quick save", "key escape", "press Quick load", "wait 1");
        Assert.Contains("[1] Walk to the park\n[2] Open the old library (needs the key)\n[3] Call Bob (needs Alice's trust)", screen);
        Do("press Walk to the park");
        Assert.Equal(4, Node);
    }

    [Fact]
    public void NewSavesAreNumberedWithAThumbnailShownOnTheirSlot()
    {
        // Two saves named "trip" become trip_0 and trip_1, and the unnamed one becomes save_0.
        NewSave("trip");
        NewSave("trip");
        NewSave("");
        Assert.True(new[] { "trip_0", "trip_1", "save_0" }.All(n => System.IO.File.Exists(File(n + ".dat")) && System.IO.File.Exists(File(n + ".png"))));
        Do("key escape", "press Load");
        Assert.Equal(3, screen.Split('\n').Count(l => l.EndsWith("[image 256x144]")));
        Assert.Contains("trip_1 : ", screen);
    }

    [Fact]
    public void OverwriteLoadAndDeleteActOnlyOnTheConfirmButton()
    {
        Jump(4);
        NewSave("trip");
        Jump(7);
        // Pressing an existing slot only asks to overwrite. Close leaves trip_0 at node 4, as the
        // next load shows.
        Do("key escape", "press Save", "press trip_0");
        Assert.Contains("Overwrite save file \"trip_0.dat\" ?", screen);
        Do("press Close", "key escape", "press Load", "press trip_0", "press Yes");
        Assert.Equal(4, Node);
        Jump(7);
        // This time Yes overwrites trip_0 with node 7.
        Do("key escape", "press Save", "press trip_0", "press Yes", "press Close", "key escape", "press Load", "press trip_0", "press Yes");
        Assert.Equal(7, Node);
        // Delete only asks. The file stays until Yes removes both the .dat and its thumbnail, and
        // the list then drops it.
        Do("key escape", "press Load", "press Delete");
        Assert.Contains("Delete file \"trip_0.dat\" ?", screen);
        Assert.True(System.IO.File.Exists(File("trip_0.dat")));
        Do("press Yes");
        Assert.False(System.IO.File.Exists(File("trip_0.dat")) || System.IO.File.Exists(File("trip_0.png")));
        Assert.DoesNotContain("trip_0", screen);
    }

    [Fact]
    public void ASaveFromAnotherSceneLoadsThatSceneFirst()
    {
        // Node 13 leads to chapter_2, where a click moves from the starting node 20 to node 21.
        Jump(13);
        Do("wait 3", "click", "wait 2", "click");
        Assert.Equal("chapter_2", Scene);
        Assert.Equal(21, Node);
        NewSave("chapter");
        Do("key escape", "press Main menu", "wait 2", "press New game", "wait 1");
        Assert.Equal("game", Scene);
        // Loading from the game scene switches to chapter_2 first. The played nodes are that
        // chapter's own, starting at 20.
        Do("key escape", "press Load", "press chapter", "press Yes", "wait 0.1");
        Assert.Equal("chapter_2", Scene);
        Assert.Equal(new[] { 20, 21 }, Core.nodes);
        Assert.Equal(Dialogue(21).content, Text);
    }

    [Fact]
    public void TheSaveIconShowsWhileSavingAndHidesAfter()
    {
        Do("key escape", "press Quick save", "wait 0.5");
        Assert.Contains("[save_icon]", screen);
        Do("wait 3");
        Assert.DoesNotContain("[save_icon]", screen);
        // A second save while the icon is still showing keeps it up, and it still hides 3 seconds
        // later.
        Do("key escape", "press Quick save", "wait 0.5", "key escape", "press Quick save", "wait 0.5");
        Assert.Contains("[save_icon]", screen);
        Do("wait 3");
        Assert.DoesNotContain("[save_icon]", screen);
    }

    [Fact]
    public void ASaveFileHoldingAnotherTypeIsRefusedBeforeItIsBuilt()
    {
        // A file with the save's name that holds a List<string> must be refused, from the game's
        // quick load and from the main menu's load screen alike.
        using (FileStream file = System.IO.File.Create(File("playerData.dat")))
            new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
        string output = Output(() => Do("key escape", "press Quick load"));
        Assert.Contains("SerializationException: Unexpected type in save file", output);
        Do("key escape", "press Main menu", "wait 2", "press Load game");
        output = Output(() => Do("press playerData", "press Yes"));
        Assert.Contains("SerializationException: Unexpected type in save file", output);
    }

    [Fact]
    public void UnlockedCgsAreKeptAcrossGames()
    {
        Jump(5);
        Do("key escape", "press Quick save");
        // Quick save also writes data.gdat, which keeps CG unlocks when a new game starts back at
        // node 0.
        Assert.True(System.IO.File.Exists(File("data.gdat")));
        Do("key escape", "press Main menu", "wait 2", "press New game", "wait 1");
        Assert.Equal(0, Node);
        Assert.True(Db.cg_list[0].unlocked);
        Assert.False(Db.cg_list[1].unlocked);
    }

    [Fact]
    public void TheMainMenuListsLoadsAndDeletesSaves()
    {
        Jump(4);
        NewSave("park");
        Jump(7);
        NewSave("later");
        Do("key escape", "press Main menu", "wait 2", "press Load game");
        Assert.Contains("] park_0 : ", screen);
        string[] lines = screen.Split('\n');
        // Each save's line is followed by its delete button's line. The press uses the text
        // between the brackets at the start of that line, so a line such as "[5] …" gives "5".
        string delete = lines[System.Array.FindIndex(lines, l => l.Contains("] later_0 : ")) + 1];
        Do("press " + delete.Substring(1, delete.IndexOf(']') - 1));
        Assert.Contains("Delete file \"later_0.dat\" ?", screen);
        Do("press Yes");
        Assert.False(System.IO.File.Exists(File("later_0.dat")));
        // park_0 loads into the game scene at node 4 with Alice at 10, which is node 4's raise
        // alone.
        Do("press park_0", "press Yes", "wait 1");
        Assert.Equal("game", Scene);
        Assert.Equal(4, Node);
        Assert.Equal(10, Db.characters[Story.Alice].current_affection);
        // Exit asks first, and Quit then requests that the application quit.
        Do("key escape", "press Main menu", "wait 2", "press Exit", "press Quit");
        Assert.True(Engine.QuitRequested);
    }
}
