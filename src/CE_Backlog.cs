/*
 * Fills the backlog panel: showLog activates log and writes into its Text the dialogue of each
 * node recorded in ChoiceEngineCore.core.nodes, in play order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// this script is used for the backlog

public class CE_Backlog : MonoBehaviour {

    public GameObject log;
    public GameObject log_text;

    public void showLog()
    {
        log.SetActive(true);
        log_text.GetComponent<Text>().text = log_str();
    }

    private string log_str()
    {
        string str = string.Empty;
        string strC = string.Empty;

        // ChoiceEngineCore.core.nodes means list of nodes played
        for (int i = 0; i < ChoiceEngineCore.core.nodes.Count; i++)
        {
            // Every dialogue_prefs entry with a matching node is appended, so a node played twice
            // appears twice and duplicate entries repeat.
            for (int j = 0; j < ChoiceEngineCore.core.dialogue_prefs.Count; j++)
            {
                if (ChoiceEngineCore.core.dialogue_prefs[j].node == ChoiceEngineCore.core.nodes[i])
                {
                    strC = string.Empty;
                    if (ChoiceEngineCore.core.dialogue_prefs[j].display_name == true)
                    {
                        strC = ChoiceEngineCore.core.dialogue_prefs[j].character_name + " : ";
                    }
                    // Each entry becomes its own block, e.g. character_name "Ann" with
                    // display_name set and content "Hi" gives "\nAnn : Hi\n".
                    str = str + "\n" + strC + ChoiceEngineCore.core.dialogue_prefs[j].content + "\n";
                }
            }
        }
        return str;
    }
}
