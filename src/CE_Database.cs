using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Items
{
    [Space(15)]
    [Header("Item Id")]
    [Space(3)]
    public int id;
    [Space(10)]
    [Header("Item name")]
    [Space(3)]
    public string name;
    [Space(15)]
    [Header("Item Image")]
    [Space(3)]
    public Sprite image;
    [Space(15)]
    [Header("Item Description")]
    [Space(3)]
    [TextArea]
    public string description;
    [Space(15)]
    [Header("Does the player possess the item?")]
    [Space(3)]
    public bool obtained;
    [Space(15)]
    [Header("What category does the item belong to ?")]
    [Space(3)]
    public int category;
}

[System.Serializable]
public class info
{
    //info class stores the current states of each character

    public int id;
    public string name; // name of the character
    public Sprite avatar; // avatar of the character
    public string description; // description of the character

    /// <summary>
    /// Order matters: the status comes from the first entry whose value is at or above
    /// current_affection.
    /// </summary>
    public List<affection> affection_list = new List<affection>(); // affection description list

    public int current_affection; // the affection character has towards the player.
    /// <summary>
    /// current_affection is clamped to 0..max_affection whenever affections are updated.
    /// </summary>
    public int max_affection;
    public int gender; // gender : [0] - male, [1] - female, [2] - other
    public int age; // age of the character

    public string status = "Assigned automatically";
}

//this class stores the infomation about the character's relationship with player character. 

[System.Serializable]
public class affection
{
    public int minimum_affection_value; // if the current_affection matches or dips below this value, this status is assigned to the character
    public string relationship_status; // What is current the relationship status on displayed right now.
}

// this class is used for the CG.
[System.Serializable]
public class cg
{
    public int id; // the cg id.
    public Sprite sprite; // sprite of cg
    public bool unlocked; // make it true if it is unlocked
}

//this class stores the custom variables.

[System.Serializable]
public class customVariable
{
    public int id; // id of the variable associated with the variable
    public int value; // the value of the variable
    public bool permanent; // if true, this version of custom variable is used every time the game is played.
}
/// <summary>
/// Shared store of items, characters, CGs and custom variables. The first instance becomes core and
/// survives scene loads.
/// </summary>
public class CE_Database : MonoBehaviour{

    public List<Items> items_list = new List<Items>();
    [Space(15)]

    public List<info> characters = new List<info>();
    [Space(15)]
    public List<cg> cg_list = new List<cg>();
    [Space(15)]
    public List<customVariable> custom_variables = new List<customVariable>();


    //declares singleton
    public static CE_Database core;

    // dont destroy this object
    // declare a singleton
  

    private void Awake()
    {
       
        // A later instance leaves core pointing at the first one and is not itself kept across
        // loads.
        if (core == null)
        {
            DontDestroyOnLoad(this.gameObject);
            core = this;
        }

    }

}
