/*
 * Fades out and then loads the scene at build index 0.
 */
using UnityEngine.SceneManagement;

public class CE_LoadScene : UnityEngine.MonoBehaviour
{

    public void SceneLoad()
    {
        CE_Fade.fade.fadeOutStarter(0);
    }

}
