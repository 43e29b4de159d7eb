/*
 * Fills a gallery container with one button per entry in CE_Database.core.cg_list, showing the
 * real sprite for unlocked entries and locked_image otherwise. Clicking a button opens ExpandedCG
 * with the same rule, and Escape hides it. Calling spawn again removes the earlier buttons first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CE_CG : MonoBehaviour {

    public static CE_CG core;
    public GameObject CGContainer;
    public GameObject CGPrefab;
    public Sprite locked_image;
    public GameObject ExpandedCG;

    void Awake()
    {
        core = this;
    }

    public void spawn()
    {
        dispawn();
        foreach(cg i in CE_Database.core.cg_list)
        {

            GameObject obj = Instantiate(CGPrefab,CGContainer.transform);
            bool st = false;
            if(i.unlocked == true)
            {
                obj.GetComponent<Image>().sprite = i.sprite;
                st = true;
            }
            else
            {

                obj.GetComponent<Image>().sprite = locked_image;

            }
            // The lambda captures this iteration's i and st, so each button opens its own entry;
            // the unlocked flag is read when spawn runs, not when the button is clicked.
            obj.GetComponent<Button>().onClick.AddListener(() => openCG(i.sprite,st));
        }
    }


    void openCG(Sprite image, bool state)
    {
        if(state == true)
        {
            ExpandedCG.GetComponent<Image>().sprite = image;
        }
        else
        {

            ExpandedCG.GetComponent<Image>().sprite = locked_image;
        }

        ExpandedCG.SetActive(true);

    }

    void dispawn()
    {
        foreach (Transform t in CGContainer.transform)
        {
            Destroy(t.gameObject);
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ExpandedCG.activeSelf)
            { ExpandedCG.SetActive(false); }

        }
    }
}
