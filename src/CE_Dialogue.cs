/*
 * Advances the story when the main text is clicked. nextNode reads the current node's entry in
 * ChoiceEngineCore.core.dialogue_prefs and then does one of three things: finishes the text being
 * typed, loads another scene, or picks the next node (fixed or random), applies variable,
 * affection and item redirects, appends it to ChoiceEngineCore.core.nodes and calls gen. align
 * rebuilds pointers at the start of every click, so the lookup follows the current history.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class CE_Dialogue : MonoBehaviour {

    public static CE_Dialogue core;

    public GameObject ChoiceManager;
    public int nodeOnClick;
    public bool allowed;
    public bool showFullTextOnClick;
    /// <summary>
    /// pointers[k] is the dialogue_prefs index of nodes[k]. Every played node needs a
    /// dialogue_prefs entry; otherwise positions shift and pointers[nodes.Count - 1] no longer
    /// matches the current node.
    /// </summary>
    List<int> pointers = new List<int>();



    /// <summary>
    /// OnMouseDown fires only on objects that have a collider, so the text object needs one for
    /// clicks to reach nextNode.
    /// </summary>
    void OnMouseDown()
    {
        nextNode();
    }

    public void nextNode()
    {
        // Without CE_AntiClickThrough.clickCore, the method logs a hint and does nothing after
        // align. When clickCore is present, clicks are ignored while any object in its checkList
        // is active.
        align(); bool cgt = false; if (CE_AntiClickThrough.clickCore != null) { cgt = true; } else { Debug.Log("Please assign the 'CE_AntiClickThrough' script to your text object containing the 'CE_Dialogue' script (MainTextArea -> Scroll View -> Viewport -> TextObject) or to any other active object on the scene. If you choose to ignore this message, your main text area will not be clickable."); } if (allowed && cgt && CE_AntiClickThrough.clickCore.active == false)
        {
            // If the displayed text differs from the node's content, this click calls
            // sTextCoroutine and writes the whole content at once; only a click on fully shown
            // text moves on.
            if (ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].content != gameObject.GetComponent<Text>().text && showFullTextOnClick == true)
            {
                ChoiceEngineCore.core.sTextCoroutine();
                gameObject.GetComponent<Text>().text = ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].content;
            }
            else
            {
                if (ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].loadLevelOnClick == false)
                {
                    if (ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].next_is_random == false)
                    {

                        nodeOnClick = ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].next_node;
                    }
                    else
                    {
                        List<int> randNodes = ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].random_nodes;
                        nodeOnClick = randNodeGen(randNodes);
                    }
                    // this section is used for custom variables 
                    bool allowCheck = true;
                    // Holds the redirect from the first failing variable check; it is used only
                    // when allowCheck becomes false.
                    int redCheck = -1;

                    foreach (variableCheck a in ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].variableCheck)
                    {
                        int index = findCustomVariableIndexById(a.variableId);
                        if (index != -1)
                        {

                            int valueToCheckWith = CE_Database.core.custom_variables[index].value;
                            int valueToCheck = a.valueToCheck;
                            // A check passes when any enabled test holds: the variable equals
                            // valueToCheck, is below it (checkLessThan) or is above it
                            // (checkMoreThan); with no test enabled it fails. E.g. checkMoreThan
                            // with valueToCheck 10 passes for 12 and fails for 10.
                            if ((a.checkExactValue == false || valueToCheck != valueToCheckWith)
                                && (a.checkLessThan == false || valueToCheck <= valueToCheckWith)
                                && (a.checkMoreThan == false || valueToCheck >= valueToCheckWith))
                            {
                                allowCheck = false;
                                redCheck = a.redirectNodeIdOnCheckFail;
                                break;
                            }
                        }
                        else
                        {
                            // An unknown id ends the scan without marking a failure, so the
                            // remaining checks are skipped.
                            Debug.Log("Invalid custom variable id.");
                            break;

                        }
                    }

                    // This local hides the allowed field, so the guard at the top still reads the
                    // field while the affection result is kept here.
                    bool allowed = true;
                    // this section is used for character affection relationships
                    foreach (affectionCheck a in ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].affectionsCheck)
                    {
                        int index = findCharacterIndexById(a.characterId);
                        if (index != -1)
                        {
                            info characterRef = CE_Database.core.characters[index];
                            if (characterRef.current_affection < a.minimumRequiredAffection)
                            {
                                allowed = false;
                                break;
                            }
                        }
                        else
                        {
                            Debug.Log("Invalid character id (during affection check).");
                            break;
                        }
                    }

                    bool itemCheckDis = true;
                    // this section is used if an 'itemCheck' redirect is present
                    foreach (int a in ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].itemCheck)
                    {
                        // An item id that is absent from items_list counts as not obtained.
                        bool found = false;
                        foreach (Items b in CE_Database.core.items_list)
                        {
                            if (b.id == a)
                            {
                                if (b.obtained)
                                {
                                    found = true;
                                }

                                break;
                            }
                        }

                        if (!found)
                        {
                            itemCheckDis = false;
                            break;
                        }
                    }

                    // Later failures overwrite earlier ones: the item redirect beats the affection
                    // redirect, which beats the variable redirect, and any of them replaces a
                    // random pick.
                    if (!allowCheck)
                    {
                        nodeOnClick = redCheck;
                    }
                    // if the affection check fails, we redirect the player to the corresponding node.
                    if (!allowed)
                    {
                        nodeOnClick = ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].next_node_affection_fail;
                    }
                    if (!itemCheckDis)
                    {
                        nodeOnClick = ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].next_node_item_fail;
                    }

                    // if the visual novel maker is not asked to return a node that is already there
                    if (ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1] != nodeOnClick)
                    {

                        // add it to the list of nodes
                        ChoiceEngineCore.core.nodes.Add(nodeOnClick);
                        //generate it.
                        ChoiceEngineCore.core.gen(ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1], false);
                    }
                }
                else
                {
                    //set the custom starting node for the next level
                    PlayerPrefs.SetInt(ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].loadLevelBuildSettingsIndex.ToString(), ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].customStartingNode);

                    //load the desired scene
                    if (ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].fadeOnLoading == true)
                    {
                        // The starting node stored in PlayerPrefs under the build index as a
                        // string key is saved before either load path runs.
                        CE_Fade.fade.fadeOutStarter(ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].loadLevelBuildSettingsIndex);
                    }
                    else
                    {
                        SceneManager.LoadScene(ChoiceEngineCore.core.dialogue_prefs[pointers[ChoiceEngineCore.core.nodes.Count - 1]].loadLevelBuildSettingsIndex);

                    }
                }
            }
        }

    }

    //function used to generate random node
    private int randNodeGen(List<int> nodes)
    {
            // An empty random_nodes list makes this indexing throw.
            return nodes[Random.Range(0, nodes.Count)];
    }

    //function used to align with current visual novel format
    private void align()
    {
        // pointers is rebuilt from scratch on each call, and for each node the first matching
        // dialogue_prefs entry is used.
        pointers.Clear();
        for (int i = 0; i < ChoiceEngineCore.core.nodes.Count; i++)
        {
            for (int j = 0; j < ChoiceEngineCore.core.dialogue_prefs.Count; j++)
            {
                if (ChoiceEngineCore.core.nodes[i] == ChoiceEngineCore.core.dialogue_prefs[j].node)
                {
                    pointers.Add(j);
                    break;
                }
            }
        }

    }

    // fnction used to find the character on the database
    private int findCharacterIndexById(int id)
    {
        int count = -1;
        foreach (info i in CE_Database.core.characters)
        {
            count++;
            if (id == i.id)
            {
                return count;
            }
        }

        return -1;
    }

    //function used to find the custom variables on the database
    private int findCustomVariableIndexById(int id)
    {
        int count = -1;
        foreach (customVariable i in CE_Database.core.custom_variables)
        {
            count++;
            if (id == i.id)
            {
                return count;
            }
        }

        return -1;
    }

    /// <summary>
    /// Builds pointers before the first click.
    /// </summary>
    void Start()
    {
        align();
    }

    void Awake()
    {
        // Only the first instance becomes core; later instances keep running but cannot be reached
        // through it.
        if (core == null)
        {
            core = this;
        }
    }
}
