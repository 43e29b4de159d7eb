/*
 * Saves and restores the game state as binary files in the persistent data folder, and drives the
 * save, load and delete menus. Save gathers the core's visited node list, the active scene index
 * and per-entry lists of affections, items and variables into a PlayerData and serializes it.
 * LoadingCore reads one back through PlayerDataBinder; if the stored scene differs, it passes the
 * file name to the next scene through the PlayerPrefs key loadPath, and Start there finishes the
 * load. gen builds the slot lists, whose buttons open the confirmation windows, and named saves
 * get a 256x144 PNG thumbnail rendered from the main camera.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.Video;

/// <summary>
/// Music restore uses the first AudioSource on this GameObject, and Update switches a
/// CE_KeyBindings component on the same object, so both must be present.
/// </summary>
public class CE_SaveLoad : MonoBehaviour
{   
    /// <summary>
    /// Kept so that a new save can stop the icon animation already running before it starts
    /// another.
    /// </summary>
    private Coroutine saveCoroutine;
    [Header("->")]
    public GameObject confirmationWindow;
    /// <summary>
    /// One button is shared by the overwrite, load and delete prompts; each confirm method strips
    /// its listeners and attaches its own action, so only the latest request runs.
    /// </summary>
    public GameObject confirmationButton;
    public GameObject confirmationText;
    public GameObject newSaveWindow;
    public GameObject newSaveButton;
    /// <summary>
    /// Must carry an InputField; its text becomes the base of the new save's file name.
    /// </summary>
    public GameObject newSaveInput;
    public GameObject SaveWindow;
    public GameObject LoadWindow;
    [Header("->")]
    public GameObject slotPrefab;
    public Transform saveWindowSaves;
    public Transform loadWindowSaves;
    [Header("Autosaving")]
    public bool enableSaveIcon = true;
    public GameObject saveIconObject;
    /// <summary>
    /// Alpha added or removed per step; with 0.1, a fade from 0 to 1 takes about ten steps, each
    /// followed by a wait of saveIconFadeDelay seconds.
    /// </summary>
    public float saveIconFadeDelay = 0.01f;
    public float saveIconFadeSpeed = 0.1f;
    public float saveIconStayDelay = 1f;
    /// <summary>
    /// Number of full fade-in, hold, fade-out cycles shown for one save.
    /// </summary>
    public int saveIconFadeCounter = 2;
    /// <summary>
    /// True while saveAnimation runs its body; a second animation started while it is true does
    /// nothing.
    /// </summary>
    private bool saving = false;
    private bool keysDisabled = false; //Only the key bindings this script disabled are enabled again, so the name form keeps them off.

    private void Start()
    {   //Loads the game state in a new scene.
        // LoadingCore sets loadPath just before it switches scene, so finding the key here means
        // this scene was loaded to finish a load.
        if (PlayerPrefs.HasKey("loadPath"))
        {
            bool gen = false;
            if (File.Exists(Application.persistentDataPath + "/" + PlayerPrefs.GetString("loadPath")))
            {
                // The binder throws on any type other than PlayerData and the two list types, so
                // unexpected content stops the load.
                BinaryFormatter bf = new BinaryFormatter { Binder = new PlayerDataBinder() };
                using FileStream file = File.Open(Application.persistentDataPath + "/" + PlayerPrefs.GetString("loadPath"), FileMode.Open);
                PlayerData data = (PlayerData)bf.Deserialize(file);
                file.Close();

                int l = data.currentLevel;
                // If the stored scene still differs, that scene is loaded and the key is kept, so
                // Start in that scene runs this check again.
                if (l != SceneManager.GetActiveScene().buildIndex)
                {
                    SceneManager.LoadScene(l);
                }
                else
                {
                    gen = true;
                    // Scenes match, so the state is restored here and the flag below removes the
                    // key, keeping later scene loads from reloading the save.
                    LoadingCore(PlayerPrefs.GetString("loadPath"));

                }
            }

            if (gen)
            {
                PlayerPrefs.DeleteKey("loadPath");
                gen = false;
            }
        }
    }

    //Loads default save file.
    public void Load()
    {
        // playerData.dat is the file quickSave writes.
        LoadingCore("playerData.dat");
    }

    //Loads save file.
    public void LoadingCore(string savename)
    {
        savename = "/" + savename;
        if (File.Exists(Application.persistentDataPath + savename))
        {
            BinaryFormatter bf = new BinaryFormatter { Binder = new PlayerDataBinder() };
            using FileStream file = File.Open(Application.persistentDataPath + savename, FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();
            // A save from another scene cannot be applied in this one: the name is parked in
            // PlayerPrefs and the right scene is loaded instead.
            if (data.currentLevel != SceneManager.GetActiveScene().buildIndex)
            {
                PlayerPrefs.SetString("loadPath", savename); //If the save file is not in the current scene of the project, the game will load it.
                SceneManager.LoadScene(data.currentLevel);
                return;
            }
            ChoiceEngineCore.core.sTextCoroutine();
            ChoiceEngineCore.core.NameCheck();
            ChoiceEngineCore.core.nodes = data.nodes; //The core system receives the nodes that were taken from these save file.

            //Call node generation method, inits dialogue.
            ChoiceEngineCore.core.gen(data.nodes[data.nodes.Count - 1], true);

            // Restores by position: the i-th stored value goes to the i-th database entry. The
            // database lists must keep their order from save time, and a list longer than the
            // stored one throws on the missing index.
            int c = 0;
            foreach (info i in CE_Database.core.characters) //Restore affections states.
            {
                i.current_affection = data.affection[c];
                c++;
            }

            c = 0;
            foreach (Items i in CE_Database.core.items_list) //Restore item states
            {
                i.obtained = data.items[c];
                c++;
            }

            // Non-permanent variables were written as 0 by exportVariables, so they come back as
            // 0.
            c = 0;
            foreach (customVariable i in CE_Database.core.custom_variables) //Restore variables states
            {
                i.value = data.variables[c];
                c++;
            }

            // Null here means none of the visited nodes set that media.
            AudioClip clp = null;
            Sprite bgs = null;
            VideoClip vids = null;
            bool vidLoop = false;

            // Checks every dialogue setting against the visited nodes; a later matching setting
            // overwrites an earlier one, so the result follows dialogue_prefs order, not visit
            // order. Example: if settings 2 and 5 both change the background and both nodes were
            // visited, setting 5's image wins.
            for (int l = 0; l < ChoiceEngineCore.core.dialogue_prefs.Count; l++)
            {
                for (int j = 0; j < data.nodes.Count; j++)
                {
                    if (data.nodes[j] == ChoiceEngineCore.core.dialogue_prefs[l].node) //If the node (in the received nodes) has a enabled music or background change feature;
                    {
                        if (ChoiceEngineCore.core.dialogue_prefs[l].change_background)
                        {
                            bgs = ChoiceEngineCore.core.dialogue_prefs[l].background_image;
                        }

                        if (ChoiceEngineCore.core.dialogue_prefs[l].change_sound)
                        {
                            clp = ChoiceEngineCore.core.dialogue_prefs[l].sound;
                        }

                        if (ChoiceEngineCore.core.dialogue_prefs[l].setBackgroundVideo)
                        {
                            vids = ChoiceEngineCore.core.dialogue_prefs[l].backgroundVideo;
                            vidLoop = ChoiceEngineCore.core.dialogue_prefs[l].loopBackgroundVideo;
                        }
                    }
                }
            }
            
            //Restore background.
            if (bgs != null)
            {
                ChoiceEngineCore.core.background_object.GetComponent<Image>().sprite = bgs;
            }

            //Restore music
            if (clp != null)
            {
                // Throws if this GameObject has no AudioSource.
                AudioSource[] auds = GetComponents<AudioSource>();
                AudioSource aud = auds[0];

                ChoiceEngineCore.core.sCoroutine();

                aud.Stop();
                aud.volume = ChoiceEngineCore.core.soundVolume;
                aud.clip = clp;
                aud.Play();
            }

            //Restore background video
            if (vids != null)
            {
                ChoiceEngineCore.core.videoPlayerObject.GetComponent<VideoPlayer>().Stop();
                ChoiceEngineCore.core.videoPlayerObject.GetComponent<VideoPlayer>().clip = vids;
                ChoiceEngineCore.core.videoPlayerObject.GetComponent<VideoPlayer>().isLooping = vidLoop;
                // The video player object may be hidden, so it is switched on before Play.
                if (!ChoiceEngineCore.core.videoPlayerObject.activeSelf)
                {
                    ChoiceEngineCore.core.videoPlayerObject.SetActive(true);
                }
                ChoiceEngineCore.core.videoPlayerObject.GetComponent<VideoPlayer>().Play();
            }
        }


    }


    //Methods for the confirmation formats.
    public void confirmSave()
    {//Double-checking

        Button overbtn = newSaveButton.GetComponent<Button>();
        // Without clearing, each call would stack another save action on the reused button.
        overbtn.onClick.RemoveAllListeners();
        overbtn.onClick.AddListener(() => {

            // newSave adds the numeric suffix, then gen(0) rebuilds the save list so the new slot
            // shows.
            newSave(newSaveInput.GetComponent<InputField>().text);
            gen(0);
            newSaveWindow.SetActive(false);
        });
        newSaveWindow.SetActive(true);

    }
    //Double-checking
    public void confrimOverwrite(string filepath)
    {
        Button overbtn = confirmationButton.GetComponent<Button>();
        overbtn.onClick.RemoveAllListeners();
        overbtn.onClick.AddListener(() => {

            // filepath comes from gen as a full path; only the file name is kept, because the save
            // methods build the path themselves.
            standardSave(Path.GetFileName(filepath));
            confirmationWindow.SetActive(false);
        });
        confirmationText.GetComponent<Text>().text = "Overwrite save file \"" + Path.GetFileName(filepath) + "\" ?";
        confirmationWindow.SetActive(true);
    }
    //Double-checking
    public void confirmLoad(string filepath)
    {
        Button overbtn = confirmationButton.GetComponent<Button>();
        overbtn.onClick.RemoveAllListeners();
        overbtn.onClick.AddListener(() => {
            LoadingCore(Path.GetFileName(filepath));
            confirmationWindow.SetActive(false);
            LoadWindow.SetActive(false);
        });
        confirmationText.GetComponent<Text>().text = "Load file \"" + Path.GetFileName(filepath) + "\" ?";
        confirmationWindow.SetActive(true);
    }
    //Double-checking
    public void confirmDeletion(string filepath, int genInt)
    {
        Button overbtn = confirmationButton.GetComponent<Button>();
        overbtn.onClick.RemoveAllListeners();
        overbtn.onClick.AddListener(() => {

            // Here filepath is already a bare file name, as gen passes it.
            File.Delete(Application.persistentDataPath + "/" + filepath);
            // genInt tells gen which list to rebuild, 0 for the save window and 1 for the load
            // window, the same list the delete button came from.
            gen(genInt);
            confirmationWindow.SetActive(false);

            if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filepath) + ".png")) //If a thumbnail is present, delete the file as well.
            {
                File.Delete(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filepath) + ".png");
            }
        });
        confirmationText.GetComponent<Text>().text = "Delete file \"" + Path.GetFileName(filepath) + "\" ?";
        confirmationWindow.SetActive(true);
    }

    public void newSave(string filename)
    {
        // An empty name falls back to "save".
        if (filename.Length <= 0)
        {
            filename = "save";
        }
        //End with file number digit.
        int n = 0;
        // Picks the lowest free number: with save_0.dat and save_1.dat present, n ends at 2 and
        // the file is save_2.dat. After save_0.dat is deleted, the next new save takes save_0.dat
        // again.
        while (File.Exists(Application.persistentDataPath + "/" + filename + "_" + n.ToString() + ".dat"))
        {
            n++;
        }
        standardSave(filename + "_" + n.ToString() + ".dat");
    }

    public void standardSave(string filename)
    {
        // The thumbnail takes the save's name without extension, e.g. save_2.png for save_2.dat,
        // which is the name gen and confirmDeletion look for. The capture waits for end of frame,
        // so it is written after Save below.
        screenGrabber(Path.GetFileNameWithoutExtension(filename));
        Save(filename);
    }
    public void quickSave()
    {
        // Quick saves share one data file and one thumbnail, each overwriting the last.
        tempCapture("playerData");
        Save("playerData.dat");
    }
    public void Save(string filename)
    {
        if(enableSaveIcon)
        {
            // Stopping a coroutine skips its last line, so saving is reset here or the new
            // animation's guard would block it.
            if(saveCoroutine != null)
            {
                StopCoroutine(saveCoroutine);
                saving = false;
            }
            saveCoroutine = StartCoroutine(saveAnimation());
        }

        BinaryFormatter bf = new BinaryFormatter(); //Saves the neccesary parameters to assemble the game state later.
        using FileStream file = File.Create(Application.persistentDataPath + "/" + filename);
        PlayerData data = new PlayerData();

        data.nodes = ChoiceEngineCore.core.nodes;
        data.currentLevel = SceneManager.GetActiveScene().buildIndex;
        // All three lists follow database order, which LoadingCore relies on when it restores by
        // index.
        data.affection = exportAffections();
        data.items = exportItems();
        data.variables = exportVariables();

        bf.Serialize(file, data);
        file.Close();
        CE_GlobalDataLoader.core.globalSave();
    }

    //Auxiliar methods to get the state values.
    public List<int> exportAffections()
    {
        List<int> exportable = new List<int>();
        foreach (info i in CE_Database.core.characters)
        {
            exportable.Add(i.current_affection);
        }
        return exportable;
    }

    public List<int> exportVariables()
    {
        List<int> exportable = new List<int>();
        foreach (customVariable i in CE_Database.core.custom_variables)
        {
            // Non-permanent variables still take a slot, as 0, so the list stays aligned with the
            // database by index.
            if(i.permanent)
            {
                exportable.Add(i.value);
            }
            else
            {
                exportable.Add(0);
            }
        }
        return exportable;
    }

    public List<bool> exportItems()
    {
        List<bool> exportable = new List<bool>();
        foreach (Items i in CE_Database.core.items_list)
        {
            exportable.Add(i.obtained);
        }

        return exportable;
    }
    //Generates the visual indicators to show the saves.
    //s = 0; To create the saves in the saves window.
    //s = 1; To create the saves in the loads window.
    public void gen(int s)
    {
        // Destroy takes effect at end of frame, so the old slots are still children while the new
        // ones are added.
        if (s == 0)
        {
            foreach (Transform ch in saveWindowSaves)
            {
                Destroy(ch.gameObject);
            }
        }
        else
        {
            foreach (Transform ch in loadWindowSaves)
            {
                Destroy(ch.gameObject);
            }
        }
        // Only names ending in .dat become slots, which skips the .png thumbnails and temp.png.
        string[] files = Directory.GetFiles(Application.persistentDataPath);

        for (int i = 0; i < files.Length; i++)
        {
            string filePath = files[i];

            if (filePath.Length > 4 && filePath.Substring(filePath.Length - 4, 4) == ".dat")
            {
                Transform parent = saveWindowSaves;
                if (s == 1)
                {
                    parent = loadWindowSaves;
                }

                GameObject other = Instantiate(slotPrefab, parent);
                // The label shows the name without extension and the file's creation time.
                other.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Text>().text = Path.GetFileNameWithoutExtension(filePath) + " : " + File.GetCreationTime(filePath);

                if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filePath) + ".png"))
                {
                    var imgBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension(filePath) + ".png");
                    // LoadImage replaces the 2x2 placeholder size with the PNG's real size.
                    var t = new Texture2D(2, 2);
                    t.LoadImage(imgBytes);
                    Sprite sp = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), new Vector2(0.5f, 0.5f), 100.0f);
                    other.GetComponent<Image>().sprite = sp;
                }
                Button btn = other.GetComponent<Button>();

                if (s == 0)
                {
                    // filePath is declared inside the loop, so each lambda captures its own slot's
                    // path.
                    btn.onClick.AddListener(() => confrimOverwrite(filePath));
                }
                else
                {
                    btn.onClick.AddListener(() => confirmLoad(filePath));
                }

                Button btn2 = other.transform.GetChild(1).GetComponent<Button>();


                // s is passed on so the deletion rebuilds the same window the button lives in.
                btn2.onClick.AddListener(() => confirmDeletion(Path.GetFileName(filePath), s));
            }
        }
    }

    private IEnumerator saveAnimation()
    {

        // Prevents two fades from running on the same icon at once.
        if(!saving)
        {
            saving = true;
            if (saveIconObject != null)
            {
                Color colour = saveIconObject.GetComponent<Image>().color;

                // The icon starts fully transparent before it is shown and faded in.
                colour.a = 0f;
                saveIconObject.GetComponent<Image>().color = colour;

                if(!saveIconObject.activeSelf)
                {
                    saveIconObject.SetActive(true);
                }

                for (int i = 0; i < saveIconFadeCounter; i++)
                {
                    while (saveIconObject.GetComponent<Image>().color.a < 1f)
                    {
                        colour = saveIconObject.GetComponent<Image>().color;
                        colour.a = colour.a + saveIconFadeSpeed;
                        saveIconObject.GetComponent<Image>().color = colour;

                        yield return new WaitForSeconds(saveIconFadeDelay);

                    }

                    // Holds the icon fully shown for saveIconStayDelay seconds before fading out.
                    yield return new WaitForSeconds(saveIconStayDelay);

                    while (saveIconObject.GetComponent<Image>().color.a > 0f)
                    {
                        colour = saveIconObject.GetComponent<Image>().color;
                        colour.a = colour.a - saveIconFadeSpeed;
                        saveIconObject.GetComponent<Image>().color = colour;

                        yield return new WaitForSeconds(saveIconFadeDelay);
                    }
                }
                // Hidden again after the last cycle.
                saveIconObject.SetActive(false);
            }
            else
            {
                Debug.Log("CE_SaveLoad issue: Please assign an object contaning a 'save' icon (to the SaveIconObject slot) or disable this feature.");
            }
            // Skipped if Save stops this coroutine, which is why Save resets the flag itself.
            saving = false;
        }
    }
    //Utility methods that work with the temporal capture.
    private void saveScreenshot(string name)
    {

        // captureEnumerator writes temp.png just before calling this; the copy gets the save's
        // name and replaces any older thumbnail.
        if (File.Exists(Application.persistentDataPath + "/temp.png")) //If a thumbnail is present, save with the selected name.
        {
            if (File.Exists(Application.persistentDataPath + "/" + name + ".png"))
            {
                File.Delete(Application.persistentDataPath + "/" + name + ".png");
            }

            var bytes = File.ReadAllBytes(Application.persistentDataPath + "/temp.png");
            File.WriteAllBytes(Application.persistentDataPath + "/" + name + ".png", bytes);

        }
    }
    //Referenced by the regular save method.
    void screenGrabber(string filename)
    {
        // The save window is closed once a save is chosen, before the deferred capture runs.
        SaveWindow.SetActive(false);
        tempCapture(filename);
    }
    //Call the Capture Enumerator Courotine.
    Coroutine captureRoutine;
    public void tempCapture(string filename)
    {
        // A newer request cancels a pending capture, so only its thumbnail gets written.
        if(captureRoutine != null)
        {
            StopCoroutine(captureRoutine);
        }
        captureRoutine = StartCoroutine(captureEnumerator(filename));
    }
    //Renders a small capture of the main camera.
    private IEnumerator captureEnumerator(string name)
    {
        // Waits until the frame has finished rendering before the capture.
        yield return new WaitForEndOfFrame();
        int width = 256;
        int height = 144;
        // Needs an active object tagged MainCamera that carries a Camera.
        Camera camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        RenderTexture rt = new RenderTexture(width, height, 24);
        // Renders the camera once into a 256x144 offscreen target, reads that back into the
        // texture, then returns the camera to drawing on screen.
        camera.targetTexture = rt;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        camera.Render();
        RenderTexture.active = rt;
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        camera.targetTexture = null;
        Destroy(rt);
        byte[] bytes = texture.EncodeToPNG();
        Destroy(texture);
        // Written to temp.png first, then copied to the save's own name by saveScreenshot.
        string filename = Application.persistentDataPath + "/temp.png";
        File.WriteAllBytes(filename, bytes);

        saveScreenshot(name);

    }

    //New save window behaviour.
    void Update()
    {
        // Checked every frame; while a name is being typed, the quick save and quick load keys
        // stay off.
        if (newSaveWindow.activeSelf && SaveWindow.activeSelf) //When the new save window is displayed, disables quicksaving/quickloading.
        {
            GetComponent<CE_KeyBindings>().enabled = false;
            keysDisabled = true;
        }
        else
        {
            if (keysDisabled) //When the new save is no longer displayed, enables quicksaving/quickloading.
            {
                GetComponent<CE_KeyBindings>().enabled = true;
                keysDisabled = false;
            }

        }
    }
}
/// <summary>
/// Serialized with BinaryFormatter, so these members and their types form the file format; changing
/// them can stop older saves from loading.
/// </summary>
[System.Serializable]
class PlayerData  //State parameters.
{    
    public int currentLevel;
    /// <summary>
    /// Visited node ids in order; LoadingCore resumes at the last one.
    /// </summary>
    public List<int> nodes { get; set; }
    public List<int> affection { get; set; }
    public List<bool> items { get; set; }
    public List<int> variables { get; set; }
}
class PlayerDataBinder : SerializationBinder //A save file may hold only the state parameters.
{
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        // Type.GetType returns null for an unknown name, which fails the check below and throws
        // like any other unexpected type.
        System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
        if (type != typeof(PlayerData) && type != typeof(List<int>) && type != typeof(List<bool>))
            throw new SerializationException("Unexpected type in save file: " + typeName);
        return type;
    }
}
