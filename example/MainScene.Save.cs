using UnityEngine.UI;
using static SceneKit;

// The Main scene's save-slot, delete-save and inventory buttons, with the listeners the inspector holds.
public static partial class MainScene
{
    static void SaveButtons(ScreenMenu menu, SettingUiManager setting, InventoryManager inventory)
    {
        for (int i = 0; i < menu.SaveDataObjects.Count; i++)
        {
            int slot = i;
            menu.SaveDataObjects[i].transform.SetParent(menu.DataSaveWindow.transform, false);
            Make<Button>("Save", menu.SaveDataObjects[i].transform).onClick.AddListener(() => menu.DataSave(slot));
            Make<Button>("Load", menu.SaveDataObjects[i].transform).onClick.AddListener(() => menu.DataLoad(slot));
            menu.SaveDataNameEdit[i].onClick.AddListener(() => menu.OpenFileNameEdit(slot));
        }
        Make<Button>("Ok", menu.FileNameEditWindow.transform).onClick.AddListener(menu.SetFileCustomName);
        Make<Button>("Close", menu.DataSaveWindow.transform).onClick.AddListener(menu.CloseSaveWindow);
        Make<Button>("DeleteSave", setting.SettingWindow.transform).onClick.AddListener(game.OpenDeleteSaveWindow);
        Make<Button>("InventoryButton", canvas).onClick.AddListener(() => inventory.gameObject.SetActive(true));
        Make<Button>("Close", inventory.transform).onClick.AddListener(() => inventory.gameObject.SetActive(false));
    }
}
