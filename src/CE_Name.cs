/*
 * Stores the player's typed name in PlayerPrefs under PlayerName and builds a confirmation message
 * from it. While the name window is active, Update disables the key bindings and the text area's
 * collider every frame. Both are re-enabled once the window closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CE_Name : MonoBehaviour {
	
    public string confirmationMessage ="Choose the name : ";

    public InputField input;
    public Text confirmationText;
    public GameObject NameObject, TextAreaObject;

    public void SetName()
    {
        PlayerPrefs.SetString("PlayerName", input.text);
    }

    public void ConfirmationText()
    {
        // Reads the name back from PlayerPrefs, so SetName must run first for the newly typed name
        // to show.
        confirmationText.text = confirmationMessage + PlayerPrefs.GetString("PlayerName") + "?";
    }

    void Update()
    {

        if (NameObject.activeSelf)
        {
            GetComponent<CE_KeyBindings>().enabled = false;
            TextAreaObject.GetComponent<Collider2D>().enabled = false;
        }
        else
        {
            GetComponent<CE_KeyBindings>().enabled = true;
            TextAreaObject.GetComponent<Collider2D>().enabled = true;
        }

    }
}
