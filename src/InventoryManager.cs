/*
 * Builds the inventory list by cloning a template entry once per aquarium object, shows a selected
 * entry's name and half its shop price, and renames entries through the name window. OnEnable and
 * ChangeCategory rebuild the list, destroying the previous clones and hiding the detail panel.
 * Clicking an entry calls DisplayInventoryData, which stores it as the current object; the rename
 * button later hands that object's label and ChangeName callback to the name window.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.UI;
using TMPro;
using System.Numerics;

public class InventoryManager : MMSingleton<InventoryManager>
{
    public List<InventoryObject> InventoryObjects = new List<InventoryObject>();
    public GameObject displayObject;

    public int currentCategory = 0;
    InventoryObject currentObject;
    public InventoryObject baseObj;
    public Button SellButon;
    public Button ChangeNameButton;

    public TextMeshProUGUI displayNameText;
    public TextMeshProUGUI displaySellPriceText;

    void Start()
    {
        SellButon.onClick.AddListener(Sell);
        ChangeNameButton.onClick.AddListener(OnChangeNameButton);
    }

    void Update()
    {
    }

    void OnEnable()
    {
        currentCategory = 1;
        GenerateItems(currentCategory);
    }

    public void ChangeCategory(int i)
    {
        currentCategory = i;
        GenerateItems(currentCategory);
    }

    public void GenerateItems(int category)
    {
        // The selection is reset because the entries it could point to are destroyed just below.
        currentObject = null;
        if (InventoryObjects != null && InventoryObjects.Count > 0)
        {
            foreach (InventoryObject obj in InventoryObjects)
            {
                UnityEngine.Object.Destroy(obj.gameObject);
                UnityEngine.Object.Destroy(obj);
            }
        }
        InventoryObjects.Clear();

        MMPersistentSingleton<SaveDataManager>.Instance.GetShopData();

        // Only category 1 produces entries; any other category leaves the list empty. Each clone
        // is placed under the template's parent, and the template (baseObj) is never added to the
        // list, so it survives every rebuild.
        if (category == 1)
        {
            foreach (AquariumObject dat in MMSingleton<ObjectContainer>.Instance.aquariumObjects)
            {
                InventoryObject obj = Object.Instantiate(baseObj, baseObj.transform.parent);
                obj.gameObject.SetActive(true);
                obj.SetData(dat);
                InventoryObjects.Add(obj);
            }
        }

        displayObject.SetActive(false);
    }

    public void DisplayInventoryData(InventoryObject inventoryObject)
    {
        currentObject = inventoryObject;

        // The shop entry is matched by category and content Id, and its Price text is halved with
        // integer division, so a Price of "7" shows as 3. Price must parse as an integer.
        if (currentObject != null && currentObject.category == 1)
        {
            AquariumObject data = MMSingleton<ObjectContainer>.Instance.aquariumObjects.Find(a => a.GetGuid() == inventoryObject.guid);
            displayNameText.text = data.GetName();

            ShopData shopData = MMPersistentSingleton<ShopDatas>.Instance.shopDatas.Find((a) => a.Category == currentObject.category && a.ContentId == currentObject.Id);
            displaySellPriceText.text = (System.Numerics.BigInteger.Parse(shopData.Price)/2).ToSiPrefixString();
        }

        displayObject.SetActive(true);
    }

    public void Sell()
    {
    }

    public void Setting()
    {
    }

    public void OnChangeNameButton()
    {
        AquariumGameManager.Instance.nameWindow.Open(currentObject.nameText.text, currentObject.ChangeName);
    }

    /// <summary>
    /// Renames the underlying record matched by guid: category 1 looks in the aquarium objects,
    /// category 2 in the fish. It then updates both the detail text and the entry's own label,
    /// writes that whole container to save data, and finally calls Save.
    /// </summary>
    public void ChangeName(InventoryObject inventoryObject, string newName)
    {
        string guid = inventoryObject.guid;

        displayNameText.text = newName;
        
        if(inventoryObject.category == 1)
        {
            AquariumObject data = MMSingleton<ObjectContainer>.Instance.aquariumObjects.Find((a) => a.GetGuid() == guid);
            data.SetName(newName);
            inventoryObject.nameText.text = newName;
            MMPersistentSingleton<SaveDataManager>.Instance.SaveAquariumObjectData(MMSingleton<ObjectContainer>.Instance.aquariumObjects);
        }
        else if(inventoryObject.category == 2)
        {
            Fish data = MMSingleton<FishContainer>.Instance.Fishes.Find((a) => a.guid == guid);
            data.Name = newName;
            inventoryObject.nameText.text = newName;
            MMPersistentSingleton<SaveDataManager>.Instance.SaveAquariumFishData(MMSingleton<FishContainer>.Instance.Fishes);
        }
        
        MMPersistentSingleton<SaveDataManager>.Instance.Save();
    }
}
