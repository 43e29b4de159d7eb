// The host's scene-building helpers: objects as the Unity editor would create them, and placeholder art.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Ui
{
    /// <summary>
    /// Creates the object as a scene root, then parents it, and sets the active state last. So with
    /// active true under an inactive parent, the object is still inactive in the hierarchy.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    public static Text Label(GameObject parent, string name, string text)
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Picture(GameObject parent, string name, Sprite sprite, bool active = true)
    {
        Image image = Obj(name, parent, active).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// The label text doubles as the button object's name, and a child named Label shows the same
    /// text. A null click adds no listener, so pressing that button does nothing.
    /// </summary>
    public static Button Btn(GameObject parent, string label, UnityAction click)
    {
        Button button = Obj(label, parent).AddComponent<Button>();
        Label(button.gameObject, "Label", label);
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    public static InputField Field(GameObject parent, string name, string text)
    {
        InputField field = Obj(name, parent).AddComponent<InputField>();
        field.text = text;
        return field;
    }

    public static Slider Slide(GameObject parent, string name, float value)
    {
        Slider slider = Obj(name, parent).AddComponent<Slider>();
        slider.value = value;
        return slider;
    }

    // A window starts closed, with its title and a Close button that calls close(window).
    public static GameObject Window(GameObject parent, string name, string title, System.Action<GameObject> close)
    {
        GameObject window = Obj(name, parent, false);
        Label(window, "Title", title);
        // The lambda captures window, so close receives the window that owns this button, not the
        // button itself.
        Btn(window, "Close", () => close(window));
        return window;
    }

    // Placeholder art: blank, with a name and a size.
    public static Sprite Art(string name, int width = 100, int height = 100)
    {
        // The texture is width by height and the rect covers all of it, with a centred pivot and
        // 100 pixels per unit. With the defaults, the sprite is 100 by 100 pixels, one unit
        // across.
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100f);
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Sound(string name, float length = 0)
    {
        // With the default length 0, a non-looped AudioSource playing this clip reports isPlaying
        // false at once, because Engine.Time - playedAt < 0 never holds.
        return new AudioClip { name = name, length = length };
    }
}
