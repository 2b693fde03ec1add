/*
 * Drives the Main scene through the shared harness to check the tutorial flag sequence, the
 * settings window, language and resolution on the next start, picture-in-picture, the debug
 * clock's lighting and the F12 screenshot. Helpers reach the game's singletons directly and press
 * UI buttons by invoking their onClick. The one exception is feeding, which clicks at the first
 * fish's screen position. Saved() parses the file written through MMSaveLoadManager, so tests can
 * tell in-memory data apart from what was written to disk. Restart resets the stub runtime and
 * goes through the logo again, so assertions after it check what a new start restores.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using Mode = AquariumGameManager.Mode;

// Tutorial, settings, day and night, screenshot.
public class SettingsTests : SceneTest
{
    /// <summary>
    /// These properties read Instance on every use rather than caching it, so after Restart they
    /// return the instances of the newly loaded scene.
    /// </summary>
    static ScreenMenu Menu => ScreenMenu.Instance;
    static AquariumGameManager Game => AquariumGameManager.Instance;
    static SettingUiManager Setting => SettingUiManager.Instance;
    static RealTimeLightingManager Lighting => RealTimeLightingManager.Instance;
    static int Flag => SaveDataManager.Instance.GetTutorialFlag();

    /// <summary>
    /// The tutorial entry is indexed by the flag value itself, so Hint(3) is the hint expected
    /// while the flag is 3.
    /// </summary>
    static GameObject Hint(int flag) => TutorialManager.Instance.tutorialObjects[flag].visibleObjects[0];
    /// <summary>
    /// The true argument also finds a Button on an inactive child.
    /// </summary>
    static void Next(int flag) => Hint(flag).GetComponentInChildren<Button>(true).onClick.Invoke();
    /// <summary>
    /// Find returns null for an id that is not listed, so Buy and LevelUp then throw a
    /// NullReferenceException.
    /// </summary>
    static ProductObject Product(int id) => ShopManager.Instance.productObjects.Find(p => p.Id == id);
    /// <summary>
    /// Buy here presses the product's image button, which ShopTests calls Use, while LevelUp
    /// presses BuyButton, which ShopTests calls Buy.
    /// </summary>
    static void Buy(int id) => Product(id).imageButton.GetComponent<Button>().onClick.Invoke();
    static void LevelUp(int id) => Product(id).BuyButton.onClick.Invoke();
    /// <summary>
    /// Transform.Find with a plain name searches only direct children, and a missing child throws
    /// at GetComponent.
    /// </summary>
    static Button Child(GameObject parent, string name) => parent.transform.Find(name).GetComponent<Button>();

    // Opens the shop and says whether any hint image of the menu, the shop or its products is shown.
    static bool AnyHintImage()
    {
        // The shop button is pressed before productObjects is read, so the products checked are
        // the ones listed after opening.
        Menu.ShopModeButton.onClick.Invoke();
        TutorialManager t = TutorialManager.Instance;
        // There are four menu and shop images plus two images per product, and any single active
        // one makes the result true.
        return new[] { t.menuTutorialImage1, t.menuTutorialImage2, t.shopTutorialImage1, t.shopTutorialImage2 }
            .Concat(ShopManager.Instance.productObjects.SelectMany(p => new[] { p.TutorialImage1, p.TutorialImage2 })).Any(h => h.activeSelf);
    }

    static SaveDataManager.AllSaveData Saved()
    {
        SaveDataManager save = SaveDataManager.Instance;
        // The result reflects only what has been written to the file, not the manager's in-memory
        // data.
        return JsonUtility.FromJson<SaveDataManager.AllSaveData>((string)MMSaveLoadManager.Load(typeof(string), save.FileName + save.SaveFileExtension, save.FolderName));
    }

    /// <summary>
    /// Null data or a missing "p_in_p" entry both give 0.
    /// </summary>
    static int PinPCount(SaveDataManager.AllSaveData data) => data?.achievementDataList.achievementDatas.Find(a => a.name == "p_in_p")?.value ?? 0;

    // Drops food where the first fish is and lets it eat.
    static void Feed()
    {
        // Fishes must be non-empty.
        Click(ScreenOf(FishContainer.Instance.Fishes[0].transform.position));
        Run(5f);
    }

    static void Restart()
    {
        StubRuntime.Reset();
        // The resolution is reset before the start, and the scene start still applies a saved
        // resolution, as the language test shows by reading 1280x720 after this call.
        Screen.SetResolution(1920, 1080, true);
        StartToFood();
    }

    static void SetClock(int hour, int minute = 0)
    {
        Lighting.DebugHourSlider.value = hour;
        Lighting.DebugMinuteSlider.value = minute;
        // One step lets the lighting manager pick up the new slider values.
        StubRuntime.Step(Step);
    }

    [Fact]
    public void TutorialAdvancesAsThePlayerBuysFeedsAndLevelsUp()
    {
        // The flag runs 0, 1, 2 through the two Next presses. It becomes 3 on buying fish 1001, 4
        // on the first feeding, and 5 on the feeding after 20 more seconds. It becomes 6 on the
        // level-up and 7 after Next, and the last Next sets 100, the finished value.
        StartToFood();
        Assert.Equal(0, Flag);
        Assert.True(Hint(0).activeSelf);
        Next(0);
        Assert.False(Hint(0).activeSelf);
        Assert.True(Hint(1).activeSelf);
        Next(1);
        Assert.Equal(2, Flag);

        Menu.ShopModeButton.onClick.Invoke();
        Assert.True(Product(1001).TutorialImage1.activeSelf);
        Buy(1001);
        Assert.Equal(3, Flag);
        Assert.False(Hint(2).activeSelf);
        Assert.True(Hint(3).activeSelf);
        // A purchase that advances the tutorial leaves the player in Edit mode; compare the
        // out-of-order test, which stays in Shop.
        Assert.Equal(Mode.Edit, Game.GetMode());

        Menu.FoodModeButton.onClick.Invoke();
        Feed();
        Assert.Equal(4, Flag);
        Menu.EditModeButton.onClick.Invoke();
        Assert.True(TutorialManager.Instance.menuTutorialImage1.activeSelf);
        Menu.FoodModeButton.onClick.Invoke();
        Run(20f);
        Feed();
        Assert.Equal(5, Flag);

        Menu.ShopModeButton.onClick.Invoke();
        Assert.True(Product(1001).TutorialImage2.activeSelf);
        LevelUp(1001);
        Assert.Equal(6, Flag);
        Assert.True(Hint(6).activeSelf);
        Next(6);
        Assert.Equal(7, Flag);
        Menu.ShopModeButton.onClick.Invoke();
        Menu.FoodModeButton.onClick.Invoke();
        Assert.True(TutorialManager.Instance.menuTutorialImage2.activeSelf);
        Next(7);
        Assert.Equal(100, Flag);
        Assert.All(TutorialManager.Instance.tutorialObjects, t => Assert.False(t.visibleObjects[0].activeSelf));
        // The finished flag is already in the file without an explicit Save call.
        Assert.Equal(100, Saved().aquariumSaveData.TutorialFlag);
        Assert.False(AnyHintImage());
        Restart();
        // After a restart the reloaded flag 100 keeps every hint image hidden.
        Assert.False(AnyHintImage());
        NoErrors();
    }

    [Fact]
    public void TutorialStepsOutOfOrderDoNotAdvanceIt()
    {
        // Every step here happens while the flag is still 0, so none of them counts. The purchase
        // itself still goes through, which gives the debug fish plus one bought fish, but the
        // level stays 1 and hint 0 stays up.
        StartToFood();
        FishContainer.Instance.GenerateObjectDebugButton(1, "", "");
        Feed();
        Run(10f);
        Menu.ShopModeButton.onClick.Invoke();
        Buy(1001);
        LevelUp(1001);
        Assert.Equal(2, FishContainer.Instance.Fishes.Count);
        Assert.Equal(1, SaveDataManager.Instance.GetShopData().FishLevelDataList.GetData(1).Level);
        Assert.Equal(0, Flag);
        Assert.Equal(Mode.Shop, Game.GetMode());
        Assert.True(Hint(0).activeSelf);
        NoErrors();
    }

    [Fact]
    public void SettingWindowStoresCameraReverseAndPointTypeAndReturnsToTheModeBefore()
    {
        StartToFood();
        Menu.SettingButton.onClick.Invoke();
        Assert.True(Setting.SettingWindow.activeSelf);
        // Opening settings switches to Setting mode, and closing returns to the mode that was
        // active before, here Food.
        Assert.Equal(Mode.Setting, Game.GetMode());
        Setting.CamXToggle.isOn = true;
        Setting.PointTypeToggle.isOn = true;
        Setting.CloseButton.onClick.Invoke();
        Assert.False(Setting.SettingWindow.activeSelf);
        Assert.Equal(Mode.Food, Game.GetMode());
        // The point-type toggle ends up as displayPtType, while CamY, untouched, is stored as
        // false.
        Assert.True(Game.displayPtType);
        Assert.True(Saved().settingSaveData.settingData.CamX);
        Assert.False(Saved().settingSaveData.settingData.CamY);
        NoErrors();
    }

    [Fact]
    public void SettingsReopenedKeepTheModeToReturnToAndShowWhatIsStored()
    {
        StartToFood();
        Menu.SettingButton.onClick.Invoke();
        Setting.CamYToggle.isOn = true;
        Setting.CloseButton.onClick.Invoke();
        Restart();

        Menu.EditModeButton.onClick.Invoke();
        Menu.EditSoilModeButton.onClick.Invoke();
        Menu.SettingButton.onClick.Invoke();
        // The toggles show the values loaded from the save, not the defaults.
        Assert.True(Setting.CamYToggle.isOn);
        Assert.False(Setting.CamXToggle.isOn);
        // Pressing the setting button again while the window is open must not replace the
        // remembered Edit and Soil modes with Setting.
        Menu.SettingButton.onClick.Invoke();
        Setting.CloseButton.onClick.Invoke();
        Assert.Equal(Mode.Edit, Game.GetMode());
        Assert.Equal(AquariumGameManager.EditMode.Soil, Game.GetEditMode());
        NoErrors();
    }

    [Fact]
    public void LanguageAndResolutionAreSavedAndAppliedOnTheNextStart()
    {
        StartToFood();
        Menu.SettingButton.onClick.Invoke();
        // Index 1 of each list selects the "ja" locale and 1280x720.
        Setting.LanguageButtons[1].onClick.Invoke();
        Setting.ResolutionButtons[1].onClick.Invoke();
        Assert.Equal("ja", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));

        Restart();
        Assert.Equal("ja", LocalizationSettings.SelectedLocale.Identifier.Code);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        // The frame rate is read only after a restart, so it is checked as part of the applied
        // settings.
        Assert.Equal(60, Application.targetFrameRate);
        Screen.SetResolution(1920, 1080, true);
        NoErrors();
    }

    [Fact]
    public void PictureInPictureHidesTheMenuAndEndPinPQuitsAndSaves()
    {
        StartToFood();
        Menu.PictInPictureButton.onClick.Invoke();
        Run(0.1f);
        Assert.Equal(Mode.PictInPicture, Game.GetMode());
        // In picture-in-picture the menu canvas group is fully transparent and the window shrinks
        // to 480x270.
        Assert.Equal(0f, Menu.parent.alpha);
        Assert.True(Menu.PinPTipsObjParent.activeSelf);
        Assert.Equal((480, 270), (Screen.width, Screen.height));

        Child(Menu.PinPTipsObj, "BackPinP").onClick.Invoke();
        Run(0.1f);
        Assert.Equal(Mode.Food, Game.GetMode());
        Assert.Equal(1f, Menu.parent.alpha);
        // BackPinP undoes both: alpha back to 1 and 1920x1080.
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));

        Menu.PictInPictureButton.onClick.Invoke();
        // The second entry makes the in-memory p_in_p count 2 while the file still holds 0, and
        // EndPinP requests quit and writes the count of 2.
        Assert.Equal(2, PinPCount(SaveDataManager.Instance.GetData()));
        Assert.Equal(0, PinPCount(Saved()));
        Child(Menu.PinPTipsObj, "EndPinP").onClick.Invoke();
        Assert.True(Application.QuitRequested);
        Assert.Equal(2, PinPCount(Saved()));
        Screen.SetResolution(1920, 1080, true);
        NoErrors();
    }

    [Fact]
    public void LightsSkyAndGlowFollowTheDebugClock()
    {
        Start();
        Run(0.1f);
        SaveDataManager.Instance.SetHouse(2);
        Restart();
        // Skies are compared against houseDatas[1] after SetHouse(2) and a restart.
        HouseData night = HouseDatas.Instance.houseDatas[1];
        Light room = GameObject.Find("RoomLight").GetComponent<Light>();
        LuminousController glow = Find<LuminousController>();
        Lighting.transform.Find("DebugToggle").GetComponent<Toggle>().isOn = true;

        // At 12:00 the main light is white at intensity 1, the room light is 0.5, the sky tint is
        // white, and the glow's red channel is 0.
        SetClock(12);
        Assert.Equal(Color.white, Lighting.MainLight.color);
        Assert.Equal(1f, Lighting.MainLight.intensity, 3);
        Assert.Equal(0.5f, room.intensity, 3);
        Assert.Equal(Color.white, RenderSettings.skybox.GetColor("_Tint"));
        Assert.Equal(0f, glow.material.color.r, 3);
        SetClock(6, 30);
        // 6:30 is 390 minutes, and 390 / 1440 ≈ 0.271 of the day. The main intensity is the curve
        // at that point, and the glow's red channel is the same curve value squared.
        Assert.Equal(Lighting.LightCurve.Evaluate((6 * 60 + 30) / 1440f), Lighting.MainLight.intensity, 3);
        Assert.Equal(glow.LightCurve.Evaluate((6 * 60 + 30) / 1440f) * glow.LightCurve.Evaluate((6 * 60 + 30) / 1440f), glow.material.color.r, 3);

        foreach ((int hour, Material sky) in new[] { (6, night.sky1), (11, night.sky2), (17, night.sky3), (19, night.sky4) })
        {
            // Each sky is checked by stepping from the hour before onto its switch hour, so the
            // boundary is crossed going forward.
            SetClock(hour - 1);
            SetClock(hour);
            Assert.Same(sky, RenderSettings.skybox);
        }
        SetClock(18);
        SetClock(17);
        // A backward crossing of 17 does not bring sky3 back; sky4 from hour 19 stays.
        Assert.Same(night.sky4, RenderSettings.skybox);

        Lighting.transform.Find("DebugToggle").GetComponent<Toggle>().isOn = false;
        StubRuntime.Step(Step);
        // With debug off the fraction comes from real seconds of the day over 86400. Only two
        // decimals are compared, since real time moves on between the step and this read.
        Assert.Equal(Lighting.LightCurve.Evaluate((float)System.DateTime.Now.TimeOfDay.TotalSeconds / 86400f), Lighting.MainLight.intensity, 2);
        NoErrors();
    }

    /// <summary>
    /// The probe records whether the canvas was disabled at any LateUpdate. Once hidden is true it
    /// stays true until reset.
    /// </summary>
    class CanvasProbe : MonoBehaviour
    {
        public Canvas canvas;
        public bool hidden;

        void LateUpdate()
        {
            hidden |= !canvas.enabled;
        }
    }

    [Fact]
    public void F12WritesAPngToTheGalleryWithTheCanvasHidden()
    {
        StartToFood();
        CanvasProbe probe = new GameObject("Probe").AddComponent<CanvasProbe>();
        probe.canvas = Find<ScreenshotHandler>().uiCanvas;
        // Directory.Delete without recursion requires Gallery to exist and be empty at this point.
        string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
        // A capture that cannot be written shows its error and leaves the next one free.
        Directory.Delete(gallery);
        Press(KeyCode.F12);
        // The failed write logs exactly one DirectoryNotFoundException, and the canvas is enabled
        // again afterwards.
        Assert.IsType<DirectoryNotFoundException>(Assert.Single(StubRuntime.Errors));
        Assert.True(probe.canvas.enabled);
        StubRuntime.Errors.Clear();
        Directory.CreateDirectory(gallery);
        // The latch is cleared so the second capture's hiding is observed on its own.
        probe.hidden = false;

        Press(KeyCode.F12);
        string[] files = Directory.GetFiles(gallery);
        Assert.Single(files);
        // The name is screenshot_ followed by digit groups shaped 0000-00-00_00-00-00 and .png.
        Assert.Matches(new Regex(@"screenshot_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$"), files[0]);
        Texture2D image = new Texture2D(2, 2);
        // LoadImage decodes the PNG and resizes the texture, so its size is the captured 1920x1080
        // screen.
        Assert.True(image.LoadImage(File.ReadAllBytes(files[0])));
        Assert.Equal((1920, 1080), (image.width, image.height));
        Assert.True(probe.hidden);
        Assert.True(probe.canvas.enabled);
        NoErrors();
    }
}
