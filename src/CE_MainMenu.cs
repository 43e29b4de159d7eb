/*
 * Handles main-menu buttons. A new game fades out into the scene at scene_id, loading a game
 * rebuilds the save slot list before showing its window, and exit quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CE_MainMenu : MonoBehaviour
{
    [Space(10)]
    [Header("The id of the scene to load (in build settings) when creating a new game.")]
    [Space(5)]
    public int scene_id;

    void Start()
    {

    }

    public void newGame()
    {
        CE_Fade.fade.fadeOutStarter(scene_id);
    }

    public void loadGame()
    {
        // The list is rebuilt first so the window opens with the current save files.
        GetComponent<CE_MainMenuLoadGame>().gen();
        GetComponent<CE_MainMenuLoadGame>().loadGameWindow.SetActive(true);
    }

    public void exit()
    {
        Application.Quit();
    }

    public void closeWindow(GameObject window)
    {
        window.SetActive(false);
    }
    public void openWindow(GameObject window)
    {
        window.SetActive(true);
    }

}
