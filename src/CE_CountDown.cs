/*
 * Puts a timer on selected nodes. Each frame, Update compares the last entry of
 * ChoiceEngineCore.core.nodes with countDownList and starts a countdown when a listed node becomes
 * current. If the player is still on that node when time runs out, the coroutine appends
 * redirectNode and calls gen. The first child of countDownObject must hold the Text that shows the
 * remaining time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


[System.Serializable]
public class countDownInfo
{
    [Space(10)]
    [Header("Id of the node on which the count down should occur")]
    [Space(5)]
    public int countDownNode;
    [Space(10)]
    [Header("Time in seconds")]
    [Space(5)]
    public float timeToChoose;
    [Space(10)]
    [Header("The node to which the player should be redirected to in case of failure")]
    [Space(5)]
    public int redirectNode;
}
public class CE_CountDown : MonoBehaviour
{

    public List<countDownInfo> countDownList = new List<countDownInfo>();
    Coroutine countDownRoutine;
    public GameObject countDownObject;


    /// <summary>
    /// Holds the node whose countdown is running, or -1; it stops Update from restarting the timer
    /// every frame while the same node stays current.
    /// </summary>
    int curCdiNode = -1;
    private void Update()
    {
        foreach (countDownInfo i in countDownList)
        {
            if (ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1] == i.countDownNode && curCdiNode != i.countDownNode)
            {
                curCdiNode = i.countDownNode;
                if (countDownRoutine != null)
                {
                    StopCoroutine(countDownRoutine);
                }
                countDownRoutine = StartCoroutine(countDown(i.timeToChoose, i.countDownNode, i.redirectNode));
                break;
            }
        }
    }
    IEnumerator countDown(float s, int node, int redirectNode)
    {
        countDownObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = s.ToString();
        countDownObject.SetActive(true);
        float temps = s;
        // The loop ends early once the current node changes, e.g. after a choice is clicked. The
        // time drops by 0.1 per wait, so s = 5 gives about 51 updates of the display.
        while (temps >= 0 && ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1] == node)
        {
            countDownObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = temps.ToString("F2");
            yield return new WaitForSeconds(0.1f);
            temps = temps - 0.1f;
        }
        countDownObject.SetActive(false);
        if (ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1] == node)
        {

            ChoiceEngineCore.core.nodes.Add(redirectNode);

            //for a new node, we call the gen function.
            ChoiceEngineCore.core.gen(ChoiceEngineCore.core.nodes[ChoiceEngineCore.core.nodes.Count - 1], false);
        }


        curCdiNode = -1;
    }

}
