/*
 * Flips a given GameObject between active and inactive, for use from UI events.
 */
using UnityEngine;

public class CE_Toggle : MonoBehaviour
{
    public void open(GameObject item) {

        if(item.activeSelf) {
            item.SetActive(false);
        } else {
            item.SetActive(true);
        }
    }
}
