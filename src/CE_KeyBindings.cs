/*
 * Toggles UI panels on or off in any frame where a bound key is pressed; the key names are strings
 * passed to Input.GetKeyDown. Opening some panels also refreshes a related component: the
 * visualizer, the backlog or the inventory. The conversation-tree key only works when developer
 * bindings are enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CE_KeyBindings : MonoBehaviour
{
    [Space(10)]
    [Header("Keys (overwritten by settings).")]
    [Space(5)]
    public string logKey;
    public string hideText;
    public string convTreeKey;
    public string escMenuKey;
    public string inventoryKey;

    [Space(15)]
    [Header("Should developer key bindings be enabled ?")]
    [Space(5)]
    public bool enableDevBindings;


    [Space(15)]
    [Header("Objects to be disabled.")]
    [Space(5)]
    public GameObject logArea;
    /// <summary>
    /// CEVisualizerObject is not toggled itself; it only receives the open call when ConvTreeArea
    /// is shown.
    /// </summary>
    public GameObject textArea, ConvTreeArea, CEVisualizerObject, escMenuObject, inventory;

    // Update is called once per frame, handles key commands to toggle every associated GameObject
    void Update()
    {
        if (Input.GetKeyDown(logKey))
        {
            toggleObject(logArea, 1);
        }

        if (Input.GetKeyDown(hideText))
        {
            toggleObject(textArea, -1);
        }

        if (Input.GetKeyDown(escMenuKey))
        {
            toggleObject(escMenuObject, -1);
        }

        if (Input.GetKeyDown(inventoryKey))
        {
            toggleObject(inventory, 2);
        }

        if (enableDevBindings && Input.GetKeyDown(convTreeKey))
        {
            toggleObject(ConvTreeArea, 0);
        }

    }
    // Toggles an object from hidden to visible via binding
    private void toggleObject(GameObject obj, int specialFunction)
    {
        if (obj.activeSelf)
        {
            obj.SetActive(false);

        }
        else
        {
            obj.SetActive(true);

            // The extra call runs only when showing, so the panel's content is rebuilt on every
            // open: 0 opens the visualizer, 1 shows the backlog and 2 spawns the inventory slots.
            // Any other value, such as -1, adds nothing.
            switch (specialFunction)
            {
                case 0:
                    CEVisualizerObject.GetComponent<CE_Visualizer>().open();
                    break;
                case 1:
                    // CE_Backlog and CE_Inventory must sit on this same GameObject.
                    GetComponent<CE_Backlog>().showLog();
                    break;
                case 2:
                    GetComponent<CE_Inventory>().spawn();
                    break;
                default:
                    break;
            }
        }
    }
}
