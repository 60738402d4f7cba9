using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class Hotspot_Mgr : MonoBehaviour
{

    //**********************************
    // VARIABLES REGION
    //**********************************

    // Put the PinContainer object here 
    public Transform itemsPinContainer;

    // Put the Pin object here
    public GameObject itemPinPrefab;

    // list of all pins in the item
    public List<Toggle> itemsPin;

    //**********************************
    // ITEMS SCRIPT REGION
    //**********************************

    [Header("ITEMS")]

    //ScriptableObject of interactions
    public _ItemInteraction[] myItemInteraction;

    //items to rotate at the same time
    public List<ItemMultiMaterial_Mgr> activeItem;

    //**********************************
    // CANVAS HOTSPOT REGION
    //**********************************

    [Header("CANVAS HOTSPOT")]

    // Coordinates title
    public TextMeshProUGUI txtTitle;

    //**********************************
    // CANVAS INFO REGION
    //**********************************

    [Header("CANVAS INFO")]
    //References UI
    public canvasInfo_mgr uiinfomgr;

    //**********************************
    // CODE REGION
    //**********************************

    void Start()
    {
        FillItemsPin();
    }

    /// <summary>
    ///  Function that put the pins in this hotspot in the dedicated panel
    /// </summary>
    public void FillItemsPin()
    {
        // Pins are rebuilt from an empty list, but old pin objects under the container are not
        // removed.
        itemsPin = new List<Toggle>();

        // One pin for each item of the first interaction only; an empty myItemInteraction throws.
        for (int i = 0; i < myItemInteraction[0].myItems.Count; i++)
        {
            GameObject obj = Instantiate(itemPinPrefab);
            obj.transform.SetParent(itemsPinContainer);
            // SetParent keeps the world position, so the pin takes the prefab's world position and
            // not a layout slot.
            obj.transform.position = itemPinPrefab.transform.position;
            obj.transform.localRotation = itemPinPrefab.transform.localRotation;
            obj.transform.localScale = itemPinPrefab.transform.localScale;
            obj.SetActive(true);

            // Only the first pin starts on, to match the first image.
            if (i == 0)
            {
                obj.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                obj.GetComponent<Toggle>().isOn = false;
            }

            itemsPin.Add(obj.GetComponent<Toggle>());
        }
    }

    /// <summary>
    /// Turns off every pin except _i; an index outside the list leaves all pins off.
    /// </summary>
    public void ActivePin(int _i)
    {
        for (int i = 0; i < itemsPin.Count; i++)
        {
            itemsPin[i].isOn = false;

            if (i == _i)
            {
                itemsPin[i].isOn = true;
            }
        }
    }

    /// <summary>
    ///  Graphics & UI button pressed next image
    /// </summary>
    public void OnBtn_NextImage()
    {
        foreach (ItemMultiMaterial_Mgr i in activeItem)
        {
            i.OnBtn_NextImage();
        }

        // The pins follow the first item only, so all items in activeItem must stay on the same
        // image. An empty list throws here.
        ActivePin(activeItem[0].itemActivedID);
    }

    /// <summary>
    ///  Graphics & UI button pressed previous image
    /// </summary>
    public void OnBtn_PrewImage()
    {
        foreach (ItemMultiMaterial_Mgr i in activeItem)
        {
            i.OnBtn_PrewImage();
        }

        ActivePin(activeItem[0].itemActivedID);
    }
}
