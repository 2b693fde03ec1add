/*
 * Checks saving and loading. It covers slots with screenshots and names, saving every 30 seconds
 * and on quit, deleting the save, the chosen save method and an unreadable file, inventory
 * renaming and the player data store. Tank builds a known tank and AssertTank checks each part of
 * it, so a test can overwrite the tank with other values and then show that a load brought back
 * the first ones. Yes answers the one open message window. Saved reads the save file back as text.
 * Restarts use StubRuntime.Reset and Start, and files written before them are still there
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class SaveTests : SceneTest
{
    static SaveDataManager Data => SaveDataManager.Instance;
    static ScreenMenu Menu => ScreenMenu.Instance;
    /// <summary>
    /// The folder that slot screenshots are written to.
    /// </summary>
    static string Shots => Path.Combine(Application.persistentDataPath, "SS", Data.FolderName);

    static void Yes(string expected = null)
    {
        // Single fails unless exactly one message window is active, so each call expects exactly
        // one open prompt; the step afterwards lets the answer take effect.
        MessageWindow window = UnityEngine.Object.FindObjectsOfType<MessageWindow>().Single(w => w.gameObject.activeSelf);
        if (expected != null)
        {
            Assert.Equal(expected, window.messageText.text);
        }
        window.yesButton.onClick.Invoke();
        StubRuntime.Step(Step);
    }

    /// <summary>
    /// Slot buttons are found by child name.
    /// </summary>
    static Button Slot(int slot, string button) => Menu.SaveDataObjects[slot].transform.Find(button).GetComponent<Button>();

    // Sets up a tank: one named fish, a rock, raised soil, wall 2, room 2 and a light colour.
    static void Tank(string fishName, float soilY, int wallAndRoom, float red)
    {
        FishContainer.Instance.DeleteAllObj();
        ObjectContainer.Instance.DeleteAllObj();
        FishContainer.Instance.GenerateObject(2, "", fishName);
        ObjectContainer.Instance.GenerateObject(1, "", "").SetPos(new Vector3(0.1f, -0.2f, 0));
        MeshEdit soil = ObjectContainer.Instance.soilObject.GetComponent<MeshEdit>();
        Vector3[] v = soil.GetVertices();
        // Only vertex 7's height changes; AssertTank reads it back to four decimals.
        v[7].y = soilY;
        soil.UpdateVertices(v);
        Data.SetWall(wallAndRoom);
        Data.SetHouse(wallAndRoom);
        // The R slider sets the light's red; WallG 0.3 is checked later as the wall material's
        // green.
        Menu.R.value = red;
        Menu.WallG.value = 0.3f;
    }

    static void AssertTank(string fishName, float soilY, int wallAndRoom, float red)
    {
        Assert.Equal(fishName, Assert.Single(FishContainer.Instance.Fishes).Name);
        Assert.Equal(2, FishContainer.Instance.Fishes[0].data.Id);
        AquariumObject rock = Assert.Single(ObjectContainer.Instance.aquariumObjects);
        Assert.Equal(new Vector3(0.1f, -0.2f, 0), rock.GetPos());
        Assert.Equal(soilY, ObjectContainer.Instance.soilObject.GetComponent<MeshEdit>().GetVertices()[7].y, 4);
        Assert.Equal("Colour", ObjectContainer.Instance.wallObject.GetComponent<MeshRenderer>().material.name);
        // House link 1 is active only when room 2 was chosen.
        Assert.Equal(wallAndRoom == 2, ObjectContainer.Instance.houseObjectLinks[1].House.activeSelf);
        Assert.Equal(red, ObjectContainer.Instance.AquariumLight.color.r, 4);
    }

    [Fact]
    public void SaveSlotStoresRenamesAndLoadsTheTank()
    {
        StartToFood();
        // The save button is disabled until save files are allowed; allowing 2 shows the first two
        // of three slot objects.
        Assert.False(Menu.DataSaveButton.interactable);
        Data.SetMaxSaveFile(2);
        Menu.DataSaveButton.onClick.Invoke();
        Assert.True(Menu.DataSaveWindow.activeSelf);
        Assert.Equal(new[] { true, true, false }, Menu.SaveDataObjects.Select(o => o.activeSelf));

        // A file left over in the screenshot folder; after saving, the folder holds only one file.
        Directory.CreateDirectory(Shots);
        File.WriteAllBytes(Path.Combine(Shots, "ssStale.png"), new byte[] { 1 });
        Tank("Bubbles", 0.1f, 2, 0.5f);
        Slot(1, "Save").onClick.Invoke();
        Yes("Save the tank to this slot?");
        string png = Assert.Single(Directory.GetFiles(Shots));
        Assert.StartsWith("ss", Path.GetFileName(png));
        Assert.True(Menu.SaveDataSSList[1].gameObject.activeSelf);
        // The slot's preview is the new 1920-wide screenshot.
        Assert.Equal(1920, Menu.SaveDataSSList[1].sprite.texture.width);
        Assert.True(Menu.FileNameEditWindow.activeSelf);
        Assert.Equal("Aquarium2", Menu.FileNameEditWindowText.text);
        Menu.FileNameEditWindowText.text = "Reef";
        Menu.FileNameEditWindow.transform.Find("Ok").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Reef", Menu.SaveDataNameListLegacy[1].text);

        // Overwrites the tank with different values, so the load must bring back the saved ones.
        Tank("Nemo", -0.1f, 1, 1f);
        Slot(1, "Load").onClick.Invoke();
        Yes("Load Reef?");
        Run(0.1f);
        AssertTank("Bubbles", 0.1f, 2, 0.5f);
        Assert.False(Menu.DataSaveWindow.activeSelf);
        Assert.Equal(AquariumGameManager.Mode.Food, AquariumGameManager.Instance.GetMode());

        // The tenth slot, the last one the window lists.
        Data.SetCurrentDataToTemporary(9);
        Data.SetCurrentDataToTemporaryCustomName(9, "Deep");
        Tank("Nemo", -0.1f, 1, 1f);
        Data.GetCurrentDataToTemporary(9);
        Run(0.1f);
        AssertTank("Bubbles", 0.1f, 2, 0.5f);
        Assert.Equal("Deep", Data.GetCurrentDataToTemporaryCustomName(9));
        NoErrors();
    }

    static string SaveFile => Path.Combine(Application.persistentDataPath, "MMData", Data.FolderName, Data.FileName + Data.SaveFileExtension);

    static string Saved() => (string)MMSaveLoadManager.Load(typeof(string), Data.FileName + Data.SaveFileExtension, Data.FolderName);

    [Fact]
    public void TheGameSavesEveryThirtySecondsAndOnQuitAndComesBack()
    {
        StartToFood();
        Tank("Bubbles", 0.1f, 2, 0.5f);
        // Nothing has been saved yet; 30 seconds later the save holds the fish.
        Assert.DoesNotContain("Bubbles", Saved());
        Run(30f);
        Assert.Contains("Bubbles", Saved());
        // These changes come after the last timed save, so only the save on quit can keep them.
        FishContainer.Instance.Fishes[0].Name = "Finn";
        AquariumGameManager.Instance.UpdatePoint(1234);
        BigInteger points = AquariumGameManager.Instance.PlayerPoints;
        Application.Quit();
        StubRuntime.Reset();

        Start();
        Run(0.1f);
        Assert.Equal(points, AquariumGameManager.Instance.PlayerPoints);
        AssertTank("Finn", 0.1f, 2, 0.5f);
        Assert.Equal(0.3f, ObjectContainer.Instance.wallObject.GetComponent<MeshRenderer>().material.color.g, 4);
        NoErrors();
    }

    [Fact]
    public void DeleteSaveAsksThenReloadsAFreshGame()
    {
        StartToFood();
        Tank("Bubbles", 0.1f, 2, 0.5f);
        AquariumGameManager.Instance.UpdatePoint(500);
        AquariumGameManager.Instance.Save();
        Menu.SettingButton.onClick.Invoke();
        SettingUiManager.Instance.SettingWindow.transform.Find("DeleteSave").GetComponent<Button>().onClick.Invoke();
        // Answering No leaves the file in place.
        UnityEngine.Object.FindObjectsOfType<MessageWindow>().Single(w => w.gameObject.activeSelf).noButton.onClick.Invoke();
        Run(0.1f);
        Assert.True(File.Exists(SaveFile));

        SettingUiManager.Instance.SettingWindow.transform.Find("DeleteSave").GetComponent<Button>().onClick.Invoke();
        // Answering Yes deletes the file and restarts at the Logo mode with an empty tank, 0
        // points and the "Glass" wall.
        Yes("Delete the save data?");
        Assert.False(File.Exists(SaveFile));
        Run(0.1f);
        Assert.Equal(AquariumGameManager.Mode.Logo, AquariumGameManager.Instance.GetMode());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<CatchObj>());
        Assert.Equal(0, AquariumGameManager.Instance.PlayerPoints);
        Assert.Empty(ObjectContainer.Instance.aquariumObjects);
        Assert.Empty(FishContainer.Instance.Fishes);
        Assert.Equal("Glass", ObjectContainer.Instance.wallObject.GetComponent<MeshRenderer>().material.name);
        NoErrors();
    }

    [Fact]
    public void TheChosenMethodWritesTheFileAndAnUnreadableFileStartsFresh()
    {
        StartToFood();
        AquariumGameManager.Instance.UpdatePoint(77);
        // The encrypted JSON method reads back what it wrote; the point is stored as the string
        // "77".
        Data.SaveLoadMethod = MMSaveLoadManagerMethods.JsonEncrypted;
        Data.Save();
        Data.Load();
        Assert.Equal("77", Data.GetShopData().PlayerPoint);
        StubRuntime.Reset();

        // The scene's Binary method cannot read the encrypted file.
        Start();
        Run(0.1f);
        Assert.True(Data.firstBoot);
        Assert.Equal(0, AquariumGameManager.Instance.PlayerPoints);

        // With no file at all, a save name set before anything else is written.
        File.Delete(SaveFile);
        // Load with no file, then SetSaveName, must create the file with the name as a JSON field.
        Data.Load();
        Data.SetSaveName("Nemo");
        Assert.Contains("\"SaveName\":\"Nemo\"", Saved());
        NoErrors();
    }

    [Fact]
    public void InventoryListsPlacedObjectsAndRenamesThem()
    {
        StartToFood();
        ObjectContainer.Instance.GenerateObject(1, "", "");
        ObjectContainer.Instance.GenerateObject(3, "", "");
        InventoryManager inventory = Find<InventoryManager>();
        GameObject.Find("InventoryButton").GetComponent<Button>().onClick.Invoke();
        StubRuntime.Step(Step);
        // Objects are listed by display name in the order they were placed.
        Assert.Equal(new[] { "Rock", "Treasure box" }, inventory.InventoryObjects.Select(o => o.nameText.text));

        // The rename button stays hidden until an object is selected.
        Assert.False(inventory.ChangeNameButton.gameObject.activeInHierarchy);
        inventory.InventoryObjects[1].GetComponent<Button>().onClick.Invoke();
        Assert.True(inventory.displayObject.activeSelf);
        Assert.Equal("Treasure box", inventory.displayNameText.text);
        Assert.Equal("250", inventory.displaySellPriceText.text);
        inventory.ChangeNameButton.onClick.Invoke();
        NameWindow names = AquariumGameManager.Instance.nameWindow;
        // The name window fills its input on the following step.
        StubRuntime.Step(Step);
        Assert.Equal("Treasure box", names.inputField.text);
        names.inputField.text = "Chest";
        names.Ok.onClick.Invoke();
        Assert.False(names.gameObject.activeSelf);
        Assert.Equal("Chest", ObjectContainer.Instance.aquariumObjects[1].GetName());
        Assert.Equal("Chest", inventory.InventoryObjects[1].nameText.text);
        // The new name reaches the save file at once.
        Assert.Contains("Chest", Saved());
        inventory.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.False(inventory.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PlayerDataIsSavedAndComesBack()
    {
        StartToFood();
        PlayerDataStore store = PlayerDataStore.Instance;
        // Coins add up: 5 + 3 = 8.
        store.AddCoin(5);
        store.AddCoin(3);
        // Item2 is the place the new entry takes: 100 goes in at 0, 150 goes above it at 0, and
        // the second 100, with 5, lands at 1, ahead of the earlier 100.
        Assert.Equal(0, store.AddRanking(100, 2).Item2);
        Assert.Equal(0, store.AddRanking(150, 1).Item2);
        Assert.Equal(1, store.AddRanking(100, 5).Item2);
        // A repeated collect is not added twice: 4, 4, 2 gives 4, 2.
        store.AddCollect(4);
        store.AddCollect(4);
        store.AddCollect(2);
        StubRuntime.Reset();

        Start();
        Run(0.1f);
        store = PlayerDataStore.Instance;
        Assert.Equal(8, store.Coin);
        Assert.Equal(new[] { (150, 1), (100, 5), (100, 2) }, store.MyRanking);
        Assert.Equal(new[] { 4, 2 }, store.MyCollect);
        NoErrors();
    }
}
