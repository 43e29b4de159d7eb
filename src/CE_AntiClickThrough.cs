using UnityEngine;
using System.Collections.Generic;
public class CE_AntiClickThrough : MonoBehaviour {
    void Awake()
    {
        clickCore = this;
    }

    //this script is used to block the dialogue from running while any of the listed objects (e.g. the backlog) is open.


    void Update()
    {
        // active becomes true if any listed object is active; an empty list leaves active at its
        // previous value.
        foreach(GameObject go in checkList)
        {
            if(go.activeSelf == true)
            {
                active = true;
                break;
            }

            active = false;


        }
    }
    public static CE_AntiClickThrough clickCore;
    public List<GameObject> checkList;
    public bool active;

}
