// The host's scenes, wired as the Unity editor would: every object and every field the scripts read.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Ui;

/// <summary>
/// Builds the three scene layouts that Game.Setup registers. Each builder creates objects with the
/// helpers imported from Ui, attaches the CE_ scripts, fills their public fields with the objects
/// those scripts read, and wires buttons to their methods. The game scene puts its managers on one
/// "Manager" object and then lays out the canvas and its windows. It then lists the overlay windows
/// for CE_AntiClickThrough, sets the key bindings, and last hands core and the prefab holder to
/// Story.Write. The private helpers build the repeated pieces: looping music, the fade image, and
/// the save-slot and character-card templates whose child order is read by position. Creation order
/// is also the order Game.Screen walks, so it fixes the [n] numbers.
/// </summary>
public static class Scenes
{
    // ---- 0: main_menu ----
    public static void MainMenu()
    {
        // The menu's CE_Fade sits on the music object itself. Its transition_obj is only assigned
        // at the end, after the canvas exists.
        GameObject music = Music("menu_theme");
        CE_Fade fade = music.AddComponent<CE_Fade>();
        fade.fadeInOnStart = true;
        fade.fadeSoundOnTransition = true;
        fade.fade_out_audio_delay = 0.05f;

        GameObject menu = Obj("Menu");
        CE_MainMenu mainMenu = menu.AddComponent<CE_MainMenu>();
        // 1 is the build index of "game" as registered in Game.Setup.
        mainMenu.scene_id = 1;
        CE_MainMenuLoadGame loadGame = menu.AddComponent<CE_MainMenuLoadGame>();
        CE_Exit exit = menu.AddComponent<CE_Exit>();

        // Holder for the templates; SaveSlot creates the slot template under it.
        GameObject prefabs = Obj("Prefabs", null, false);
        GameObject canvas = Obj("Canvas");
        // Children are created in screen order, so among shown controls "New game" comes before
        // "Load game" in Game's numbering.
        Picture(canvas, "Background", Art("menu_background", 1280, 720));
        Label(canvas, "Title", "Choice Engine example");
        Btn(canvas, "New game", mainMenu.newGame);
        Btn(canvas, "Load game", mainMenu.loadGame);
        GameObject exitWindow = Window(canvas, "Exit window", "Quit the game?", mainMenu.closeWindow);
        // Wrapped in a lambda because openWindow needs the window as its argument.
        Btn(canvas, "Exit", () => mainMenu.openWindow(exitWindow));
        exit.ExitWindow = exitWindow;
        // The Quit button sits inside the exit window, and CE_Exit is given the same window on the
        // line above.
        Btn(exitWindow, "Quit", exit.Quit);

        GameObject loadWindow = Window(canvas, "Load window", "Load game", mainMenu.closeWindow);
        loadGame.loadGameWindow = loadWindow;
        // Both fields are set to the same window.
        loadGame.LoadWindow = loadWindow;
        loadGame.loadWindowSaves = Obj("Saves", loadWindow).transform;
        loadGame.slotPrefab = SaveSlot(prefabs);

        GameObject confirmation = Window(canvas, "Confirmation", "Please confirm", mainMenu.closeWindow);
        loadGame.confirmationWindow = confirmation;
        loadGame.confirmationText = Label(confirmation, "Question", "").gameObject;
        // The Yes button gets no action here; it is only handed to loadGame as confirmationButton.
        loadGame.confirmationButton = Btn(confirmation, "Yes", null).gameObject;

        // Created last among the canvas children; in Unity UI a later sibling draws over the
        // earlier ones.
        fade.transition_obj = FadeImage(canvas);
    }

    // ---- 2: credits ----
    public static void Credits()
    {
        // The music object is also handed to the credits script as its manager.
        GameObject music = Music("credits_theme");

        GameObject canvas = Obj("Canvas");
        GameObject lines = Obj("Credits", canvas);
        Label(lines, "Line 1", "Thank you for playing!");
        Label(lines, "Line 2", "Story, art and music: placeholders");
        Label(lines, "Line 3", "Made with the Choice Engine scripts");
        // The script sits on the "Credits" object, the parent of the three lines.
        CE_ClosingCredits credits = lines.AddComponent<CE_ClosingCredits>();
        credits.speed = 1f;
        credits.delay = 0.01f;
        credits.endPositionY = 600;
        credits.manager = music;
        // 0 is the build index of main_menu.
        credits.lvl = 0;
        credits.transitionObject = FadeImage(canvas);
    }

    // ---- 1: game, and 3: chapter_2 (the same scene) ----
    public static void GameScene()
    {
        // Every manager script shares this one object. Three AudioSources are added, but only the
        // first is kept as music and set to loop.
        GameObject manager = Obj("Manager");
        AudioSource music = manager.AddComponent<AudioSource>();
        manager.AddComponent<AudioSource>();
        manager.AddComponent<AudioSource>();
        CE_Fade fade = manager.AddComponent<CE_Fade>();
        ChoiceEngineCore core = manager.AddComponent<ChoiceEngineCore>();
        manager.AddComponent<CE_CustomFunctions>();
        CE_Backlog backlog = manager.AddComponent<CE_Backlog>();
        CE_Inventory inventory = manager.AddComponent<CE_Inventory>();
        CE_Characters characters = manager.AddComponent<CE_Characters>();
        CE_CG gallery = manager.AddComponent<CE_CG>();
        manager.AddComponent<CE_GlobalDataLoader>();
        CE_Name nameForm = manager.AddComponent<CE_Name>();
        CE_SaveLoad saveLoad = manager.AddComponent<CE_SaveLoad>();
        CE_KeyBindings keys = manager.AddComponent<CE_KeyBindings>();
        CE_CountDown countDown = manager.AddComponent<CE_CountDown>();
        CE_ListOut listOut = manager.AddComponent<CE_ListOut>();
        CE_LoadScene loadScene = manager.AddComponent<CE_LoadScene>();
        CE_Toggle toggle = manager.AddComponent<CE_Toggle>();
        CE_Exit exit = manager.AddComponent<CE_Exit>();
        // This Toggle is given the characters container and the relationships chart below, with
        // onoff set to true.
        Toggle swap = manager.AddComponent<Toggle>();
        music.loop = true;

        GameObject database = Obj("Database");
        // Story.Fill fills this database component's lists; CE_AutoDestroy is added to the same
        // object.
        Story.Fill(database.AddComponent<CE_Database>());
        database.AddComponent<CE_AutoDestroy>();

        GameObject cameraObject = Obj("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();

        GameObject prefabs = Obj("Prefabs", null, false);
        GameObject canvas = Obj("Canvas");
        // The background starts with no sprite, and core gets its object to change later.
        core.background_object = Picture(canvas, "Background", null).gameObject;
        core.videoPlayerObject = Obj("Video", canvas, false);
        core.videoPlayerObject.AddComponent<VideoPlayer>();
        GameObject slots = Obj("Characters", canvas);
        // Three character slots, which match the three-entry characters list of story node 0.
        for (int i = 0; i < 3; i++) core.char_spawn_points.Add(Picture(slots, "Slot " + i, null, false).transform);
        // Only the tag is kept; no field refers to this object.
        Obj("Objects", canvas).tag = "ObjectHolder";

        GameObject textBox = Obj("Text box", canvas);
        core.char_name_object = Obj("Name box", textBox, false);
        Picture(core.char_name_object, "Frame", Art("name_frame", 200, 40));
        Label(core.char_name_object, "Name", "");
        Text text = Label(textBox, "Dialogue text", "");
        core.dialogue_text_object = text.gameObject;
        // This is the object that Game's "click" command finds through Find<CE_Dialogue> and
        // clicks.
        CE_Dialogue dialogue = text.gameObject.AddComponent<CE_Dialogue>();
        dialogue.ChoiceManager = manager;
        dialogue.showFullTextOnClick = true;
        text.gameObject.AddComponent<Collider2D>();
        CE_AntiClickThrough antiClick = text.gameObject.AddComponent<CE_AntiClickThrough>();
        // The list starts empty and is filled at the end of the method, once every window exists.
        antiClick.checkList = new List<GameObject>();

        core.options_area = Obj("Options area", canvas);
        core.options_area.AddComponent<AudioSource>();
        GameObject options = Obj("Options", core.options_area, false);
        // Three option spots, enough for the three choices of story node 3.
        for (int i = 0; i < 3; i++) core.dialogue_option_spawn_points.Add(Obj("Option spot " + i, options).transform);
        GameObject option = Obj("Option", prefabs);
        option.AddComponent<Button>();
        option.AddComponent<CE_Choices>();
        Label(option, "Content", "");
        // The option template holds a Button, CE_Choices and a "Content" label; the field name is
        // kept as spelled.
        core.dialogue_option_prafab = option;

        // core gets each button's first child, the label object, not the button itself.
        core.autoText = Btn(canvas, "Auto (off)", core.switchAuto).transform.GetChild(0).gameObject;
        core.skipText = Btn(canvas, "Skip", core.switchSkip).transform.GetChild(0).gameObject;
        GameObject escMenu = Obj("Escape menu", canvas, false);
        Btn(canvas, "Menu", () => toggle.open(escMenu));
        // Deactivated right after it is made, so the button stays out of Game's numbered list
        // until something turns it on.
        core.clickCatcher = Btn(canvas, "Stop auto", core.switchAuto).gameObject;
        core.clickCatcher.SetActive(false);

        countDown.countDownObject = Obj("Countdown", canvas, false);
        Label(countDown.countDownObject, "Time left", "");
        // Entry for story node 10 ("Quick, decide!"), with 8 as timeToChoose and node 11 ("You
        // hesitated") as the redirect.
        countDown.countDownList.Add(new countDownInfo { countDownNode = 10, timeToChoose = 8, redirectNode = 11 });

        core.notification_Object = Obj("Notification", canvas, false);
        Label(core.notification_Object, "Message", "");
        // OK hides the notification first and then calls itemNotification.
        Btn(core.notification_Object, "OK", () => { core.notification_Object.SetActive(false); core.itemNotification(); });

        core.requestForm = Obj("Name form", canvas, false);
        Label(core.requestForm, "Question", "What is your name?");
        nameForm.input = Field(core.requestForm, "Name", "");
        // OK runs SetName and then ConfirmationText; Confirm below runs NameCheck and then hides
        // the form.
        Btn(core.requestForm, "OK", () => { nameForm.SetName(); nameForm.ConfirmationText(); });
        nameForm.confirmationText = Label(core.requestForm, "Confirmation", "");
        Btn(core.requestForm, "Confirm", () => { core.NameCheck(); core.requestForm.SetActive(false); });
        nameForm.NameObject = core.requestForm;
        nameForm.TextAreaObject = text.gameObject;

        GameObject settings = Window(canvas, "Settings", "Settings", toggle.open);
        // The starting values 1 and 0.5 match autoWaitTime and skipWaitTime set near the end, and
        // the key fields below match the bindings l, h and t.
        core.volumeSlider = Slide(settings, "Volume", 1f);
        core.autoSlider = Slide(settings, "Auto delay", 1f);
        core.skipSlider = Slide(settings, "Skip delay", 0.5f);
        core.logInput = Field(settings, "Log key", "l");
        core.hideUIinput = Field(settings, "Hide key", "h");
        core.dialogueTreeInput = Field(settings, "Tree key", "t");
        Btn(settings, "Apply", core.applySettings);

        backlog.log = Window(canvas, "Backlog", "Backlog", toggle.open);
        backlog.log_text = Label(backlog.log, "Log", "").gameObject;

        saveLoad.SaveWindow = Window(canvas, "Save window", "Save game", toggle.open);
        Btn(saveLoad.SaveWindow, "New save", saveLoad.confirmSave);
        saveLoad.saveWindowSaves = Obj("Saves", saveLoad.SaveWindow).transform;
        saveLoad.LoadWindow = Window(canvas, "Load window", "Load game", toggle.open);
        saveLoad.loadWindowSaves = Obj("Saves", saveLoad.LoadWindow).transform;
        saveLoad.slotPrefab = SaveSlot(prefabs);
        saveLoad.newSaveWindow = Window(canvas, "New save window", "Name of the save", toggle.open);
        saveLoad.newSaveInput = Field(saveLoad.newSaveWindow, "Save name", "").gameObject;
        // The Save button gets no action here; saveLoad gets its object as newSaveButton.
        saveLoad.newSaveButton = Btn(saveLoad.newSaveWindow, "Save", null).gameObject;
        saveLoad.confirmationWindow = Window(canvas, "Confirmation", "Please confirm", toggle.open);
        saveLoad.confirmationText = Label(saveLoad.confirmationWindow, "Question", "").gameObject;
        saveLoad.confirmationButton = Btn(saveLoad.confirmationWindow, "Yes", null).gameObject;
        saveLoad.saveIconObject = Picture(canvas, "Save icon", Art("save_icon", 32, 32), false).gameObject;

        GameObject charactersWindow = Window(canvas, "Characters window", "Characters (X: relationships)", toggle.open);
        characters.characters_container = Obj("Cards", charactersWindow);
        characters.character_prefab = CharacterCard(prefabs);
        characters.male_icon = Art("male_icon", 16, 16);
        characters.female_icon = Art("female_icon", 16, 16);
        characters.other_icon = Art("other_icon", 16, 16);
        // ch is the cards container and chr the relationships chart; both live in the characters
        // window.
        swap.ch = characters.characters_container;
        swap.chr = Obj("Relationships", charactersWindow, false);
        Label(swap.chr, "Chart", "Alice and Bob are neighbours. Sam is new in town.");
        swap.onoff = true;

        GameObject galleryWindow = Window(canvas, "Gallery", "Gallery", toggle.open);
        gallery.CGContainer = Obj("Tiles", galleryWindow);
        gallery.CGPrefab = Obj("CG tile", prefabs);
        gallery.CGPrefab.AddComponent<Image>();
        gallery.CGPrefab.AddComponent<Button>();
        gallery.locked_image = Art("locked");
        gallery.ExpandedCG = Picture(galleryWindow, "Expanded", null, false).gameObject;

        GameObject inventoryWindow = Window(canvas, "Inventory", "Inventory", toggle.open);
        Btn(inventoryWindow, "All", () => inventory.setCategory(0));
        Btn(inventoryWindow, "Tools", () => inventory.setCategory(1));
        Btn(inventoryWindow, "Papers", () => inventory.setCategory(2));
        inventory.items_object = Obj("Items", inventoryWindow);
        inventory.item_prefab = Obj("Item slot", prefabs);
        Picture(inventory.item_prefab, "Image", null);
        // The item template's "Name" object carries its own Button, with a "Label" text under it.
        Label(Obj("Name", inventory.item_prefab).AddComponent<Button>().gameObject, "Label", "");
        inventory.inspector_object = Obj("Inspector", inventoryWindow, false);
        Btn(inventory.inspector_object, "Close inspector", () => toggle.open(inventory.inspector_object));
        Picture(inventory.inspector_object, "Image", null);
        Label(inventory.inspector_object, "Description", "");
        Label(inventory.inspector_object, "Name", "");
        // The Drop button is created with no action.
        Btn(inventory.inspector_object, "Drop", null);

        GameObject treeWindow = Window(canvas, "Story tree", "Story tree", toggle.open);
        GameObject tree = Obj("Tree", treeWindow);
        Obj("Content", tree);
        CE_Visualizer visualizer = tree.AddComponent<CE_Visualizer>();
        visualizer.prefab = Obj("Tree node", prefabs);
        visualizer.prefab.AddComponent<Image>().sprite = Art("node", 200, 60);
        Label(visualizer.prefab, "Label", "");
        visualizer.lineTxt = Art("line", 1, 1);

        exit.ExitWindow = Window(canvas, "Exit window", "Quit the game?", toggle.open);
        Btn(exit.ExitWindow, "Quit", exit.Quit);

        // Each entry first makes the same toggle.open(escMenu) call that the Menu button makes,
        // then opens its own window. gen gets 0 for the save list and 1 for the load list.
        Btn(escMenu, "Save", () => { toggle.open(escMenu); toggle.open(saveLoad.SaveWindow); saveLoad.gen(0); });
        Btn(escMenu, "Load", () => { toggle.open(escMenu); toggle.open(saveLoad.LoadWindow); saveLoad.gen(1); });
        Btn(escMenu, "Quick save", () => { toggle.open(escMenu); saveLoad.quickSave(); });
        Btn(escMenu, "Quick load", () => { toggle.open(escMenu); saveLoad.Load(); });
        Btn(escMenu, "Backlog", () => { toggle.open(escMenu); backlog.showLog(); });
        Btn(escMenu, "Characters", () => { toggle.open(escMenu); toggle.open(charactersWindow); characters.spawn(); });
        Btn(escMenu, "Gallery", () => { toggle.open(escMenu); toggle.open(galleryWindow); gallery.spawn(); });
        Btn(escMenu, "Inventory", () => { toggle.open(escMenu); toggle.open(inventoryWindow); inventory.spawn(); });
        Btn(escMenu, "Settings", () => { toggle.open(escMenu); toggle.open(settings); });
        Btn(escMenu, "Story tree", () => { toggle.open(escMenu); toggle.open(treeWindow); visualizer.open(); });
        // Export and import call write or load with true and then with false, and leave the escape
        // menu as it is.
        Btn(escMenu, "Export story", () => { listOut.write(true); listOut.write(false); });
        Btn(escMenu, "Import story", () => { listOut.load(true); listOut.load(false); });
        Btn(escMenu, "Main menu", loadScene.SceneLoad);
        Btn(escMenu, "Exit", () => { toggle.open(escMenu); exit.Exit(); });
        Btn(escMenu, "Back", () => toggle.open(escMenu));

        // Every overlay window and form made above is listed here, which is why this step comes
        // last.
        antiClick.checkList.AddRange(new[] { escMenu, core.requestForm, core.notification_Object, settings, backlog.log, saveLoad.SaveWindow,
            saveLoad.LoadWindow, saveLoad.newSaveWindow, saveLoad.confirmationWindow, charactersWindow, galleryWindow, inventoryWindow, treeWindow, exit.ExitWindow });

        keys.logKey = "l";
        keys.hideText = "h";
        keys.convTreeKey = "t";
        // Bindings are lowercase, the form Game's "key" command sends.
        keys.escMenuKey = "escape";
        keys.inventoryKey = "i";
        keys.enableDevBindings = true;
        keys.logArea = backlog.log;
        keys.textArea = textBox;
        keys.ConvTreeArea = treeWindow;
        keys.CEVisualizerObject = tree;
        keys.escMenuObject = escMenu;
        keys.inventory = inventoryWindow;

        // Copies the path Game.Setup set before scene 0 was loaded, so exports go into the save
        // folder.
        listOut.saveLoadPath = Application.persistentDataPath;
        listOut.fileName_prefix = "example";

        // The fade image is the last canvas child, after every window.
        fade.transition_obj = FadeImage(canvas);
        fade.fade_out_audio_delay = 0.05f;

        core.print_text = true;
        core.print_sound = true;
        core.print_sound_clip = Sound("typing", 0.04f);
        core.auto = false;
        core.autoWaitTime = 1f;
        core.skipWaitTime = 0.5f;
        core.audio_fade_delay = 0.1f;
        core.audio_fade_speed = 0.05f;
        core.audio_transitions_fade_delay = 0.1f;
        core.audio_transitions_fade_speed = 0.05f;
        // Must come last: Story.Write adds its cat and balloon templates under prefabs and fills
        // core's node and choice lists.
        Story.Write(core, prefabs);
    }

    // Looping music that its CE_FadeSound fades in on start.
    static GameObject Music(string clip)
    {
        GameObject music = Obj("Music");
        AudioSource source = music.AddComponent<AudioSource>();
        source.clip = Sound(clip);
        source.loop = true;
        // The clip starts playing as soon as the object is built.
        source.Play();
        CE_FadeSound fadeSound = music.AddComponent<CE_FadeSound>();
        fadeSound.AudioSourceObject = music;
        fadeSound.fadeOnStart = true;
        fadeSound.delay = 0.05f;
        fadeSound.speed = 0.05f;
        return music;
    }

    // The full-screen image the fades draw with; transparent until a fade.
    static GameObject FadeImage(GameObject canvas)
    {
        Image image = Picture(canvas, "Fade", Art("black", 1280, 720));
        // Alpha 0 keeps Game.Picture from printing the image until a fade raises it.
        image.color = new Color(0, 0, 0, 0);
        return image.gameObject;
    }

    // A save slot: the slot button with its thumbnail, child 0 / child 0 its label, child 1 the delete button.
    static GameObject SaveSlot(GameObject prefabs)
    {
        GameObject slot = Obj("Save slot", prefabs);
        slot.AddComponent<Button>();
        slot.AddComponent<Image>();
        // "Label box" is child 0 with the label inside it, and "Delete" becomes child 1; the order
        // matches the layout described above.
        Label(Obj("Label box", slot), "Label", "");
        Btn(slot, "Delete", null);
        return slot;
    }

    // A character card, read by position: avatar, name, affection, description, status, gender icon, age.
    static GameObject CharacterCard(GameObject prefabs)
    {
        GameObject card = Obj("Character card", prefabs);
        // The order of these seven calls is the order in which the card's children are read.
        Picture(card, "Avatar", null);
        Label(card, "Name", "");
        Label(card, "Affection", "");
        Label(card, "Description", "");
        Label(card, "Status", "");
        Picture(card, "Gender", null);
        Label(card, "Age", "");
        return card;
    }
}
