using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Draws the dialogue graph from node 0 as node and choice boxes under child 0, joined by lines.
/// </summary>
public class CE_Visualizer : MonoBehaviour
{
    public GameObject prefab;
    public Sprite lineTxt;
    public string prefab_and_lines_hex_color = "#353535FF";
    public int angle_adj = 90;
    public int starting_x = 100;
    public int starting_y = -100;

    public int padding_y = 200;
    public int padding_x = 300;
    List<int> tr = new List<int>();
    List<int> incList = new List<int>();
    List<int> incList2 = new List<int>();
    List<int> path = new List<int>(); //Nodes on the branch being drawn, so a choice back to one of them is not followed again.

    /// <summary>
    /// path needs no clearing because every gen call removes its own entry before returning.
    /// </summary>
    public void open() {
        tr.Clear();
        incList.Clear();
        incList2.Clear();
        dispawn();
        gen(0, false, null,starting_x,starting_y);
        fitContent();
    }

    void dispawn() {
        foreach(Transform item in transform.GetChild(0)) {
            Destroy(item.gameObject);
        }
        transform.GetChild(0).DetachChildren(); //So the old nodes are no longer counted when fitting the content.
    }

    void fitContent() {
        List<float> yPositions = new List<float>();
        List<float> xPositions = new List<float>();

        foreach(Transform item in transform.GetChild(0)) {
            if(!yPositions.Contains(item.localPosition.y)) {
                yPositions.Add(item.localPosition.y);
            }

            if(!xPositions.Contains(item.localPosition.x)) {
                xPositions.Add(item.localPosition.x);
            }
        }

        xPositions.Sort();
        yPositions.Sort();
        
        // Width is the rightmost x plus starting_x; height is the lowest y plus starting_y, made
        // positive. With starting_x 100, starting_y -100, rightmost x 700 and lowest y -900, the
        // size is 800 by 1000. Node 0 is always spawned, so the lists are never empty.
        GetComponent<RectTransform>().sizeDelta = new Vector2(xPositions[xPositions.Count-1]+starting_x,Mathf.Abs(yPositions[0]+starting_y));

    }

    void gen(int node, bool hadPrevNode, GameObject prevObj, int x, int y) {
        // tr keeps every node drawn and is never trimmed, so the next_node chain stops at any node
        // seen before. path holds only the current branch, so a choice may redraw a node already
        // shown elsewhere.
        tr.Add(node);
        path.Add(node);
        // If no pref has this node, entry 0 is used.
        int prefab_pos = 0;
        for(int i=0; i<ChoiceEngineCore.core.dialogue_prefs.Count;i++) {
            if(ChoiceEngineCore.core.dialogue_prefs[i].node == node) {
                prefab_pos = i;
                break;
            }
        }

        GameObject prefab_gen = spawn(x, y, ChoiceEngineCore.core.dialogue_prefs[prefab_pos].label,node);

        //Draws a line from the previous node (prevObj)
        if(hadPrevNode) {
            GameObject line = new GameObject();
            setup(line, prevObj);
            DrawLine(line, prefab_gen);
        }

        int start_x = x;
        int count = 0;
        int start_y = y;

        for(int i=0; i<ChoiceEngineCore.core.choice_options.Count; i++) {
            // Each choice sits one padding_y below its node, with its target subtree two below.
            // Each further choice moves padding_x to the right, so x 100 gives choices at 100, 400
            // and 700.
            if(ChoiceEngineCore.core.choice_options[i].node == ChoiceEngineCore.core.dialogue_prefs[prefab_pos].node) {
                y -= padding_y;
                // Choices carry their parent's node id, so they turn green along with the current
                // node.
                GameObject choice_gen_prefab = spawn(start_x, y, ChoiceEngineCore.core.choice_options[i].label, node);
        
                GameObject line = new GameObject();
                setup(line, prefab_gen);

                //Draws a line from the previous node (prevObj) to the current node 
                DrawLine(line, choice_gen_prefab);
                y-= padding_y;
                if(!path.Contains(ChoiceEngineCore.core.choice_options[i].next_node))
                    gen(ChoiceEngineCore.core.choice_options[i].next_node, true, choice_gen_prefab, start_x, y);
                count++;
            }
            start_x = padding_x * count + x;
            y = start_y;
        }


        //Checks if a node is already established in order to avoid an infinite loop cycle.
        if(!tr.Contains(ChoiceEngineCore.core.dialogue_prefs[prefab_pos].next_node)) {
            y-= padding_y;
            gen(ChoiceEngineCore.core.dialogue_prefs[prefab_pos].next_node, true, prefab_gen, x, y);
        } else {
            // A loop marker is drawn only for text_area_sensitive nodes; otherwise the branch just
            // ends.
            if(ChoiceEngineCore.core.dialogue_prefs[prefab_pos].text_area_sensitive) {
                y -= padding_y;   
                //spawns a visualizer that indicates a loop, if the current node is in the default text state.
                GameObject loop = spawn(x, y, "Entering a loop with node : "+ChoiceEngineCore.core.dialogue_prefs[prefab_pos].next_node.ToString(),-1);

                GameObject line = new GameObject();
                setup(line, prefab_gen);

                //Draws a line from the previous node (prevObj) to the current node, in this case the loop node.
                DrawLine(line, loop);
            }
        }
        path.RemoveAt(path.Count - 1);
    }

    GameObject spawn(int x, int y, string label,int c_node) {

        //Organizes the nodes according to position (the nodes should never have the same position as each other).
        for(int i=0; i<incList.Count; i++) {
            // One pass in list order: each stored position equal to the current one pushes x right
            // by padding_x.
            if(incList[i] == x && incList2[i] == y) {
                x += padding_x;
            }
        }

        GameObject go = Instantiate(prefab,transform.GetChild(0));
        go.transform.localPosition = new Vector2(x,y);
        go.name = label;

        Transform go_c = go.transform.GetChild(0);
        go_c.GetComponent<Text>().text = label;

        for(int i=0; i<ChoiceEngineCore.core.nodes.Count;i++) {
            // Green marks the node that is last in the history, the one the player is at.
            if(c_node == ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count-1]) {
                go.GetComponent<Image>().color = Color.green;
            }
        }

        incList.Add(x);
        incList2.Add(y);

        return go;
    }

    //Prepare the line object to be drawn in the window.
    void setup(GameObject go, GameObject pos) {
        go.transform.SetParent(transform.GetChild(0));
        // The first sibling draws first, so lines sit behind the node boxes.
        go.transform.SetSiblingIndex(0);
        go.transform.position = pos.transform.position;
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>().sprite = lineTxt;
        go.GetComponent<RectTransform>().localScale = new Vector3(10,10,10);

        Color color;
        color = new Color();
        ColorUtility.TryParseHtmlString(prefab_and_lines_hex_color, out color);
        go.GetComponent<Image>().color = color;
    }

    //Draws and aligns the line to the correct node.
    void DrawLine(GameObject origin, GameObject target) {
        Vector3 differenceVector = target.transform.position - origin.transform.position;
        origin.GetComponent<RectTransform>().sizeDelta = new Vector2(1f, Vector3.Distance(target.transform.position, origin.transform.position) * 10);
        // With the pivot at the top and the default angle_adj of 90, the rect's length runs from
        // origin toward target.
        origin.GetComponent<RectTransform>().pivot = new Vector2(1f, 1f);
        origin.GetComponent<RectTransform>().position = origin.transform.position;
        float angleDiff = Mathf.Atan2(differenceVector.y, differenceVector.x) * Mathf.Rad2Deg;
        origin.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, angleDiff + angle_adj);
    }
}
