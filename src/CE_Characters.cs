/*
 * Keeps character data in CE_Database.core.characters within range and displays it.
 * UpdateAffections clamps each character's affection to 0..max_affection and then picks a status
 * from affection_list. spawn rebuilds the list UI with one prefab per character. The prefab's
 * children are addressed by position, so its first seven children must be, in order: the avatar
 * image, the name, affection, description and status texts, the gender icon and the age text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CE_Characters : MonoBehaviour {


    public GameObject characters_container;
    public GameObject character_prefab;

    public Sprite male_icon;
    public Sprite female_icon;
    public Sprite other_icon;

    // Updates Every Character's Status when affection is changed.

    public void UpdateAffections()
    {
        foreach(info infomation in CE_Database.core.characters)
        {
            if(infomation.current_affection < 0)
            {
                infomation.current_affection = 0 ;
            }

            if(infomation.current_affection > infomation.max_affection)
            {
                infomation.current_affection = infomation.max_affection;
            }

            // affection_list is scanned in order and the first entry whose minimum_affection_value
            // is at or above current_affection wins, so entries should be sorted ascending. E.g.
            // thresholds 10, 50 and 100 with affection 30 give the second entry's status. If no
            // entry qualifies, status keeps its previous value.
            for(int i = 0; i < infomation.affection_list.Count; i++)
            {
                if(infomation.current_affection <= infomation.affection_list[i].minimum_affection_value)
                {
                    if(infomation.affection_list.Count > i)
                    {
                        infomation.status = infomation.affection_list[i].relationship_status;
                    }
                    else
                    {
                        infomation.status = "undefined";
                    }

                    break;
                }
            }
        }
    }


    public static CE_Characters core;
    void Awake()
    {
        core = this;
    }

    public void spawn()
    {
        dispawn();

        foreach (info info_o in CE_Database.core.characters)
        {
            GameObject obj = Instantiate(character_prefab, characters_container.transform);
            obj.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = info_o.avatar;
            obj.transform.GetChild(0).gameObject.GetComponent<Image>().preserveAspect = true;
            obj.transform.GetChild(1).gameObject.GetComponent<Text>().text = info_o.name;
            obj.transform.GetChild(2).gameObject.GetComponent<Text>().text = info_o.current_affection.ToString();
            obj.transform.GetChild(3).gameObject.GetComponent<Text>().text = info_o.description;
            obj.transform.GetChild(4).gameObject.GetComponent<Text>().text = info_o.status;
            Sprite genderIcon;
            // gender 0 maps to male_icon, 1 to female_icon, and any other value to other_icon.
            switch (info_o.gender)
            {
                case 0:
                    genderIcon = male_icon;
                    break;
                case 1:
                    genderIcon = female_icon;
                    break;
                default:
                    genderIcon = other_icon;
                    break;
            }
            obj.transform.GetChild(5).gameObject.GetComponent<Image>().sprite = genderIcon;
            obj.transform.GetChild(6).gameObject.GetComponent<Text>().text = info_o.age.ToString();
        }
    }

    void dispawn()
    {
        foreach (Transform t in characters_container.transform)
        {
            Destroy(t.gameObject);
        }
    }
}
