/*
 * Drives a branching conversation by node id. gen looks up the dialogue entry for a node and
 * applies what it configures to the scene: text, character sprites or prefabs, background image or
 * video, music, items, custom variables, affection, unlocked CGs, invoked functions and choice
 * buttons. The nodes list is the shared history, and its last element is the current node. Within
 * this class, Start seeds it, and each advance appends the next id before calling gen, either
 * through genAdd from skipEnum or directly from genText. Coroutine handles for typing, music fades
 * and skipping are kept in fields so a new run can stop the previous one. Up to three AudioSource
 * components on this GameObject are used by index: music, one-shot clips and the typing sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Meant to exist once per scene: Awake keeps the first instance in core and destroys the
/// GameObject of any later one.
/// </summary>
public class ChoiceEngineCore : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first instance that wakes; later instances leave it unchanged.
    /// </summary>
    public static ChoiceEngineCore core;

    /// <summary>
    /// When true, gen hands the node text to the genText coroutine, which types it character by
    /// character and spawns the choice options only after typing ends. When false, the text appears
    /// at once.
    /// </summary>
    [Space(10)]
    [Header("Animate text ?")]
    [Space(5)]
    public bool print_text;

    /// <summary>
    /// Read only by genText, so it has an effect only while print_text is on; each typed character
    /// restarts the clip on the third AudioSource.
    /// </summary>
    [Space(10)]
    [Header("Play sound along with animation ?")]
    [Space(5)]
    public bool print_sound;

    [Tooltip("Make sure that the duration of the clip is shorter than the animation speed.")]
    public AudioClip print_sound_clip;

    [Space(10)]
    [Header("Enable debugging ? - Recommended throughout development.")]
    [Space(5)]
    public bool debugging;

    /// <summary>
    /// Instantiated once per choice option by spawnOptions; it needs a CE_Choices component and a
    /// child named Content that carries a Text component.
    /// </summary>
    public GameObject dialogue_option_prafab;

    /// <summary>
    /// Start can replace this with a PlayerPrefs entry keyed by the active scene's build index.
    /// </summary>
    [Space(10)]
    [Header("The node to be loaded at the beginning of the game ?.")]
    [Space(5)]
    public int starting_node;

    public GameObject dialogue_text_object;

    [Space(10)]
    [Header("Object containing the background image.")]
    [Space(5)]
    public GameObject background_object;

    [Space(10)]
    [Header("Object containing the background video player.")]
    [Space(5)]
    public GameObject videoPlayerObject;

    /// <summary>
    /// While true, every gen call starts skipEnum, which advances to the next node after
    /// skipWaitTime unless the node waits for player input.
    /// </summary>
    [Space(10)]
    [Header("Skip until next decision point is reached.")]
    [Space(5)]
    public bool skip;

    /// <summary>
    /// Handle to the running music fade, either FadeAudioOnStart or volumeChange, kept so that a
    /// new fade or an immediate clip change can stop it first.
    /// </summary>
    [HideInInspector]
    public Coroutine soundCoroutine;

    /// <summary>
    /// Handle to the running genText typing. gen stops it before starting another, so two nodes
    /// don't type into the text object at once.
    /// </summary>
    [HideInInspector]
    public Coroutine textCoroutine;

    /// <summary>
    /// Target level for music fades and for immediate clip changes; applySettings sets it from
    /// volumeSlider.
    /// </summary>
    [Space(10)]
    [Header("In-game volume.")]
    [Space(5)]
    [Range(0f, 1f)]
    [HideInInspector]
    public float soundVolume = 1f;

    /// <summary>
    /// When false, items are still marked obtained, but no names are queued for itemNotification.
    /// </summary>
    [Space(10)]
    [Header("Display item notifications ?")]
    [Space(5)]
    public bool itemNotifications = true;

    /// <summary>
    /// Slot l shows characters[l] of the current entry or, when that is null, prefabs[l]; slots
    /// beyond both lists are hidden.
    /// </summary>
    [Space(10)]
    [Header("Character sprite object list.")]
    [Space(5)]
    public List<Transform> char_spawn_points = new List<Transform>();

    /// <summary>
    /// Filled in order by spawnOptions; their count caps how many choices a node can show.
    /// </summary>
    [Space(10)]
    [Header("Spawn points of conversation option prefabs.")]
    [Space(5)]
    public List<Transform> dialogue_option_spawn_points = new List<Transform>();

    public GameObject char_name_object;

    public GameObject options_area;

    /// <summary>
    /// Read by genText after typing ends and by gen, which turns it off on nodes that wait for
    /// input; switchAuto keeps the label and clickCatcher in step with it.
    /// </summary>
    [Space(10)]
    [Header("Auto text progression.")]
    public bool auto = true;

    /// <summary>
    /// Pause genText waits after typing finishes before advancing; applySettings sets it from
    /// autoSlider.
    /// </summary>
    [Header("Auto delay (seconds).")]
    [Space(5)]
    public float autoWaitTime = 1f;

    /// <summary>
    /// Pause skipEnum waits before advancing; applySettings sets it from skipSlider.
    /// </summary>
    [Header("Skip delay (seconds).")]
    [Space(5)]
    public float skipWaitTime = 1f;

    /// <summary>
    /// Seconds between characters in genText. A 40-character line takes about 41 × 0.05 = 2.05
    /// seconds, since the empty string is shown first.
    /// </summary>
    public float animation_speed = 0.05f;

    /// <summary>
    /// Label whose text switchAuto rewrites to show the auto state.
    /// </summary>
    public GameObject autoText;
    /// <summary>
    /// History of visited node ids, with the last element as the current node. genText receives it,
    /// and playSpriteAnimation polls it to know when to stop, so callers append before calling gen.
    /// </summary>
    public List<int> nodes = new List<int>();
    /// <summary>
    /// Option objects queued for destruction: gen fills it when a node clears previous options,
    /// then destroys and empties it after the new options are spawned.
    /// </summary>
    public List<Transform> toDestroy = new List<Transform>();
    public GameObject skipText;

    /// <summary>
    /// Searched by node id in gen; only the first entry with a given node is applied.
    /// </summary>
    [Space(5)]
    [Header("Conversation configuration.")]
    [Space(5)]
    public List<dialogue> dialogue_prefs = new List<dialogue>();

    /// <summary>
    /// Every entry whose node equals the current node becomes a choice button, in list order.
    /// </summary>
    [Space(10)]
    [Header("Conversation options configuration.")]
    [Space(5)]
    public List<choice> choice_options = new List<choice>();

    [Space(10)]
    [Header("Fade Screen On (this) Level Load?")]
    [Space(5)]
    public bool fadeInOnLoad = true;

    [Space(10)]
    [Header("Fade Sound On (this) Level Load?")]
    [Space(5)]
    public bool fadeSoundOnStart = true;

    [Space(10)]
    [Header("Fade Sound On (this) Level Transition?")]
    [Space(5)]
    public bool fadeSoundOnTransition = true;

    /// <summary>
    /// Seconds between volume steps in FadeAudioOnStart. With 0.01 s and a step of 0.001, reaching
    /// volume 1 takes 1000 steps: about 10 seconds, or longer at low frame rates.
    /// </summary>
    [Space(10)]
    [Header("Audio fade delay/speed at the start of the level")]
    [Space(5)]
    public float audio_fade_delay = 0.01f;
    /// <summary>
    /// Volume added per step by FadeAudioOnStart.
    /// </summary>
    public float audio_fade_speed = 0.001f;

    /// <summary>
    /// Used by volumeChange for both the fade out and the fade in. With 0.1 s and 0.01, going from
    /// 1 to 0 takes 100 steps, about 10 seconds, and the same again back up.
    /// </summary>
    [Space(10)]
    [Header("Audio fade delay/speed for transitions between sounds")]
    [Space(5)]
    public float audio_transitions_fade_delay = 0.1f;
    public float audio_transitions_fade_speed = 0.01f;

    /// <summary>
    /// Index into dialogue_prefs of the entry gen found for the current node, or -1 when none
    /// matched; it decides whether the text area accepts clicks.
    /// </summary>
    private int latest_node_index = -1;
    /// <summary>
    /// Active only while auto is on, as set by switchAuto.
    /// </summary>
    public GameObject clickCatcher;

    /// <summary>
    /// Shown by gen on nodes with requestPlayerName.
    /// </summary>
    public GameObject requestForm;
    /// <summary>
    /// Item names waiting to be shown. itemNotification takes from the end, so the most recently
    /// added name is shown first.
    /// </summary>
    public List<string> notifications = new List<string>();
    public GameObject notification_Object;

    // User Settings

    public Slider volumeSlider;
    /// <summary>
    /// Read by applySettings, along with volumeSlider and skipSlider.
    /// </summary>
    public Slider autoSlider;
    public Slider skipSlider;

    // KeyBindings
    public InputField logInput;
    /// <summary>
    /// Their text is copied as typed into CE_KeyBindings by applySettings.
    /// </summary>
    public InputField hideUIinput;
    public InputField dialogueTreeInput;

    // Generate a conversation node.
    public void gen(int i, bool start)
    {
        // Reset first so that a node id with no entry leaves it at -1, which makes the text area
        // non-clickable below.
        latest_node_index = -1;
        // Linear search; the break at the end of the body means only the first entry with node i
        // is applied.
        for (int a = 0; a < dialogue_prefs.Count; a++)
        {
            if (dialogue_prefs[a].node == i)
            {
                latest_node_index = a;
                if (print_text)
                {
                    // Auto-advance is switched off on nodes that must wait for the player: level
                    // loads, name requests, and nodes that own choice options. switchAuto toggles,
                    // so each check runs only while auto is still on.
                    if (auto)
                    {
                        if (dialogue_prefs[a].loadLevelOnClick || dialogue_prefs[a].requestPlayerName)
                        {
                            switchAuto();
                        }
                        for (int other = 0; auto && other < choice_options.Count; other++)
                        {
                            if (dialogue_prefs[a].node == choice_options[other].node)
                            {
                                switchAuto();
                                break;
                            }
                        }
                    }
                    // start is true only from Start, where the first node's text is put in
                    // directly instead of typed.
                    if (!start)
                    {
                        if (textCoroutine != null)
                        {
                            StopCoroutine(textCoroutine);
                        }
                        // Passes the current node, the entry's next_node, the entry index a and
                        // the node id i; genText later uses a for the checks and i for spawning
                        // options.
                        textCoroutine = StartCoroutine(genText(dialogue_text_object.GetComponent<Text>(), dialogue_prefs[a].content, nodes[nodes.Count - 1], dialogue_prefs[a].next_node, a, i));
                    }
                    else
                    {
                        dialogue_text_object.GetComponent<Text>().text = dialogue_prefs[a].content;
                    }
                }
                else
                {
                    dialogue_text_object.GetComponent<Text>().text = dialogue_prefs[a].content;
                }

                bool spawnUpdate = false;
                if (dialogue_prefs[a].items.Count > 0)
                {
                    // Every database item with a matching id is marked obtained. With
                    // notifications on, one name is queued per match, so an id listed twice on the
                    // node queues two notifications.
                    foreach (int j in dialogue_prefs[a].items)
                    {
                        foreach (Items item in CE_Database.core.items_list)
                        {
                            if (item.id == j)
                            {
                                item.obtained = true;
                                if (itemNotifications)
                                {
                                    notifications.Add(item.name);
                                    spawnUpdate = true;
                                }
                            }
                        }
                    }
                    if (itemNotifications && spawnUpdate)
                    {
                        // Shows only the newest queued name; earlier ones stay in notifications.
                        itemNotification();
                        spawnUpdate = false;
                    }
                }

                // sSpawnRef and pSpawnRef hold, per slot, the slot index when a sprite or prefab
                // is assigned and -1 when it is null. For characters [A, null, B], sSpawnRef is
                // [0, -1, 2].
                List<int> sSpawnRef = new List<int>();
                List<int> pSpawnRef = new List<int>();

                for (int g = 0; g < dialogue_prefs[a].characters.Count; g++)
                {
                    if (dialogue_prefs[a].characters[g] != null)
                    {
                        sSpawnRef.Add(g);
                    }
                    else
                    {
                        sSpawnRef.Add(-1);
                    }
                }
                for (int z = 0; z < dialogue_prefs[a].prefabs.Count; z++)
                {
                    if (dialogue_prefs[a].prefabs[z] != null)
                    {
                        pSpawnRef.Add(z);
                    }
                    else
                    {
                        pSpawnRef.Add(-1);
                    }

                }

                // Each slot first loses all its child objects, then shows its sprite if one is
                // assigned. The prefab is considered only if the slot ended up inactive, so a
                // sprite wins over a prefab at the same index.
                for (int l = 0; l < char_spawn_points.Count; l++)
                {
                    foreach (Transform t in char_spawn_points[l].transform)
                    {
                        Destroy(t.gameObject);
                    }

                    if (sSpawnRef.Count > l)
                    {
                        if (sSpawnRef[l] <= -1)
                        {
                            char_spawn_points[l].gameObject.SetActive(false);
                        }
                        else
                        {

                            // The Image may have been disabled by an earlier node that used this
                            // slot for a prefab, so it is re-enabled here.
                            char_spawn_points[l].gameObject.GetComponent<Image>().enabled = true;
                            char_spawn_points[l].gameObject.SetActive(true);
                            if (dialogue_prefs[a].animate_sprite && dialogue_prefs[a].animation_sprites.Count > 0)
                            {
                                // Only the slot named by animation_spawn is animated; the
                                // coroutine sets its first frame before returning, because it runs
                                // up to its first yield. Other slots get their static sprite.
                                if (dialogue_prefs[a].animation_spawn == l)
                                {
                                    StartCoroutine(playSpriteAnimation(dialogue_prefs[a].animation_sprites, dialogue_prefs[a].loop_animation, dialogue_prefs[a].animation_spawn, dialogue_prefs[a].node, dialogue_prefs[a].animation_delay));
                                }
                                else
                                {
                                    char_spawn_points[l].GetComponent<Image>().sprite = dialogue_prefs[a].characters[l];
                                    char_spawn_points[l].GetComponent<Image>().GetComponent<Image>().SetNativeSize();
                                }
                            }
                            else
                            {
                                char_spawn_points[l].GetComponent<Image>().sprite = dialogue_prefs[a].characters[l];
                                char_spawn_points[l].GetComponent<Image>().GetComponent<Image>().SetNativeSize();

                                if (dialogue_prefs[a].animate_sprite && debugging && dialogue_prefs[a].animation_sprites.Count <= 0)
                                {

                                    Debug.Log("The animate_sprite variable is set to true forever the animation sprite list is empty. Node: " + dialogue_prefs[a].node);

                                }
                            }

                            // Scale the character sprite.
                            if (dialogue_prefs[a].char_scale.Count - 1 >= l && dialogue_prefs[a].char_scale[l] > 0)
                            {
                                // Multiplies the current size, which SetNativeSize just set on the
                                // static path: a 200×400 sprite with scale 1.5 becomes 300×600. A
                                // missing entry or a scale of zero or less leaves the size as it
                                // is.
                                char_spawn_points[l].GetComponent<RectTransform>().sizeDelta = new Vector2(char_spawn_points[l].GetComponent<RectTransform>().sizeDelta.x * dialogue_prefs[a].char_scale[l], char_spawn_points[l].GetComponent<RectTransform>().sizeDelta.y * dialogue_prefs[a].char_scale[l]);
                            }

                        }
                    }
                    else
                    {
                        // Slots beyond the character list are hidden here and may be reused for a
                        // prefab below.
                        char_spawn_points[l].gameObject.SetActive(false);
                    }

                    if (!char_spawn_points[l].gameObject.activeSelf)
                    {
                        if (pSpawnRef.Count > l)
                        {
                            if (pSpawnRef[l] > -1)
                            {
                                // The slot's own Image is disabled so that only the instantiated
                                // prefab shows.
                                char_spawn_points[l].gameObject.GetComponent<Image>().enabled = false;
                                char_spawn_points[l].gameObject.SetActive(true);
                                Instantiate(dialogue_prefs[a].prefabs[l], char_spawn_points[l].transform);
                            }
                            else
                            {
                                char_spawn_points[l].gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            char_spawn_points[l].gameObject.SetActive(false);
                        }
                    }
                }

                // Applied on every node, so the background comes back unless each node that wants
                // it hidden sets the flag.
                if (dialogue_prefs[a].DisableBackgroundImage)
                {
                    background_object.SetActive(false);
                }
                else
                {
                    background_object.SetActive(true);
                }

                if (dialogue_prefs[a].change_background)
                {
                    background_object.GetComponent<Image>().sprite = dialogue_prefs[a].background_image;
                    // Showing an image stops a playing background video. If setBackgroundVideo is
                    // also set, the block below starts a video again.
                    if (videoPlayerObject.activeSelf)
                    {
                        videoPlayerObject.GetComponent<UnityEngine.Video.VideoPlayer>().Stop();
                        videoPlayerObject.SetActive(false);
                    }
                }

                if (dialogue_prefs[a].setBackgroundVideo)
                {
                    // Stopped before the clip is swapped so that the new clip starts from its
                    // beginning.
                    videoPlayerObject.GetComponent<UnityEngine.Video.VideoPlayer>().Stop();
                    videoPlayerObject.GetComponent<UnityEngine.Video.VideoPlayer>().clip = dialogue_prefs[a].backgroundVideo;
                    videoPlayerObject.GetComponent<UnityEngine.Video.VideoPlayer>().isLooping = dialogue_prefs[a].loopBackgroundVideo;
                    if (!videoPlayerObject.activeSelf)
                    {
                        videoPlayerObject.SetActive(true);
                    }
                    videoPlayerObject.GetComponent<UnityEngine.Video.VideoPlayer>().Play();
                }

                // Spawn objects.
                if (GameObject.FindWithTag("ObjectHolder") != null)
                {
                    // Every child of the tagged holder is removed on each node, even when the node
                    // spawns nothing. Without a tagged object, nothing is cleared or spawned.
                    GameObject oHolder = GameObject.FindWithTag("ObjectHolder");
                    foreach (Transform child in oHolder.transform)
                    {
                        Destroy(child.gameObject);
                    }
                    foreach (objectSpawnData f in dialogue_prefs[a].objectsToSpawn)
                    {
                        // The coordinates are used as a world position, with the holder as parent
                        // and no rotation.
                        GameObject spawn = Instantiate(f.prefabToSpawn, f.coordinates, Quaternion.identity, oHolder.transform);
                        if (f.setCustomScale)
                        {
                            spawn.transform.localScale = f.customScale;
                        }
                    }
                }

                if (dialogue_prefs[a].requestPlayerName)
                {
                    requestForm.SetActive(true);
                }

                AudioSource audio1, audio3;

                // Needs at least two AudioSource components: index 0 carries looping music and
                // index 1 carries one-shot clips.
                AudioSource[] audios = GetComponents<AudioSource>();

                audio1 = audios[0];
                audio3 = audios[1];

                if (dialogue_prefs[a].change_sound)
                {
                    if (dialogue_prefs[a].fade)
                    {
                        if (soundCoroutine != null)
                        {
                            StopCoroutine(soundCoroutine);
                        }
                        // The fade lowers the current music to zero, swaps in the new clip and
                        // raises it back to soundVolume; any running fade is stopped first so two
                        // fades don't fight over the volume.
                        soundCoroutine = StartCoroutine(volumeChange(audio1, dialogue_prefs[a].sound));
                    }
                    else
                    {
                        // A running fade is stopped, or it would swap its clip back in later. The
                        // fade-in of a level start is kept.
                        if (!start)
                        {
                            sCoroutine();
                            // Volume is restored because a stopped fade may have left it partway.
                            audio1.volume = soundVolume;
                        }
                        audio1.Stop();
                        audio1.clip = dialogue_prefs[a].sound;
                        // Node music loops until a later node changes or stops it.
                        audio1.loop = true;
                        audio1.Play();
                    }
                }

                if (dialogue_prefs[a].kill_previous_clip)
                {
                    // Runs before play_once, so a node can both cut the old one-shot clip and
                    // start a new one.
                    audio3.Stop();
                }

                if (dialogue_prefs[a].play_once)
                {
                    audio3.Stop();
                    // The one-shot source plays sound_once without looping.
                    audio3.clip = dialogue_prefs[a].sound_once;
                    audio3.loop = false;
                    audio3.Play();
                }

                foreach (alterCustomVariable j in dialogue_prefs[a].alterCustomVariables)
                {
                    // A variable id that isn't found is logged and skipped.
                    int id = findCustomVariableIndexById(j.variableId);
                    int subtract = j.toSubtract;
                    int add = j.toAdd;
                    bool setExactValue = j.setExactValue;
                    int exactValue = j.toSet;
                    if (id != -1)
                    {
                        if (!setExactValue)
                        {
                            if (subtract != 0)
                            {
                                // Subtraction happens before addition: a value of 10 with subtract
                                // 3 and add 5 gives 12. setExactValue ignores both.
                                CE_Database.core.custom_variables[id].value = CE_Database.core.custom_variables[id].value - subtract;
                            }
                            if (add != 0)
                            {
                                CE_Database.core.custom_variables[id].value = CE_Database.core.custom_variables[id].value + add;
                            }
                        }
                        else
                        {
                            CE_Database.core.custom_variables[id].value = exactValue;
                        }
                    }
                    else
                    {
                        Debug.Log("Invalid custom variable index.");
                    }
                }

                bool updateAffection = false;
                foreach (affectionUpdate j in dialogue_prefs[a].affectionsToUpdate)
                {
                    int affection = j.affection;
                    int character_id = j.character_id;
                    int character_index = findCharacterIndexById(character_id);
                    info character = CE_Database.core.characters[character_index];
                    // Raising clamps at max_affection. With a max of 100 and a current value of 95,
                    // adding 10 gives 100.
                    if (j.increase_affection)
                    {
                        if (character.max_affection >= character.current_affection + affection)
                        {
                            CE_Database.core.characters[character_index].current_affection += affection;
                        }
                        else
                        {
                            CE_Database.core.characters[character_index].current_affection = character.max_affection;
                        }
                    }
                    else if (j.descrease_affection)
                    {
                        // Lowering clamps at zero: a current value of 4 lowered by 10 becomes 0.
                        if (character.current_affection - affection >= 0)
                        {
                            CE_Database.core.characters[character_index].current_affection -= affection;
                        }
                        else
                        {
                            CE_Database.core.characters[character_index].current_affection = 0;
                        }
                    }
                    else if (j.set_affection)
                    {
                        // Setting clamps into the range 0 to max_affection; with a max of 100, a
                        // value of 150 sets 100 and -5 sets 0.
                        if (affection < 0)
                        {
                            CE_Database.core.characters[character_index].current_affection = 0;
                        }
                        else if (affection <= character.max_affection)
                        {
                            CE_Database.core.characters[character_index].current_affection = affection;
                        }
                        else
                        {
                            CE_Database.core.characters[character_index].current_affection = character.max_affection;
                        }
                    }
                    // Set even when none of the entry's flags matched, so any listed update
                    // triggers one UpdateAffections call after the loop.
                    updateAffection = true;
                }
                if (updateAffection)
                {
                    CE_Characters.core.UpdateAffections();
                    updateAffection = false;
                }
                if (dialogue_prefs[a].cg_to_unlock.Count > 0)
                {
                    foreach (int j in dialogue_prefs[a].cg_to_unlock)
                    {
                        // Only the first cg with each id is unlocked, because of the break.
                        foreach (cg cg_obj in CE_Database.core.cg_list)
                        {
                            if (cg_obj.id == j)
                            {
                                cg_obj.unlocked = true;
                                break;
                            }
                        }
                    }
                }

                foreach (invokeInfo j in dialogue_prefs[a].functionsToInvoke)
                {
                    // MonoBehaviour.Invoke calls the named method on the CE_CustomFunctions
                    // component after the delay in seconds.
                    CE_CustomFunctions.core.Invoke(j.functionName, j.delay);
                }

                if (dialogue_prefs[a].display_name)
                {
                    char_name_object.SetActive(true);
                    if (dialogue_prefs[a].displayPlayerName)
                    {
                        // The name Text is expected to be the second child of char_name_object.
                        char_name_object.transform.GetChild(1).gameObject.GetComponent<Text>().text = PlayerPrefs.GetString("PlayerName");
                    }
                    else
                    {
                        char_name_object.transform.GetChild(1).gameObject.GetComponent<Text>().text = dialogue_prefs[a].character_name;
                    }
                }
                else
                {
                    char_name_object.SetActive(false);
                }

                if (dialogue_prefs[a].dispawn_prev_options)
                {

                    // Old option objects are only queued here; they are destroyed after the new
                    // options are spawned further down.
                    options_area.transform.GetChild(0).gameObject.SetActive(false);
                    for (int g = 0; g < dialogue_option_spawn_points.Count; g++)
                    {
                        foreach (Transform t in dialogue_option_spawn_points[g])
                        {

                            toDestroy.Add(t);
                        }
                    }
                }

                if (skip)
                {
                    if (skipRoutine != null)
                    {
                        StopCoroutine(skipRoutine);
                    }
                    // Each node restarts skipEnum with this entry's index, replacing any pending
                    // skip from the previous node.
                    skipRoutine = StartCoroutine(skipEnum(a));
                }

                break;
            }
        }

        bool spawnedOption = false;
        // With print_text on, options spawn in genText after typing ends instead of here, unless
        // start is set, since the text is then put in at once and no typing runs.
        if (dialogue_option_spawn_points.Count > 0 && (!print_text || start))
        {
            // Options are looked up by node id i, so they spawn even when no dialogue entry
            // matched.
            spawnedOption = spawnOptions(i, spawnedOption);
        }
        if (spawnedOption)
        {
            // The first child of options_area is shown only when at least one option was created.
            options_area.transform.GetChild(0).gameObject.SetActive(true);
        }

        for (int j = 0; j < toDestroy.Count; j++)
        {
            // Destroy takes effect at the end of the frame, so the queued objects still exist for
            // the rest of this call.
            Destroy(toDestroy[j].gameObject);
        }
        toDestroy.Clear();

        if (latest_node_index > -1)
        {
            // The text area accepts clicks only when the current entry is marked
            // text_area_sensitive; with no matching entry it stays off.
            if (dialogue_prefs[latest_node_index].text_area_sensitive)
            {
                dialogue_text_object.GetComponent<CE_Dialogue>().allowed = true;
            }
            else
            {
                dialogue_text_object.GetComponent<CE_Dialogue>().allowed = false;
            }
        }
        else
        {
            dialogue_text_object.GetComponent<CE_Dialogue>().allowed = false;
        }

        // Log meaning faults.

        if (debugging)
        {

            // The debug checks scan all of dialogue_prefs on every gen call, not just the current
            // node.
            List<int> nodeCheck = new List<int>();
            for (int j = 0; j < dialogue_prefs.Count; j++)
            {

                // Check for conversation_id duplicates.


                if (nodeCheck.Contains(dialogue_prefs[j].node))
                {
                    Debug.Log("You have assigned node: " + dialogue_prefs[j].node + " to the element on index: " + j + ", however, this node is already assigned to another element. This will most likely cause the game to become unresponsive when the people reaches that node.");
                }
                else
                {
                    nodeCheck.Add(dialogue_prefs[j].node);
                }

                // Check for player_dialogue_id to conv_id conflicts.


                if (dialogue_prefs[j].text_area_sensitive)
                {
                    for (int m = 0; m < choice_options.Count; m++)
                    {

                        if (choice_options[m].node == dialogue_prefs[j].node)
                        {
                            Debug.Log("Conflict: The dialogue area on list index " + j + " in dialogue_prefs is marked as sensitive ('text_area_sensitive = true'). However, there is a player dialogue option also assigned to the same node (" + dialogue_prefs[j].node + ") on index " + m + " in 'choice_options'.");

                        }
                    }

                }

                // Check for characters spawn points and characters present.


                if (char_spawn_points.Count < dialogue_prefs[j].characters.Count)
                {

                    Debug.Log("Potetntial issue : There are only " + char_spawn_points.Count + " character sprite spawn points. However, on index " + j + " of dialogue_prefs, the character sprite list 'characters' has length " + dialogue_prefs[j].characters.Count + ". This means that not all character sprites assigned will be displayed.");

                }





            }

        }
    }

    Coroutine skipRoutine;

    /// <summary>
    /// Advances a node automatically while skip is on. On nodes that wait for input (a level load,
    /// a name request or any choice options), it turns skip off instead. Otherwise it waits
    /// skipWaitTime, runs the same variable, affection and item checks as genText, and calls
    /// genAdd. The default target is the entry's own next_node.
    /// </summary>
    IEnumerator skipEnum(int j)
    {
        if (skip && !dialogue_prefs[j].loadLevelOnClick)
        {
            if (dialogue_prefs[j].requestPlayerName)
            {
                switchSkip();
            }
            for (int i = 0; skip && i < choice_options.Count; i++)
            {
                if (dialogue_prefs[j].node == choice_options[i].node)
                {
                    switchSkip();
                    break;
                }
            }
            if (skip) // Second check in case skip was switched off above.
            {
                yield return new WaitForSeconds(skipWaitTime);
                bool customVariableCheckPassed = true;
                int customRedirect = -1;
                foreach (variableCheck check in dialogue_prefs[j].variableCheck)
                {
                    int id = findCustomVariableIndexById(check.variableId);
                    if (id != -1)
                    {
                        int playerValue = CE_Database.core.custom_variables[id].value;
                        int valueToCheck = check.valueToCheck;
                        // A check fails only when none of its enabled tests holds: the exact test
                        // passes on equality, checkLessThan when the player value is below
                        // valueToCheck, and checkMoreThan when it is above. With valueToCheck 5,
                        // player 3 and only checkLessThan set, 5 <= 3 is false, so the check
                        // passes. With no test enabled, every condition is true and the check
                        // fails.
                        if (!check.checkExactValue || valueToCheck != playerValue)
                        {
                            if (!check.checkLessThan || valueToCheck <= playerValue)
                            {
                                if (!check.checkMoreThan || valueToCheck >= playerValue)
                                {
                                    customVariableCheckPassed = false;
                                    // The first failing check decides the redirect and ends the
                                    // loop.
                                    customRedirect = check.redirectNodeIdOnCheckFail;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unknown id logs and stops the checking, leaving the result as passed.
                        Debug.Log("Invalid custom variable id.");
                        break;
                    }
                }
                bool affectionCheckPassed = true;
                foreach (affectionCheck affCheck in dialogue_prefs[j].affectionsCheck)
                {
                    int characterId = findCharacterIndexById(affCheck.characterId);
                    if (characterId != -1)
                    {
                        info character = CE_Database.core.characters[characterId];
                        // Affection must reach the minimum; an equal value passes.
                        if (character.current_affection < affCheck.minimumRequiredAffection)
                        {
                            affectionCheckPassed = false;
                            break;
                        }
                    }
                    else
                    {
                        Debug.Log("Invalid character id (during affection check).");
                        break;
                    }
                }
                bool itemCheckPassed = true;

                foreach (int itemId in dialogue_prefs[j].itemCheck)
                {
                    bool itemObtained = false;
                    // The search stops at the first item with the id, so only that item's obtained
                    // flag counts; an id absent from the database fails the check.
                    foreach (Items item in CE_Database.core.items_list)
                    {
                        if (item.id == itemId)
                        {
                            if (item.obtained)
                            {
                                itemObtained = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (!itemObtained)
                    {
                        itemCheckPassed = false;
                        break;
                    }
                }


                // Later failures override earlier ones: an item failure wins over an affection
                // failure, which wins over a variable redirect.
                int next_node = dialogue_prefs[j].next_node;
                if (!customVariableCheckPassed)
                {
                    next_node = customRedirect;
                }
                if (!affectionCheckPassed)
                {
                    next_node = dialogue_prefs[j].next_node_affection_fail;
                }
                if (!itemCheckPassed)
                {
                    next_node = dialogue_prefs[j].next_node_item_fail;
                }
                genAdd(next_node);
            }
        }
        else
        {
            // Reached when the node loads a level, since gen starts this coroutine only with skip
            // on and this first check runs at once; switchSkip then turns skip off.
            switchSkip();
        }
    }

    /// <summary>
    /// Pushes the id onto nodes before gen, so genText and playSpriteAnimation see it as the
    /// current node.
    /// </summary>
    private void genAdd(int nn)
    {
        nodes.Add(nn);
        gen(nn, false);
    }
    /// <summary>
    /// Cycles sprites on one character slot, waiting delay seconds per frame. The looping form
    /// repeats while the last element of nodes is still nodeCalled; the single form plays the list
    /// once. Moving to another node stops both, and any frames left in the current pass are skipped
    /// without waiting.
    /// </summary>
    IEnumerator playSpriteAnimation(List<Sprite> sprites, bool loop, int spriteToAnimate, int nodeCalled, float delay)
    {

        if (loop)
        {
            // loop
            while (nodes[nodes.Count - 1] == nodeCalled)
            {
                if (sprites.Count > 0)
                {

                    foreach (Sprite s in sprites)
                    {

                        if (nodes[nodes.Count - 1] == nodeCalled)
                        {
                            char_spawn_points[spriteToAnimate].GetComponent<Image>().sprite = s;
                            char_spawn_points[spriteToAnimate].GetComponent<Image>().GetComponent<Image>().SetNativeSize();
                            yield return new WaitForSeconds(delay);
                        }

                    }
                }
                else
                {

                    if (debugging)
                    {
                        Debug.Log("The animate_sprite variable is set to true forever the animation sprite list is empty. Node: " + nodeCalled);
                    }
                    // Without this break, the while loop would spin without yielding and freeze
                    // the frame.
                    break;

                }
            }

        }
        else
        {
            // one time
            if (nodes[nodes.Count - 1] == nodeCalled)
            {
                if (sprites.Count > 0)
                {

                    foreach (Sprite s in sprites)
                    {

                        if (nodes[nodes.Count - 1] == nodeCalled)
                        {
                            char_spawn_points[spriteToAnimate].GetComponent<Image>().sprite = s;
                            char_spawn_points[spriteToAnimate].GetComponent<Image>().GetComponent<Image>().SetNativeSize();
                            yield return new WaitForSeconds(delay);
                        }

                    }
                }
                else
                {

                    if (debugging)
                    {
                        Debug.Log("The animate_sprite variable is set to true forever the animation sprite list is empty. Node: " + nodeCalled);
                    }

                }
            }
        }
    }
    /// <summary>
    /// Toggles auto. Turning it on shows clickCatcher and asks CE_Dialogue to advance at once;
    /// turning it off hides clickCatcher.
    /// </summary>
    public void switchAuto()
    {
        if (auto)
        {
            auto = false;
            autoText.GetComponent<Text>().text = "Auto (off)";
            clickCatcher.SetActive(false);
        }
        else
        {
            auto = true;
            autoText.GetComponent<Text>().text = "Auto (On)";
            CE_Dialogue.core.nextNode();
            clickCatcher.SetActive(true);
        }
    }
    /// <summary>
    /// Toggles skip; turning it on also advances at once through CE_Dialogue.
    /// </summary>
    public void switchSkip()
    {
        if (skip)
        {
            skip = false;
        }
        else
        {
            skip = true;
            CE_Dialogue.core.nextNode();
        }
    }

    /// <summary>
    /// Ramps the first AudioSource from silence up to soundVolume in steps of audio_fade_speed
    /// every audio_fade_delay seconds. If soundVolume is 0, the loop doesn't run and the music
    /// stays silent.
    /// </summary>
    private IEnumerator FadeAudioOnStart()
    {
        AudioSource[] sources = GetComponents<AudioSource>();
        AudioSource audio3 = sources[0];
        audio3.volume = 0f;
        while (audio3.volume < soundVolume)
        {
            audio3.volume += audio_fade_speed;
            yield return new WaitForSeconds(audio_fade_delay);
        }
    }

    /// <summary>
    /// Fades the given source down to zero, swaps in clip as a looping track, then fades back up to
    /// soundVolume, using the transition delay and step. Stopping it midway leaves the volume
    /// wherever it was, which is why gen sets the volume again after calling sCoroutine.
    /// </summary>
    public IEnumerator volumeChange(AudioSource audio1, AudioClip clip)
    {
        while (audio1.volume > 0f)
        {
            audio1.volume -= audio_transitions_fade_speed;
            yield return new WaitForSeconds(audio_transitions_fade_delay);
        }
        audio1.clip = clip;
        audio1.loop = true;
        audio1.Play();
        while (audio1.volume < soundVolume)
        {
            audio1.volume += audio_transitions_fade_speed;
            yield return new WaitForSeconds(audio_transitions_fade_delay);
        }
    }
    /// <summary>
    /// Stops the running music fade, if there is one.
    /// </summary>
    public void sCoroutine()
    {
        if (soundCoroutine != null)
        {
            StopCoroutine(soundCoroutine);
        }
    }

    /// <summary>
    /// Stops the typing coroutine; the text stays as far as it had got.
    /// </summary>
    public void sTextCoroutine()
    {
        if (textCoroutine != null)
        {
            StopCoroutine(textCoroutine);
        }
    }

    /// <summary>
    /// Creates one choice button per option whose node equals i, placing them in spawn points 0, 1,
    /// 2 and so on. When the points run out the loop ends, so with three points and five options
    /// only the first three appear. Returns true if any clone was made, otherwise the value passed
    /// in.
    /// </summary>
    private bool spawnOptions(int i, bool spawnedOptions)
    {
        int spawnAdder = 0;
        for (int a = 0; a < choice_options.Count; a++)
        {
            if (choice_options[a].node == i)
            {
                spawnedOptions = true;
                GameObject clone = Instantiate(dialogue_option_prafab, dialogue_option_spawn_points[spawnAdder]);

                // The clone learns where to go when clicked and which option it stands for.
                clone.GetComponent<CE_Choices>().nodeOnClick = choice_options[a].next_node;
                clone.GetComponent<CE_Choices>().choiceIndex = a;

                foreach (Transform t in clone.transform)
                {

                    // Any of the clone's children found in toDestroy are taken out, so the cleanup
                    // in gen doesn't destroy them.
                    for (int g = 0; g < toDestroy.Count; g++)
                    {
                        if (toDestroy[g] == t)
                        {
                            toDestroy.Remove(t);
                        }
                    }

                    if (t.name == "Content")
                    {
                        t.GetComponent<Text>().text = choice_options[a].content;
                    }
                }
                if (spawnAdder + 1 < dialogue_option_spawn_points.Count)
                {
                    spawnAdder++;
                }
                else
                {
                    break;
                }
            }
        }
        return spawnedOptions;
    }

    /// <summary>
    /// Types toSet into textObj, then spawns the options for node k. If auto is on, it waits
    /// autoWaitTime, picks the next node with the checks on entry j, starting from nextNode, and
    /// advances.
    /// </summary>
    private IEnumerator genText(Text textObj, string toSet, int node, int nextNode, int j, int k)
    {

        textObj.text = string.Empty;
        AudioSource[] sources = GetComponents<AudioSource>();
        // The third AudioSource plays the typing sound, so print_text needs at least three sources
        // on this object.
        AudioSource source = sources[2];
        if (print_sound)
        {
            source.clip = print_sound_clip;
        }
        // i runs to toSet.Length inclusive: for "Hi" the text shows "", "H" and "Hi", each
        // followed by a wait of animation_speed.
        for (int i = 0; i < toSet.Length + 1; i++)
        {
            textObj.text = toSet.Substring(0, i);
            if (print_sound)
            {
                source.Play();
            }
            yield return new WaitForSeconds(animation_speed);
        }
        bool spawnedOptions = false;
        if (dialogue_option_spawn_points.Count > 0)
        {
            // Options appear only after the full text is shown, matching the deferral in gen.
            spawnedOptions = spawnOptions(k, spawnedOptions);
        }
        if (spawnedOptions)
        {
            options_area.transform.GetChild(0).gameObject.SetActive(true);
        }

        // auto is read only after typing ends, so switching it off during typing cancels this
        // advance.
        if (auto)
        {
            yield return new WaitForSeconds(autoWaitTime);
            bool customVariableCheckPassed = true;
            int customRedirect = -1;
            foreach (variableCheck check in dialogue_prefs[j].variableCheck)
            {
                int id = findCustomVariableIndexById(check.variableId);
                if (id != -1)
                {
                    int playerValue = CE_Database.core.custom_variables[id].value;
                    int valueToCheck = check.valueToCheck;
                    // Same rule as in skipEnum: a check fails only when none of its enabled tests
                    // holds, and the first failure sets the redirect.
                    if (!check.checkExactValue || valueToCheck != playerValue)
                    {
                        if (!check.checkLessThan || valueToCheck <= playerValue)
                        {
                            if (!check.checkMoreThan || valueToCheck >= playerValue)
                            {
                                customVariableCheckPassed = false;
                                customRedirect = check.redirectNodeIdOnCheckFail;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("Invalid custom variable id.");
                    break;
                }
            }
            bool affectionCheckPassed = true;
            foreach (affectionCheck affCheck in dialogue_prefs[j].affectionsCheck)
            {
                int characterId = findCharacterIndexById(affCheck.characterId);
                if (characterId != -1)
                {
                    info character = CE_Database.core.characters[characterId];
                    if (character.current_affection < affCheck.minimumRequiredAffection)
                    {
                        affectionCheckPassed = false;
                        break;
                    }
                }
                else
                {
                    Debug.Log("Invalid character id (during affection check).");
                    break;
                }
            }
            bool itemCheckPassed = true;
            foreach (int itemId in dialogue_prefs[j].itemCheck)
            {
                bool itemObtained = false;
                foreach (Items item in CE_Database.core.items_list)
                {
                    if (item.id == itemId)
                    {
                        if (item.obtained)
                        {
                            itemObtained = true;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (!itemObtained)
                {
                    itemCheckPassed = false;
                    break;
                }
            }

            // Same precedence as in skipEnum: an item failure overrides an affection failure,
            // which overrides a variable redirect.
            int next_node = nextNode;
            if (!customVariableCheckPassed)
            {
                next_node = customRedirect;
            }
            if (!affectionCheckPassed)
            {
                next_node = dialogue_prefs[j].next_node_affection_fail;
            }
            if (!itemCheckPassed)
            {
                next_node = dialogue_prefs[j].next_node_item_fail;
            }
            // Appended before gen, so the new node is current when its coroutines start.
            nodes.Add(next_node);
            gen(next_node, false);
        }
    }


    /// <summary>
    /// Shows the most recently queued item name in bold in the notification's first child and
    /// removes it; other queued names wait for later calls. Does nothing when the queue is empty.
    /// </summary>
    public void itemNotification()
    {
        if (notifications.Count > 0)
        {
            notification_Object.SetActive(true);
            notification_Object.transform.GetChild(0).gameObject.GetComponent<Text>().text = "You have received: <b>" + notifications[notifications.Count - 1] + "</b> !";
            notifications.RemoveAt(notifications.Count - 1);
        }
    }
    /// <summary>
    /// Copies the slider values into the volume and delays and puts the volume on the first
    /// AudioSource, the music source at index 0 in gen. The key fields are copied as typed into
    /// CE_KeyBindings.
    /// </summary>
    public void applySettings()
    {
        soundVolume = volumeSlider.value;
        autoWaitTime = autoSlider.value;
        skipWaitTime = skipSlider.value;
        gameObject.GetComponent<AudioSource>().volume = soundVolume;
        gameObject.GetComponent<CE_KeyBindings>().logKey = logInput.text;
        gameObject.GetComponent<CE_KeyBindings>().convTreeKey = dialogueTreeInput.text;
        gameObject.GetComponent<CE_KeyBindings>().hideText = hideUIinput.text;
    }
    /// <summary>
    /// Replaces every [name] placeholder in dialogue content with the stored player name. The
    /// entries are changed in place, so later gen calls show the name; nothing happens until a
    /// PlayerName key exists.
    /// </summary>
    public void NameCheck()
    {
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            foreach (dialogue j in dialogue_prefs)
            {
                if (j.content.Contains("[name]"))
                {
                    j.content = j.content.Replace("[name]", PlayerPrefs.GetString("PlayerName"));
                }
            }
        }
    }

    /// <summary>
    /// Returns the position of the first character with the given id in the database list, or -1
    /// when none matches.
    /// </summary>
    private int findCharacterIndexById(int id)
    {
        int index = -1;
        foreach (info character in CE_Database.core.characters)
        {
            index++;
            if (character.id == id)
            {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns the position of the first custom variable with the given id, or -1 when none
    /// matches.
    /// </summary>
    private int findCustomVariableIndexById(int id)
    {
        int index = -1;
        foreach (customVariable character in CE_Database.core.custom_variables)
        {
            index++;
            if (character.id == id)
            {
                return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// The override key is the active scene's build index as a string. It is deleted after reading,
    /// so the override applies to this one load only.
    /// </summary>
    void Start()
    {
        // Check for 'next_scene_starting_node'
        if (PlayerPrefs.HasKey(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString()))
        {
            starting_node = PlayerPrefs.GetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString());
            PlayerPrefs.DeleteKey(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString());
        }
        // Settings are applied before the fade, so the fade ramps toward the slider's volume.
        applySettings();
        if (fadeSoundOnStart)
        {
            if (soundCoroutine != null)
            {
                StopCoroutine(soundCoroutine);
            }
            soundCoroutine = StartCoroutine(FadeAudioOnStart());
        }

        // The starting node is put on record before gen runs, so the history already holds the
        // current node.
        nodes.Add(starting_node);
        gen(starting_node, true);
    }


    /// <summary>
    /// Keeps the first instance in core; a later instance destroys its own GameObject. The screen
    /// fade-in is started here when fadeInOnLoad is set.
    /// </summary>
    private void Awake()
    {
        if (core == null)
        {
            core = this;
        }
        else
        {
            if (core != this)
            {
                Destroy(gameObject);
            }
        }
        if (fadeInOnLoad)
        {
            CE_Fade.fade.fadeInStarter();
        }
    }
}
