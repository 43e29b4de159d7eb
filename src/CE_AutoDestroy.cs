/*
 * Destroys its own game object once the active scene is the main menu (when usingMainMenu is set)
 * or any scene listed in other_scene_names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CE_AutoDestroy : MonoBehaviour
{
    [Space(5)]
    [Header("Is a main menu being used?")]
    [Space(5)]

    public bool usingMainMenu = true;

    [Space(5)]
    [Header("The name of the main menu scene.")]
    [Space(5)]


    public string main_menu_scene_name = "main_menu";

    [Space(5)]
    [Header("Other scenes on which you wish the object to be destroyed.")]
    [Space(5)]


    public List<string> other_scene_names = new List<string>();


    /// <summary>
    /// The check runs every frame, so the object stays alive until the first frame of such a scene.
    /// </summary>
    private void Update()
    {
        if(usingMainMenu == true)
        {
            if(SceneManager.GetActiveScene().name == main_menu_scene_name)
            {
                Destroy(this.gameObject);
            }
        }

        if(other_scene_names.Count > 0)
        {
            if(other_scene_names.Contains(SceneManager.GetActiveScene().name))
            {
                Destroy(this.gameObject);

            }
        }
    }

}
