/*
 * One entry of the inventory list. SetData copies a name, content Id, category and guid from
 * either an aquarium object (category 1) or a saved fish record (category 2). Clicks and renames
 * are forwarded to the InventoryManager singleton, which uses the guid to find the underlying
 * data.
 */
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.UI;
using TMPro;

public class InventoryObject : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI nameText;
    public int Id;
    public int category;
    public string guid;

    public void DisplayData()
    {
        MMSingleton<InventoryManager>.Instance.DisplayInventoryData(this);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(AquariumObject aquariumObject)
    {
        nameText.text = aquariumObject.GetName();
        Id = aquariumObject.GetData().id;
        category = 1;
        guid = aquariumObject.GetGuid();
    }

    public void SetData(AquariumMachoSaveData aquariumMachoSaveData)
    {
        nameText.text = aquariumMachoSaveData.name;
        Id = aquariumMachoSaveData.id;
        category = 2;
        guid = aquariumMachoSaveData.uniqueId;
    }

    public void ChangeName(string newName)
    {
        MMSingleton<InventoryManager>.Instance.ChangeName(this, newName);
    }
}
