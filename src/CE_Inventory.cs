/*
 * Builds the inventory UI from CE_Database's items_list. spawn clears the slot container and
 * instantiates one slot per obtained item in the selected category, wiring each slot button to
 * open the inspector for that item. The inspector's drop button marks the item as not obtained and
 * rebuilds the list. The slot prefab and the inspector are read through a fixed child layout, by
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CE_Inventory : MonoBehaviour
{
    public static CE_Inventory inventory;

    public int category; //0 is general, 1 is cg

    public GameObject items_object, item_prefab, inspector_object;

    private void Awake()
    {
        // Keeps the first instance as the static reference.
        if (inventory == null)
        {
            inventory = this;
        }
    }

    void dispawn()
    {
        foreach (Transform child in items_object.transform)
        {
            // Destroy takes effect at the end of the frame, so the old slots still exist while
            // spawn adds new ones right after.
            Destroy(child.gameObject);
        }
    }
    //Spawn an inventory slot for every obtained item of the current category

    public void spawn()
    {
        dispawn();
        foreach (Items item in CE_Database.core.items_list)
        {
            if (item.obtained == true)
            {
                // Category 0 shows every obtained item; any other value shows only items whose
                // category matches.
                if (item.category == category || category == 0)
                {
                    // Child 0 holds the icon Image; child 1 is the Button whose first child is the
                    // name Text.
                    GameObject temp = Instantiate(item_prefab, items_object.transform) as GameObject;
                    temp.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = item.image;
                    temp.transform.GetChild(0).gameObject.GetComponent<Image>().preserveAspect = true;
                    temp.transform.GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text = item.name;
                    Button btn = temp.transform.GetChild(1).gameObject.GetComponent<Button>();
                    btn.onClick.AddListener(() =>
                    {
                        // Only the id is passed, and openInspector looks the item up again by that
                        // id.
                        openInspector(item.id);
                    });
                }
            }
        }
    }

    void openInspector(int id)
    {
        inspector_object.SetActive(true);
        foreach (Items item in CE_Database.core.items_list)
        {
            if (item.id == id)
            {
                inspector_object.transform.GetChild(1).gameObject.GetComponent<Image>().sprite = item.image;
                inspector_object.transform.GetChild(1).gameObject.GetComponent<Image>().preserveAspect = true;
                inspector_object.transform.GetChild(2).gameObject.GetComponent<Text>().text = item.description;
                inspector_object.transform.GetChild(3).gameObject.GetComponent<Text>().text = item.name;
                Button button = inspector_object.transform.GetChild(4).gameObject.GetComponent<Button>();
                // Clears the previous item's drop handler so one click drops only the item now
                // shown.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    dropItem(item.id);
                });
                // Stops at the first match, so with duplicate ids the earliest entry is shown.
                break;
            }
        }
    }

    /// <summary>
    /// Switches the category and rebuilds the slot list right away.
    /// </summary>
    public void setCategory(int newCategory)
    {
        category = newCategory;
        dispawn();
        spawn();
    }

    void dropItem(int id)
    {
        foreach (Items item in CE_Database.core.items_list)
        {
            if (item.id == id)
            {
                inspector_object.SetActive(false);
                // Clearing obtained removes the item from the next spawn; the item itself stays in
                // items_list.
                item.obtained = false;
                dispawn();
                spawn();
                break;
            }
        }
    }

}
