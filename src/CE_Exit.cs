/*
 * Exit opens or closes ExitWindow, and Quit ends the application, which has no effect inside the
 * editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CE_Exit : MonoBehaviour {

    public GameObject ExitWindow;

    public void Exit()
    {
        if (ExitWindow.activeSelf == false)
        {
            ExitWindow.SetActive(true);
        }
        else
        {
            ExitWindow.SetActive(false);
        }
    }
    public void Quit()
    {
        Application.Quit();
    }


}
