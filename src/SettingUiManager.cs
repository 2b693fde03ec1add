/*
 * The settings window: camera reverse, point display type, live mode, save name, language and
 * resolution, applied as SaveDataManager's Load applies them; and picture-in-picture.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class SettingUiManager : MMSingleton<SettingUiManager>
{
    public GameObject SettingWindow;
    public Button CloseButton;

    public Toggle CamXToggle;
    public Toggle CamYToggle;
    public Toggle PointTypeToggle;
    public Toggle LiveModeToggle;

    public InputField SaveNameInput;
    public Button SaveNameButton;

    // One button per available locale, in the order of LocalizationSettings.AvailableLocales.
    public List<Button> LanguageButtons = new List<Button>();

    // One button per resolution (width, height).
    public List<Button> ResolutionButtons = new List<Button>();
    /// <summary>
    /// The width and height for the button at the same index; SetResolution casts them to int.
    /// </summary>
    public List<Vector2> Resolutions = new List<Vector2>();

    /// <summary>
    /// The window size used while picture-in-picture is on.
    /// </summary>
    public int PinPWidth = 480;
    public int PinPHeight = 270;

    /// <summary>
    /// The menu and edit modes CloseMenu returns to, kept from the last OpenMenu that did not come
    /// from Setting mode.
    /// </summary>
    private ScreenMenu.ScreenMenuMode returnMode = ScreenMenu.ScreenMenuMode.Food;
    private ScreenMenu.ScreenEditMenuMode returnEditMode = ScreenMenu.ScreenEditMenuMode.Object;

    void Start()
    {
        CloseButton.onClick.AddListener(CloseMenu);
        CamXToggle.onValueChanged.AddListener((bool on) => { MMSingleton<AquariumGameManager>.Instance.SetCamXReverse(on); });
        CamYToggle.onValueChanged.AddListener((bool on) => { MMSingleton<AquariumGameManager>.Instance.SetCamYReverse(on); });
        PointTypeToggle.onValueChanged.AddListener((bool on) => { MMSingleton<AquariumGameManager>.Instance.ChangedisplayPtType(on); });
        LiveModeToggle.onValueChanged.AddListener(SetLiveMode);
        SaveNameButton.onClick.AddListener(() => { MMPersistentSingleton<SaveDataManager>.Instance.SetSaveName(SaveNameInput.text); });
        for (int i = 0; i < LanguageButtons.Count; i++)
        {
            // Copies the index, because a for loop's variable is shared by every lambda and would
            // hold the final count by the time a button is clicked.
            int index = i;
            LanguageButtons[i].onClick.AddListener(() => { SetLanguage(index); });
        }
        for (int i = 0; i < ResolutionButtons.Count; i++)
        {
            int index = i;
            ResolutionButtons[i].onClick.AddListener(() => { SetResolution(index); });
        }
    }

    public void OpenMenu(ScreenMenu.ScreenMenuMode mode, ScreenMenu.ScreenEditMenuMode editMode)
    {
        // Opening from Setting mode keeps the earlier return modes, so closing never comes back to
        // Setting.
        if (mode != ScreenMenu.ScreenMenuMode.Setting)
        {
            returnMode = mode;
            returnEditMode = editMode;
        }
        SettingData data = GetSettingData();
        // SetIsOnWithoutNotify fills the toggles without firing their listeners, so opening the
        // window neither changes nor saves settings.
        CamXToggle.SetIsOnWithoutNotify(data.CamX);
        CamYToggle.SetIsOnWithoutNotify(data.CamY);
        PointTypeToggle.SetIsOnWithoutNotify(MMSingleton<AquariumGameManager>.Instance.displayPtType);
        LiveModeToggle.SetIsOnWithoutNotify(data.LiveMode);
        SaveNameInput.text = data.SaveName;
        SettingWindow.SetActive(true);
    }

    public void CloseMenu()
    {
        SettingWindow.SetActive(false);
        MMSingleton<ScreenMenu>.Instance.ModeChange(returnMode);
        // The edit sub-mode is restored only when returning to Edit mode.
        if (returnMode == ScreenMenu.ScreenMenuMode.Edit)
        {
            MMSingleton<ScreenMenu>.Instance.EditModeChange(returnEditMode);
        }
    }

    public void PictInPicture(bool on)
    {
        if (on)
        {
            // Each time picture-in-picture is switched on, 1 is added to the p_in_p stat.
            MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas().AddSteamAchievement(SimpleSteamManager.StatsName.p_in_p, 1);
            Screen.SetResolution(PinPWidth, PinPHeight, FullScreenMode.Windowed);
        }
        else
        {
            // Switching off restores the saved resolution and always returns to Food mode,
            // whatever mode came before.
            ApplyResolution(GetSettingData().GetResolution());
            MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Food);
        }
    }

    public void SetLiveMode(bool on)
    {
        SettingData data = GetSettingData();
        data.LiveMode = on;
        StoreSettingData(data);
    }

    public void SetLanguage(int index)
    {
        // The index counts into AvailableLocales, so the language buttons must not outnumber the
        // locales.
        Locale locale = LocalizationSettings.AvailableLocales.Locales[index];
        LocalizationSettings.SelectedLocale = locale;
        SettingData data = GetSettingData();
        data.LOCAL = locale.Formatter.ToString();
        StoreSettingData(data);
    }

    public void SetResolution(int index)
    {
        SettingData data = GetSettingData();
        // Only width and height change here; the other entries (full-screen mode, frame rate and
        // vSync, as ApplyResolution reads them) keep their saved values.
        List<int> r = data.GetResolution();
        r[0] = (int)Resolutions[index].x;
        r[1] = (int)Resolutions[index].y;
        data.SetResolution(r);
        StoreSettingData(data);
        ApplyResolution(r);
    }

    private void ApplyResolution(List<int> r)
    {
        // The list needs at least five ints: width, height, FullScreenMode, target frame rate and
        // vSync count. For example, {1280, 720, 3, 60, 0} gives a 1280x720 window at 60 fps; with
        // a vSync count above 0, Unity ignores the frame rate on most platforms.
        Screen.SetResolution(r[0], r[1], (FullScreenMode)r[2]);
        Application.targetFrameRate = r[3];
        QualitySettings.vSyncCount = r[4];
    }

    private SettingData GetSettingData()
    {
        SettingSaveData settingSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetData().settingSaveData;
        // With no saved settings a fresh default SettingData is returned, and it is kept only once
        // StoreSettingData passes it back.
        return settingSaveData != null && settingSaveData.settingData != null ? settingSaveData.settingData : new SettingData();
    }

    private void StoreSettingData(SettingData data)
    {
        // Every change is handed to SaveDataManager and saved straight away.
        MMPersistentSingleton<SaveDataManager>.Instance.SetSettingData(data);
        MMPersistentSingleton<SaveDataManager>.Instance.Save();
    }
}
