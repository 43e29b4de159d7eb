/*
 * Lists the .dat save files in the persistent data path as slot buttons, each with a thumbnail
 * from a matching .png when one exists. Load and delete both go through one shared confirmation
 * window. Loading stores the file name in PlayerPrefs under loadPath, reads the saved level from
 * the file, then either fades or jumps straight to that scene.
 */
using UnityEngine.UI;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;

public class CE_MainMenuLoadGame : MonoBehaviour
{
    private int scene_id;

    public GameObject loadGameWindow, LoadWindow, slotPrefab;
    public Transform loadWindowSaves;
    public GameObject confirmationWindow, confirmationButton, confirmationText;
    public bool fade_on_load = true;

    public void Load(string filePath)
    {

        loadGameWindow.SetActive(false);


        // Set before the existence check, so the key is stored even if the file is missing.
        PlayerPrefs.SetString("loadPath", filePath);


        // filePath is a bare file name, joined here to the persistent data path.
        if (File.Exists(Application.persistentDataPath + "/" + filePath))
        {
            BinaryFormatter bf = new BinaryFormatter { Binder = new PlayerDataBinder() };
            using FileStream file = File.Open(Application.persistentDataPath + "/" + filePath, FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();
            // If the file is missing, scene_id keeps its earlier value, which is 0 if no load has
            // succeeded.
            scene_id = data.currentLevel;
        }

        if (fade_on_load)
            CE_Fade.fade.fadeOutStarter(scene_id);
        else
            SceneManager.LoadScene(scene_id);
    }

    public void gen()
    {


        //Clear and re-generate save slots
        foreach (Transform child in loadWindowSaves)
        {
            Destroy(child.gameObject);
        }
        foreach (string filePath in Directory.GetFiles(Application.persistentDataPath))
        {

            // Only names ending in .dat become slots; the length test keeps Substring from failing
            // on short paths.
            if (filePath.Length > 4 && filePath.Substring(filePath.Length - 4, 4) == ".dat")
            {
                Transform prentTransform = loadWindowSaves;
                GameObject temp = Instantiate(slotPrefab, prentTransform) as GameObject;
                // The slot label is the file name without extension, followed by the file's
                // creation time.
                temp.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Text>().text = Path.GetFileNameWithoutExtension(filePath) + " : " + File.GetCreationTime(filePath);

                if(File.Exists(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filePath) + ".png")) { 
                    byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filePath) + ".png");
                    // LoadImage replaces the 2x2 size with the PNG's own dimensions.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(bytes);

                    // The sprite covers the whole texture, with its pivot at the centre and 100
                    // pixels per unit.
                    Sprite mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
                    temp.GetComponent<Image>().sprite = mySprite;
                }

                Button btn = temp.GetComponent<Button>();
                // The slot button itself asks to load, and child 1's button asks to delete.
                btn.onClick.AddListener(() =>
                {
                    confirmLoad(filePath);
                });

                Button loadBtn = temp.transform.GetChild(1).GetComponent<Button>();
                loadBtn.onClick.AddListener(() =>
                {
                    confirmDeletion(Path.GetFileName(filePath));
                });
            }

        }

    }

    public void confirmLoad(string filepath)
    {
        Button button = confirmationButton.GetComponent<Button>();
        // The confirmation button is shared by load and delete, so the old handler is removed
        // before the new one is added.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            Load(Path.GetFileName(filepath));
            confirmationWindow.SetActive(false);
        });
        confirmationText.GetComponent<Text>().text = "Load file \"" + Path.GetFileName(filepath) + "\" ?";
        confirmationWindow.SetActive(true);
    }
    public void confirmDeletion(string filepath)
    {
        Button button = confirmationButton.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // Deletes the save, rebuilds the slot list, then removes the matching thumbnail if
            // there is one.
            File.Delete(Application.persistentDataPath + "/" + filepath);
            gen();
            confirmationWindow.SetActive(false);
            if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filepath) + ".png"))
                File.Delete(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filepath) + ".png");
        });
        confirmationText.GetComponent<Text>().text = "Delete file \"" + Path.GetFileName(filepath) + "\" ?";
        confirmationWindow.SetActive(true);
    }
}
