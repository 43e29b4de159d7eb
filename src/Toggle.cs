/*
 * Pressing X swaps which of ch and chr is active, and onoff records whether ch is currently shown.
 */
using UnityEngine;


public class Toggle : MonoBehaviour
{
    public GameObject ch;
    public GameObject chr;
    public bool onoff;
    private void Update() { if (Input.GetKeyDown(KeyCode.X)) { if (onoff == false) { ch.SetActive(true); chr.SetActive(false); onoff = true; } else { ch.SetActive(false); chr.SetActive(true); onoff = false; } } }

   
} 
