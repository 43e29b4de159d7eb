/*
 * Handles a click on one option button. click reads the option at choiceIndex in
 * ChoiceEngineCore.core.choice_options, plays its sound, schedules its custom functions on
 * CE_CustomFunctions.core and runs the variable, affection and item checks. It then applies the
 * option's variable changes, appends the resulting node to ChoiceEngineCore.core.nodes and calls
 * gen. nodeOnClick and choiceIndex must be set before the button is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

// this script is used for the options

public class CE_Choices : MonoBehaviour
{
    public int nodeOnClick;
    public int choiceIndex; // associated index with the option
    private Button this_button;

    void click()
    {
        //check if the choice has a sound
        if (ChoiceEngineCore.core.choice_options[choiceIndex].sound_on_click == true)
        {
            //pass the sound
            ChoiceEngineCore.core.options_area.GetComponent<AudioSource>().clip = ChoiceEngineCore.core.choice_options[choiceIndex].sound;
            //play the sound
            ChoiceEngineCore.core.options_area.GetComponent<AudioSource>().Play();
        }

        //check if we need to call a function
        foreach (invokeInfo i in ChoiceEngineCore.core.choice_options[choiceIndex].functionsToInvoke)
        {
            //call it after its delay
            CE_CustomFunctions.core.Invoke(i.functionName, i.delay);
        }


        //check if the option has a custom variable integration
        bool vc = true;
        // Holds the redirect from the first failing variable check; it is read only when vc is
        // false.
        int vcNode = -1;
        foreach (variableCheck i in ChoiceEngineCore.core.choice_options[choiceIndex].variableCheck)
        {
            int index = findCustomVariableIndexById(i.variableId);
            if (index != -1)
            {
                int valueToCheckWith = CE_Database.core.custom_variables[index].value;
                int valueToCheck = i.valueToCheck;
                // A check passes when any enabled test holds: the variable equals valueToCheck, is
                // below it (checkLessThan) or is above it (checkMoreThan); with no test enabled it
                // fails. E.g. checkLessThan with valueToCheck 5 passes for a value of 3 and fails
                // for 5 or 7.
                if ((i.checkExactValue == false || valueToCheck != valueToCheckWith)
                    && (i.checkLessThan == false || valueToCheck <= valueToCheckWith)
                    && (i.checkMoreThan == false || valueToCheck >= valueToCheckWith))
                {
                    vc = false;
                    vcNode = i.redirectNodeIdOnCheckFail;
                    break;
                }
            }
            else
            {
                // An unknown id ends the scan but leaves vc true, so the remaining checks are
                // skipped.
                Debug.Log("Invalid custom variable id.");
                break;

            }
        }


        //check if the option has an affection check
        bool ac = true;

        foreach (affectionCheck i in ChoiceEngineCore.core.choice_options[choiceIndex].affectionsCheck)
        {
            int index = findCharacterIndexById(i.characterId);
            if (index != -1)
            {
                info characterRef = CE_Database.core.characters[index];
                // Affection equal to the minimum passes.
                if (characterRef.current_affection < i.minimumRequiredAffection)
                {
                    ac = false;
                    break;
                }
            }
            else
            {
                Debug.Log("Invalid character id (during affection check).");
                break;
            }
        }

        //check if the option has item check
        bool it = true;

        // Every listed item id must exist in items_list with obtained set; an id missing from
        // items_list counts as not obtained.
        foreach(int a in ChoiceEngineCore.core.choice_options[choiceIndex].itemCheck)
        {
            bool found = false;
            foreach (Items b in CE_Database.core.items_list)
            {
                if(b.id == a)
                {
                    if (b.obtained)
                    {
                        found = true;
                    }

                    break;
                }
            }

            if(!found)
            {
                it = false;
                break;
            }
        }



        //check if everything up was to pass
        if (!vc)
        {
            // When several checks fail, later assignments win: an item failure overrides an
            // affection failure, which overrides the variable redirect.
            nodeOnClick = vcNode;
        }

        if (!ac)
        {
            nodeOnClick = ChoiceEngineCore.core.choice_options[choiceIndex].next_node_affection_fail;
        }

        if (!it)
        {
            nodeOnClick = ChoiceEngineCore.core.choice_options[choiceIndex].next_node_item_fail;
        }

        // The random pick replaces nodeOnClick only when all three checks pass.
        if (ChoiceEngineCore.core.choice_options[choiceIndex].next_is_random && ac && it && vc)
        {
            var randNodes = ChoiceEngineCore.core.choice_options[choiceIndex].random_nodes;
            nodeOnClick = randNodeGen(randNodes);

        }
        // The choice's variable changes come after its checks and before the next node is generated.
        foreach (alterCustomVariable j in ChoiceEngineCore.core.choice_options[choiceIndex].alterCustomVariable)
        {
            int id = findCustomVariableIndexById(j.variableId);
            if (id != -1)
            {
                if (!j.setExactValue)
                {
                    // Relative change, e.g. value 10 with toSubtract 3 and toAdd 5 becomes 12;
                    // setExactValue ignores both and writes toSet.
                    CE_Database.core.custom_variables[id].value = CE_Database.core.custom_variables[id].value - j.toSubtract + j.toAdd;
                }
                else
                {
                    CE_Database.core.custom_variables[id].value = j.toSet;
                }
            }
            else
            {
                Debug.Log("Invalid custom variable index.");
            }
        }

        // nodes must not be empty here; a target equal to the current node adds nothing and gen is
        // not called.
        if (ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1] != nodeOnClick)
        {

            ChoiceEngineCore.core.nodes.Add(nodeOnClick);

            //for a new node, we call the gen function.
            ChoiceEngineCore.core.gen(ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1], false);

        }
    }

    private int randNodeGen(List<int> nodes)
    {
        // The integer overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can be chosen.
        return nodes[Random.Range(0, nodes.Count)];
    }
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

    void Start()
    {
        // default onclick system of unity UI is used
        Button buttonScript = GetComponent<Button>();
        buttonScript.onClick.AddListener(click);
    }
}
