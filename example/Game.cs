// The host's side of the example: build settings, the save folder, commands and a text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Turns text commands into actions on the UI objects that the engine holds, and prints the active
/// scene back as text. Setup registers four scene builders in order, which gives build indices 0
/// main_menu, 1 game, 2 credits and 3 chapter_2 (chapter_2 reuses the game scene builder). Setup
/// then loads scene 0 and returns the first screen. Do splits a command, rebuilds the control
/// numbering, acts on the chosen control and then advances the engine. Do and Screen share the
/// controls list, and both rebuild it with Number from the same walk, so the [n] printed on one
/// screen names the control that the next command reaches, as long as the hierarchy has not changed
/// in between.
/// </summary>
public static class Game
{
    /// <summary>
    /// Each Button, InputField or Slider on a shown object, in depth-first walk order; the entry at
    /// index i is the control printed as [i+1].
    /// </summary>
    static readonly List<Component> controls = new List<Component>();

    /// <summary>Registers the build settings, sets the save folder, loads scene 0 and runs one second.</summary>
    public static string Setup(string saveFolder)
    {
        Engine.Reset();
        Directory.CreateDirectory(saveFolder);
        // Must be set before LoadScene, because the game scene copies
        // Application.persistentDataPath into its export path while it is built.
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        Engine.AddScene("main_menu", Scenes.MainMenu);
        Engine.AddScene("game", Scenes.GameScene);
        Engine.AddScene("credits", Scenes.Credits);
        Engine.AddScene("chapter_2", Scenes.GameScene);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Run(1);
        return Screen();
    }

    /// <summary>Runs one command (one frame, or the time of a wait) and returns the screen.</summary>
    public static string Do(string command)
    {
        // The limit of 3 keeps the rest of the line in the last word, so "type Name Ann Lee" gives
        // target "Name" and value "Ann Lee". The command needs at least one word, and Program only
        // passes trimmed lines that are not empty.
        string[] words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words[0], target = words.Length > 1 ? words[1] : "";
        string value = words.Length > 2 ? words[2] : "";
        // Renumbers before any lookup so that "press 2" resolves against the hierarchy as it is
        // now.
        Number();
        switch (verb)
        {
            case "click":
                // Find also searches inactive objects, so this clicks the first CE_Dialogue in the
                // walk whether or not it is shown.
                CE_Dialogue text = Find<CE_Dialogue>();
                if (text != null) Engine.Click(text.gameObject);
                break;
            case "press":
                // Takes everything after "press " so that labels with spaces work: "press New
                // game" gives the key "New game". With no target the key is "", and every label
                // starts with that, so the first Button is used.
                Button button = Control<Button>(words.Length > 1 ? command.Substring(6).Trim() : "");
                if (button != null) Engine.Press(button);
                break;
            case "type":
                InputField field = Control<InputField>(target);
                if (field != null) field.text = value;
                break;
            case "slide":
                Slider slider = Control<Slider>(target);
                // The invariant culture makes the decimal point a dot, as in "slide Volume 0.5"; a
                // value that is not a number throws FormatException.
                if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                break;
            case "key":
                // Lowercased so that "key Escape" gives "escape", the spelling the game scene
                // binds.
                Engine.PressKey(target.ToLowerInvariant());
                break;
            case "wait":
                // Returns at once, so a wait skips the extra Engine.Frame that the other verbs
                // get.
                Engine.Run(double.Parse(target, CultureInfo.InvariantCulture));
                return Screen();
            default:
                // Unknown verbs return this help without advancing the engine.
                return "Commands: click, press N|LABEL, type N|NAME TEXT, slide N|NAME VALUE, key NAME, wait SECONDS, quit";
        }
        // One frame after the action, so that its effects appear in the returned screen.
        Engine.Frame();
        return Screen();
    }

    /// <summary>
    /// Returns the first T found in depth-first order over all roots, inactive objects included, or
    /// null if there is none.
    /// </summary>
    public static T Find<T>() where T : Component
    {
        foreach (GameObject root in Engine.Roots)
            foreach (GameObject go in Walk(root.transform, false))
                if (go.GetComponent<T>() != null) return go.GetComponent<T>();
        return null;
    }

    // A control by its number on the screen, by the start of its label (buttons) or by its name.
    static T Control<T>(string key) where T : Component
    {
        // Numbers are 1-based. A number out of range, or one whose control is a different type
        // (the cast gives null), yields null, so "type 1" does nothing when control 1 is a Button.
        if (int.TryParse(key, out int n)) return n >= 1 && n <= controls.Count ? controls[n - 1] as T : null;
        // Otherwise picks the first control of type T whose button label or object name starts
        // with the key, ignoring case: "press new" matches "New game".
        return controls.OfType<T>().FirstOrDefault(c => (c is Button b ? Label(b) : c.name).StartsWith(key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Pre-order walk. When activeOnly is set, an object with activeSelf false cuts off its whole
    /// subtree, so starting from the roots it yields only objects active in the hierarchy.
    /// </summary>
    static IEnumerable<GameObject> Walk(Transform t, bool activeOnly)
    {
        if (activeOnly && !t.gameObject.activeSelf) yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
            foreach (GameObject go in Walk(child, activeOnly)) yield return go;
    }

    /// <summary>
    /// Shared by Number and Screen, so the numbering and the printed order follow the same walk.
    /// </summary>
    static List<GameObject> Shown() { return Engine.Roots.SelectMany(r => Walk(r.transform, true)).ToList(); }

    static void Number()
    {
        controls.Clear();
        foreach (GameObject go in Shown())
        {
            // Gives one control per object, checking Button first, then InputField, then Slider;
            // an object that has both a Button and a Slider is numbered as the Button.
            Component c = (Component)go.GetComponent<Button>() ?? (Component)go.GetComponent<InputField>() ?? go.GetComponent<Slider>();
            if (c != null) controls.Add(c);
        }
    }

    // A button's label: the first text below it that is not inside another button.
    static Text LabelText(Transform t)
    {
        // Searches the children in order and goes into each child before moving to the next
        // sibling.
        foreach (Transform child in t)
        {
            // Skips inactive children and nested buttons, so a save slot takes its label from
            // "Label box" and never from the text of its Delete button.
            if (!child.gameObject.activeSelf || child.GetComponent<Button>() != null) continue;
            Text text = child.GetComponent<Text>() ?? LabelText(child);
            if (text != null) return text;
        }
        return null;
    }

    /// <summary>
    /// A button with no label text prints as "[n] " and can be matched only by a key that is empty.
    /// </summary>
    static string Label(Button b) { Text t = LabelText(b.transform); return t == null ? "" : t.text; }

    static string Picture(Image image)
    {
        // Returns null for a missing, disabled, sprite-less or fully transparent image, so a fade
        // image with alpha 0 prints nothing.
        if (image == null || !image.enabled || image.sprite == null || image.color.a <= 0) return null;
        Sprite s = image.sprite;
        // A sprite with no name is described by its size, for example "[image 32x32]".
        string shown = "[" + (s.name.Length > 0 ? s.name : "image " + s.rect.width + "x" + s.rect.height) + "]";
        Color c = image.color;
        // Adds the tint only when a channel is below 1. For the colour (0.5, 1, 1), 0.5 × 255 =
        // 127.5, which truncates to 127 and gives "#7FFFFF"; alpha is never printed.
        if (c.r < 1 || c.g < 1 || c.b < 1) shown += " #" + ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2");
        return shown;
    }

    public static string Screen()
    {
        Number();
        HashSet<Text> labels = new HashSet<Text>(controls.OfType<Button>().Select(b => LabelText(b.transform)).Where(t => t != null));
        StringBuilder screen = new StringBuilder("== " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject go in Shown())
        {
            string picture = Picture(go.GetComponent<Image>());
            // Gives 0 when the object is not a numbered control, because FindIndex returns -1.
            int n = controls.FindIndex(c => c.gameObject == go) + 1;
            if (go.GetComponent<Button>() != null)
                screen.Append("[" + n + "] " + Label(go.GetComponent<Button>()) + (picture != null ? " " + picture : "") + "\n");
            else if (picture != null)
                screen.Append(picture + "\n");
            // Input fields print their object name and their current text in quotes.
            if (go.GetComponent<InputField>() != null) screen.Append("[" + n + "] " + go.name + ": \"" + go.GetComponent<InputField>().text + "\"\n");
            if (go.GetComponent<Slider>() != null) screen.Append("[" + n + "] " + go.name + ": " + go.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture) + "\n");
            Text text = go.GetComponent<Text>();
            // Skips texts that are disabled, empty or already used as a button label.
            if (text != null && text.enabled && text.text.Length > 0 && !labels.Contains(text)) screen.Append(text.text + "\n");
            // Lists every AudioSource on the object that is playing a clip, with the volume to two
            // decimals.
            foreach (AudioSource a in go.GetComponents<AudioSource>())
                if (a.isPlaying && a.clip != null) screen.Append("sound: " + a.clip.name + " (volume " + a.volume.ToString("0.00", CultureInfo.InvariantCulture) + ")\n");
            VideoPlayer video = go.GetComponent<VideoPlayer>();
            if (video != null && video.isPlaying && video.clip != null) screen.Append("video: " + video.clip.name + (video.isLooping ? " (loop)" : "") + "\n");
        }
        return screen.ToString();
    }
}
