/*
 * Runs the aquarium's on-screen menu. Buttons wired in Start call ModeChange and EditModeChange,
 * which store the current menu mode and edit sub-mode, switch the game manager's mode, open or
 * close the shop, edit panel and windows, and refresh tutorial hints. Update runs every frame: it
 * hides the menu canvas when the player is idle, in Logo mode or in picture-in-picture, and keeps
 * the event system's selection on the control for the current mode. The save panel fills its slots
 * from the save data manager, and DataSave stores a slot, writes a camera screenshot named from
 * the slot's returned name, then opens the name editor. The light and wall sliders send all their
 * current values to the object container on every change.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MoreMountains.Tools;

/// <summary>
/// Derives from MMSingleton, so other components reach the single instance through its Instance
/// property, as this class does with the other managers.
/// </summary>
public class ScreenMenu : MMSingleton<ScreenMenu>
{
    /// <summary>
    /// Food through FishNameEdit are numbered 1 to 8 and Logo is fixed at 99. ModeChange does
    /// nothing extra for Logo, but Update hides the whole menu while it is active.
    /// </summary>
    public enum ScreenMenuMode
    {
        Food = 1,
        Edit,
        Shop,
        PinP,
        Setting,
        Tutorial,
        Save,
        FishNameEdit,
        Logo = 99,
    }
    /// <summary>
    /// Numbered 1 to 4. The sub-mode is only read when menuMode is Edit, by
    /// GetCurrentModeGameObject and the two reset-button visibility checks.
    /// </summary>
    public enum ScreenEditMenuMode
    {
        Object = 1,
        Soil,
        Delete,
        LightColor,
    }

    /// <summary>
    /// Starts as Food without going through ModeChange, so the game manager's mode is not set from
    /// here at startup.
    /// </summary>
    private ScreenMenuMode menuMode = ScreenMenuMode.Food;
    private ScreenEditMenuMode editMenuMode = ScreenEditMenuMode.Object;
    /// <summary>
    /// Seconds since the last key press or mouse movement. Update resets it to zero on input and
    /// otherwise adds the frame time.
    /// </summary>
    public float notPlayTime;
    /// <summary>
    /// Idle threshold in seconds. Once notPlayTime reaches it, Update fades the menu out.
    /// </summary>
    private static float notPlayTimeMax = 15;

    /// <summary>
    /// The save-slot lists are parallel and indexed by slot id. OpenSaveWindow loops over
    /// SaveDataNameList.Count and indexes the legacy-name and screenshot lists with the same index,
    /// so those lists need at least as many entries.
    /// </summary>
    public List<TextMeshProUGUI> SaveDataNameList = new List<TextMeshProUGUI>();
    public List<Text> SaveDataNameListLegacy = new List<Text>();
    public List<Image> SaveDataSSList = new List<Image>();
    public List<GameObject> SaveDataObjects = new List<GameObject>();
    public List<Button> SaveDataNameEdit = new List<Button>();
    /// <summary>
    /// VisibleCanUnlockMessages shows at most one of these at a time, and Update hides them all
    /// when timeCanUnlockMessage runs out.
    /// </summary>
    public List<GameObject> canUnlockMessages = new List<GameObject>();


    /// <summary>
    /// Update changes only this group's alpha to show or hide the menu.
    /// </summary>
    public CanvasGroup parent;
    public Button FoodModeButton;
    public Button EditModeButton;
    public Button ShopModeButton;
    public GameObject Tips;
    /// <summary>
    /// Hovering over this selectable shows the total auto power readout through OpenPointDPS.
    /// </summary>
    public CustomSelectable PointUi;

    public Button PictInPictureButton;
    public Button TutorialButton;
    public Button SettingButton;

    public GameObject EditMenuParent;
    public Button EditObjectModeButton;
    public Button EditSoilModeButton;
    public Button EditDeleteModeButton;
    public Button EditLightModeButton;
    public Button EditAutoClickButton;
    public Button EditSoilResetButton;
    public Button ResetObjectButton;

    /// <summary>
    /// Used as the selected object for the Soil sub-mode in GetCurrentModeGameObject. A click on it
    /// also switches to Soil.
    /// </summary>
    public CustomSelectable EditSoilModeButton2;
    public CustomSelectable EditSoilResetButton2;
    public CustomSelectable ResetObjectButtonParent;
    private RectTransform rectTransform;

    public GameObject PointDPSObject;
    public TextMeshProUGUI PointDPSText;

    /// <summary>
    /// Light panel whose sliders are loaded from save data whenever the LightColor sub-mode opens.
    /// </summary>
    public GameObject LightColorUI;
    public Slider R;
    public Slider G;
    public Slider B;
    public Slider Intensity;

    public GameObject WallColorUI;
    public Slider WallR;
    public Slider WallG;
    public Slider WallB;
    public Button WallColorButton;
    public Button WallColorButton2;


    public Button DataSaveButton;
    public GameObject DataSaveWindow;

    public GameObject PinPTipsObj;
    public GameObject PinPTipsObjParent;

    public GameObject LightOffButton;
    public GameObject AutoOffButton;
    public GameObject SaveOffButton;

    /// <summary>
    /// Seconds left before the unlock messages are hidden. VisibleCanUnlockMessages sets it to 3.
    /// </summary>
    public float timeCanUnlockMessage;

    public GameObject FishNameWindow;
    public Text FishName;
    public Button FishNameButton;
    public Image FishImage;
    public TextMeshProUGUI FishPtS;

    public GameObject FishNameEditWindow;
    public InputField FishNameEditWindowText;
    public Button FishNameEditWindowButton;

    public GameObject FileNameEditWindow;
    public InputField FileNameEditWindowText;
    /// <summary>
    /// Slot id the file-name editor writes to. OpenFileNameEdit sets it and SetFileCustomName reads
    /// it.
    /// </summary>
    private int FileSaveId = 0;

    /// <summary>
    /// If this is left unassigned, CaptureScreenShot falls back to Camera.main on first use and
    /// keeps it here.
    /// </summary>
    [SerializeField] private Camera _camera;

    /// <summary>
    /// Registers every listener once. Lambdas route each button to a mode change or action, and the
    /// last three calls sync the locked or unlocked look of the light, save and auto buttons with
    /// save data.
    /// </summary>
    void Start()
    {
        //編集モードを変更
        FoodModeButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Food); });
        EditModeButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Edit); });
        ShopModeButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Shop); });

        // The edit sub-mode buttons only work while no target is being caught, because
        // EditModeChange returns early in that case.
        EditObjectModeButton.onClick.AddListener(() => { EditModeChange(ScreenEditMenuMode.Object); });
        EditSoilModeButton.onClick.AddListener(() => { EditModeChange(ScreenEditMenuMode.Soil); });
        EditDeleteModeButton.onClick.AddListener(() => { EditModeChange(ScreenEditMenuMode.Delete); });
        EditLightModeButton.onClick.AddListener(() => { EditModeChange(ScreenEditMenuMode.LightColor); });
        EditAutoClickButton.onClick.AddListener(() => { ChangeAutoClick(); });
        EditSoilResetButton.onClick.AddListener(() => { ResetSoil(); });
        ResetObjectButton.onClick.AddListener(() => { ClearAllObject(); });

        // This second soil control leads to the same Soil sub-mode as EditSoilModeButton.
        EditSoilModeButton2.onClick.AddListener(() => { EditModeChange(ScreenEditMenuMode.Soil); });

        // Enter shows the readout and computes its text; exit only hides it.
        PointUi.onPointerEnter.AddListener(() => { OpenPointDPS(true); });
        PointUi.onPointerExit.AddListener(() => { OpenPointDPS(false); });

        PictInPictureButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.PinP); });
        TutorialButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Tutorial); });
        SettingButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Setting); });

        DataSaveButton.onClick.AddListener(() => { ModeChange(ScreenMenuMode.Save); });


        // The slider value passed in is ignored. UpdateLightColor reads all four sliders, so
        // moving any one of them sends the full colour and intensity.
        R.onValueChanged.AddListener((float a) => { UpdateLightColor(a);});
        G.onValueChanged.AddListener((float a) => { UpdateLightColor(a);});
        B.onValueChanged.AddListener((float a) => { UpdateLightColor(a);});
        Intensity.onValueChanged.AddListener((float a) => { UpdateLightColor(a);});

        WallR.onValueChanged.AddListener((float a) => { UpdateWallColor(a);});
        WallG.onValueChanged.AddListener((float a) => { UpdateWallColor(a);});
        WallB.onValueChanged.AddListener((float a) => { UpdateWallColor(a);});
        // Both close buttons only hide the panel, because each slider move has already applied the
        // wall colour.
        WallColorButton.onClick.AddListener(() => { WallColorUI.SetActive(false); });
        WallColorButton2.onClick.AddListener(() => { WallColorUI.SetActive(false); });

        // The edit window is shown first. ModeChange does not call CloseFishNameWindow for
        // FishNameEdit, so the window stays visible.
        FishNameButton.onClick.AddListener(() =>
        {
            FishNameEditWindow.SetActive(true);
            ModeChange(ScreenMenuMode.FishNameEdit);
        });

        // Called here so the lock overlays match saved unlock flags before the first frame.
        SetLightButton();
        SetDataSaveButton();
        SetAutoButton();
    }


    /// <summary>
    /// Runs each frame: idle tracking and canvas visibility, selection upkeep, picture-in-picture
    /// tips, then the unlock-message countdown.
    /// </summary>
    void Update()
    {
        // Any key press or mouse movement counts as activity, but holding F12 makes the frame
        // count as idle even with movement. For example, with the mouse still for 15 seconds,
        // notPlayTime reaches 15 and the menu fades out.
        if((Input.anyKeyDown || Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) && !Input.GetKey(KeyCode.F12))
        {
            notPlayTime = 0;
        }
        else
        {
            notPlayTime += Time.deltaTime;
        }

        // While hidden, the fish name windows are closed again on every frame, so they cannot stay
        // open behind an invisible menu.
        if(menuMode == ScreenMenuMode.Logo || notPlayTime >= notPlayTimeMax || MMSingleton<AquariumGameManager>.Instance.GetMode() == AquariumGameManager.Mode.PictInPicture)
        {
            parent.alpha = 0;
            CloseFishNameWindow();
        }
        else
        {
            parent.alpha = 1;
        }

        // Restores the selection every frame, so a click elsewhere cannot move focus away from the
        // current mode's control. For modes where GetCurrentModeGameObject returns null, the
        // selection is set to null.
        if (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject != GetCurrentModeGameObject())
        {
            EventSystem.current.SetSelectedGameObject(GetCurrentModeGameObject());
        }

        //ここにPinP
        if (menuMode == ScreenMenuMode.PinP)
        {
            // The tips parent is active only in PinP mode. The tip itself shows only while the
            // pointer is over an event-system object.
            PinPTipsObjParent.SetActive(true);

            if (EventSystem.current.IsPointerOverGameObject())
            {
                PinPTipsObj.gameObject.SetActive(true);
            }
            else
            {
                PinPTipsObj.gameObject.SetActive(false);
            }
        }
        else
        {
            PinPTipsObjParent.SetActive(false);
        }

        // The message timer only counts down while positive. It hides the messages once, on the
        // frame it reaches zero or below, and does nothing after that.
        if(timeCanUnlockMessage > 0)
        {
            timeCanUnlockMessage -= Time.deltaTime;
            if(timeCanUnlockMessage <= 0)
            {
                canUnlockMessages.ForEach(a => { a.SetActive(false); });
            }
        }
    }

    /// <summary>
    /// Returns the control that should hold the event system's selection for the current mode. Edit
    /// returns the control for its sub-mode, or EditModeButton if the sub-mode is unknown. PinP,
    /// Setting, Tutorial and Logo return null.
    /// </summary>
    public GameObject GetCurrentModeGameObject()
    {
        switch (menuMode)
        {
            case ScreenMenuMode.Food:
                return FoodModeButton.gameObject;
            case ScreenMenuMode.Edit:
                switch (editMenuMode)
                {
                    case ScreenEditMenuMode.Object:
                        return EditObjectModeButton.gameObject;
                    case ScreenEditMenuMode.Soil:
                        return EditSoilModeButton2.gameObject;
                    case ScreenEditMenuMode.Delete:
                        return EditDeleteModeButton.gameObject;
                    case ScreenEditMenuMode.LightColor:
                        return EditLightModeButton.gameObject;
                    default:
                        return EditModeButton.gameObject;
                }
            case ScreenMenuMode.Shop:
                return ShopModeButton.gameObject;
            case ScreenMenuMode.Save:
                return FileNameEditWindowText.gameObject;
            case ScreenMenuMode.FishNameEdit:
                return FishNameEditWindowText.gameObject;
            default:
                return null;
        }
    }

    /// <summary>
    /// Central mode switch. It refuses changes during a catch, resets shared panel state, applies
    /// mode-specific setup, then updates auto-click, tutorial hints and the fish name window in
    /// that order.
    /// </summary>
    public void ModeChange(ScreenMenuMode mode)
    {

        ScreenMenuMode beforeMode = menuMode;
        ScreenEditMenuMode beforeUIMode = editMenuMode;

        // While a target is being caught, every change is refused unless the current mode is Shop,
        // and no state is touched.
        if(beforeMode != ScreenMenuMode.Shop && MMSingleton<AquariumGameManager>.Instance.catchObj.catchingTarget)
        {
            return;
        }

        menuMode = mode;

        // Reset before the switch so each mode starts from a known state. The Edit branch then
        // disables EditModeButton again so it cannot be pressed while already in Edit.
        MMSingleton<AquariumGameManager>.Instance.editTerrain = false;
        EditModeButton.interactable = true;
        LightColorUI.SetActive(false);

        switch (mode)
        {
            case ScreenMenuMode.Food:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.Food);
                MMSingleton<ShopManager>.Instance.Close();
                EditMenuParent.SetActive(false);
                break;
            case ScreenMenuMode.Edit:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.Edit);
                MMSingleton<ShopManager>.Instance.Close();
                // EditModeChange also shows EditMenuParent, so the Edit case does not hide it the
                // way the other modes do.
                EditModeChange(ScreenEditMenuMode.Object);
                EditModeButton.interactable = false;
                break;
            case ScreenMenuMode.Shop:
                    MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.Shop);
                    EditMenuParent.SetActive(false);
                    MMSingleton<ShopManager>.Instance.Open();
                break;
            case ScreenMenuMode.PinP:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.PictInPicture);
                MMSingleton<ShopManager>.Instance.Close();
                EditMenuParent.SetActive(false);
                break;
            case ScreenMenuMode.Setting:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.Setting);
                // The settings menu receives the mode and edit sub-mode that were active before
                // this call, captured before menuMode was overwritten.
                MMSingleton<SettingUiManager>.Instance.OpenMenu(beforeMode, beforeUIMode);
                MMSingleton<ShopManager>.Instance.Close();
                break;
            // Tutorial only closes the shop and leaves the game manager's mode as it was.
            case ScreenMenuMode.Tutorial:
                MMSingleton<ShopManager>.Instance.Close();
                break;
            case ScreenMenuMode.Save:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.Save);
                MMSingleton<ShopManager>.Instance.Close();
                OpenSaveWindow();
                break;
            case ScreenMenuMode.FishNameEdit:
                MMSingleton<AquariumGameManager>.Instance.SetMode(AquariumGameManager.Mode.FishNameEdit);
                break;
            case ScreenMenuMode.Logo:
                break;
            default:
                break;
        }

        if (mode != ScreenMenuMode.Logo)
        {
            MMSingleton<TutorialManager>.Instance.VisibleTutorialObject();
        }

        // Leaving Food hides the auto-click button and forces auto-click off, so auto-clicking
        // only runs in Food mode.
        if (mode != ScreenMenuMode.Food)
        {
            EditAutoClickButton.gameObject.SetActive(false);
            OffAutoClick();
        }
        else
        {
            EditAutoClickButton.gameObject.SetActive(true);
        }

        // Tutorial flags below 100 drive menu hints. Both images are hidden first, then re-shown
        // by flag. For example, flag 4 in Shop shows image 1, flag 2 in Food shows image 2, and
        // flag 2 in Shop shows neither.
        int tutorial = MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag();

        if(tutorial < 100)
        {
            if (menuMode != ScreenMenuMode.Logo)
            {
                MMSingleton<TutorialManager>.Instance.menuTutorialImage1.SetActive(false);
                MMSingleton<TutorialManager>.Instance.menuTutorialImage2.SetActive(false);

                if (tutorial == 2 || tutorial == 5 || ((tutorial == 7)&& !MMSingleton<AquariumGameManager>.Instance.catchObj.catchingTarget))
                {
                    if (menuMode != ScreenMenuMode.Shop)
                    {
                        MMSingleton<TutorialManager>.Instance.menuTutorialImage2.SetActive(true);
                    }
                }

                if(tutorial == 4)
                {
                    if(menuMode != ScreenMenuMode.Food)
                    {
                        MMSingleton<TutorialManager>.Instance.menuTutorialImage1.SetActive(true);
                    }
                }
            }
        }


        // The fish name window stays open only in FishNameEdit and Edit. Every other mode closes
        // it.
        if (mode != ScreenMenuMode.FishNameEdit && mode != ScreenMenuMode.Edit)
        {
            CloseFishNameWindow();
        }
    }

    /// <summary>
    /// Switches the edit sub-mode: it stores the sub-mode, shows the edit panel, sets the matching
    /// game manager edit mode and toggles the light panel and reset buttons.
    /// </summary>
    public void EditModeChange(ScreenEditMenuMode mode)
    {

        // キャッチ中はメニューを変えれないように
        if (MMSingleton<AquariumGameManager>.Instance.catchObj.catchingTarget)
        {
            return;
        }

        // Must be assigned before the switch, because VisibleResetSoilButton and
        // VisibleAllObjectResetButton check editMenuMode when asked to show.
        editMenuMode = mode;

        if (!EditMenuParent.activeSelf)
        {
            EditMenuParent.SetActive(true);
        }

        switch (mode)
        {
            case ScreenEditMenuMode.Object:
                LightColorUI.SetActive(false);
                VisibleResetSoilButton(false);
                VisibleAllObjectResetButton(false);
                MMSingleton<AquariumGameManager>.Instance.SetEditMode(AquariumGameManager.EditMode.Object);
                break;
            case ScreenEditMenuMode.Soil:
                LightColorUI.SetActive(false);
                MMSingleton<AquariumGameManager>.Instance.SetEditMode(AquariumGameManager.EditMode.Soil);
                VisibleResetSoilButton(true);
                VisibleAllObjectResetButton(false);
                break;
            case ScreenEditMenuMode.Delete:
                LightColorUI.SetActive(false);
                VisibleResetSoilButton(false);
                VisibleAllObjectResetButton(true);
                MMSingleton<AquariumGameManager>.Instance.SetEditMode(AquariumGameManager.EditMode.Delete);
                break;
            case ScreenEditMenuMode.LightColor:
                LightColorUI.SetActive(true);
                // Saved values are loaded without firing onValueChanged, so opening the panel does
                // not call UpdateLightColor.
                var data = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData;
                R.SetValueWithoutNotify(data.LightR);
                G.SetValueWithoutNotify(data.LightG);
                B.SetValueWithoutNotify(data.LightB);
                Intensity.SetValueWithoutNotify(data.LightIntensity);
                MMSingleton<AquariumGameManager>.Instance.SetEditMode(AquariumGameManager.EditMode.LightColor);
                VisibleResetSoilButton(false);
                VisibleAllObjectResetButton(false);
                break;
            default:
                break;
        }
        // Only the Object sub-mode keeps the fish name window open.
        if(mode != ScreenEditMenuMode.Object)
        {
            CloseFishNameWindow();
        }
    }


    /// <summary>
    /// The text is computed only when the readout opens, so it does not update while the pointer
    /// stays over it.
    /// </summary>
    private void OpenPointDPS(bool flag)
    {
        PointDPSObject.SetActive(flag);
        if (flag)
        {
            PointDPSText.text = MMSingleton<FishContainer>.Instance.GetTotalAutoPower().ToSiPrefixString();
        }
    }

    /// <summary>
    /// The parameter only matches the slider event signature and is not read.
    /// </summary>
    private void UpdateLightColor(float non)
    {
        MMSingleton<ObjectContainer>.Instance.ChangeLightColor(R.value, G.value, B.value, Intensity.value);
    }

    /// <summary>
    /// Light mode is enabled only when the saved flag is exactly 1. LightOffButton is shown
    /// whenever the button is not interactable.
    /// </summary>
    public void SetLightButton()
    {
        //ライトのボタンの状態を変える
        EditLightModeButton.interactable = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.PossibleChangeLight == 1;
        LightOffButton.SetActive(!EditLightModeButton.interactable);
    }

    public void SetDataSaveButton()
    {
        // Saving is enabled once at least one save slot is allowed, for example MaxSaveFile 1.
        DataSaveButton.interactable = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.MaxSaveFile >= 1;
        SaveOffButton.SetActive(!DataSaveButton.interactable);
    }

    public void SetAutoButton()
    {
        //オートのボタンの状態を変える
        EditAutoClickButton.interactable = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.PossibleAutoClick == 1;
        AutoOffButton.SetActive(!EditAutoClickButton.interactable);
    }

    /// <summary>
    /// Flips auto-click and tints the button: the hex colour parsed here while it is on, white
    /// while it is off.
    /// </summary>
    public void ChangeAutoClick()
    {
        MMSingleton<ClickerManager>.Instance.AutoClicker = !MMSingleton<ClickerManager>.Instance.AutoClicker;

        var colors = EditAutoClickButton.colors;

        if (MMSingleton<ClickerManager>.Instance.AutoClicker)
        {
            Color changedColor;
            ColorUtility.TryParseHtmlString("#7EFFFA", out changedColor);
            colors.normalColor = changedColor;
        }
        else
        {
            colors.normalColor = Color.white;
        }

        EditAutoClickButton.colors = colors;
    }

    /// <summary>
    /// Asks for confirmation first. The soil is reset only in the confirm callback, and cancel does
    /// nothing.
    /// </summary>
    public void ResetSoil()
    {
        MessageWindow.Play(MMSingleton<AquariumGameManager>.Instance.baseMessageWindow.ResetSoilText, () =>
        {
            MMSingleton<ObjectContainer>.Instance.ResetSoil();
        }, () => { }, true, true);
    }

    /// <summary>
    /// A true request is ignored unless the menu is in Edit with the Soil sub-mode, while false
    /// always hides the button. For example, VisibleResetSoilButton(true) during Delete leaves the
    /// button as it was.
    /// </summary>
    public void VisibleResetSoilButton(bool flag)
    {
        if (flag)
        {
            if (editMenuMode != ScreenEditMenuMode.Soil || menuMode != ScreenMenuMode.Edit)
            {
                return;
            }
        }
        EditSoilResetButton2.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Same rule as VisibleResetSoilButton, but it requires the Delete sub-mode.
    /// </summary>
    public void VisibleAllObjectResetButton(bool flag)
    {
        if (flag)
        {
            if (editMenuMode != ScreenEditMenuMode.Delete || menuMode != ScreenMenuMode.Edit)
            {
                return;
            }
        }
        ResetObjectButtonParent.gameObject.SetActive(flag);
    }

    /// <summary>
    /// Unlike ChangeAutoClick, this always switches auto-click off and resets the tint to white.
    /// </summary>
    public void OffAutoClick()
    {
        MMSingleton<ClickerManager>.Instance.AutoClicker = false;

        var colors = EditAutoClickButton.colors;

        colors.normalColor = Color.white;

        EditAutoClickButton.colors = colors;
    }

    /// <summary>
    /// Closing the save panel always returns to Food mode.
    /// </summary>
    public void CloseSaveWindow()
    {
        DataSaveWindow.SetActive(false);
        ModeChange(ScreenMenuMode.Food);
    }

    /// <summary>
    /// Rebuilds the save panel from stored data. All slots are reset to empty defaults, slots found
    /// in the data are filled in, and only the slot rows below MaxSaveFile are shown.
    /// </summary>
    public void OpenSaveWindow()
    {
        DataSaveWindow.SetActive(true);

        List<TemporarySetData> data = MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().temporarySetDatas;
        var maxSaveData = MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().MaxSaveFile;

        for (int i = 0; i < SaveDataNameList.Count; i++ )
        {
            // Placeholder labels for slots that have no saved entry.
            SaveDataNameList[i].text = "NONE";
            SaveDataNameListLegacy[i].text = "NO DATA";
        }

        //スクショを 消す
        for (int i = 0; i < SaveDataNameList.Count; i++)
        {
            SaveDataSSList[i].gameObject.SetActive(false);
        }
        //編集ボタンを消す
        for (int i = 0; i < SaveDataNameEdit.Count; i++)
        {
            SaveDataNameEdit[i].gameObject.SetActive(false);
        }

        if (data != null)
        {
            foreach(var saveData in data)
            {
                // Entries with an id of 10 or more are skipped. Lower ids index the slot lists
                // directly.
                if(saveData.id < 10)
                {
                    SaveDataNameList[saveData.id].text = saveData.Name;
                    string CustomName = saveData.CustomName;
                    // An empty custom name is shown as a default made from the one-based slot
                    // number. For example, id 0 becomes "Aquarium1".
                    SaveDataNameListLegacy[saveData.id].text = CustomName == "" ? "Aquarium" + (saveData.id + 1).ToString() : CustomName;

                    // The screenshot file name comes from the slot name with slashes, spaces and
                    // colons removed. For example, "a/b c:d" gives "ssabcd.png". DataSave builds
                    // the name the same way, so both refer to the same file.
                    string filePath = saveData.Name;
                    filePath = filePath.Replace("/", "");
                    filePath = filePath.Replace(" ", "");
                    filePath = filePath.Replace(":", "");

                    var screenShot = MMPersistentSingleton<SaveDataManager>.Instance.LoadFileSprite("ss" + filePath + ".png");

                    if(screenShot != null)
                    {
                        SaveDataSSList[saveData.id].sprite = screenShot;
                        SaveDataSSList[saveData.id].gameObject.SetActive(true);
                    }


                    SaveDataNameEdit[saveData.id].gameObject.SetActive(true);
                }
            }
        }

        // For example, with MaxSaveFile 3, rows 0 to 2 are shown and the rest are hidden.
        for (int i = 0; i < SaveDataObjects.Count; i++)
        {
            var obj = SaveDataObjects[i];
            if (i < maxSaveData)
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns silently if there is no slot data or no entry with this id. Otherwise it asks for
    /// confirmation, showing the slot's custom name.
    /// </summary>
    public void DataLoad(int id)
    {
        List<TemporarySetData> data = MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().temporarySetDatas;

        if(data == null)
        {
            return;
        }

        if(!data.Exists(a => a.id == id))
        {
            return;
        }
        MessageWindow.Play(string.Format(MMSingleton<AquariumGameManager>.Instance.baseMessageWindow.LoadAquariumMessageText, data.Find(a => a.id == id).CustomName), () =>
        {
            // The slot is copied into the current data before Load runs, and CloseSaveWindow then
            // returns to Food mode.
            MMPersistentSingleton<SaveDataManager>.Instance.GetCurrentDataToTemporary(id);
            MMSingleton<AquariumGameManager>.Instance.Load();
            CloseSaveWindow();
        }, () => { }, true, true);
    }

    /// <summary>
    /// On confirm, it stores the current aquarium in the slot, writes and shows its screenshot,
    /// updates the labels, and opens the name editor for the slot.
    /// </summary>
    public void DataSave(int id)
    {
        MessageWindow.Play(MMSingleton<AquariumGameManager>.Instance.baseMessageWindow.SaveMessageText, () =>
        {

            // The returned name is the base for the screenshot file name.
            string setName = MMPersistentSingleton<SaveDataManager>.Instance.SetCurrentDataToTemporary(id);

            SaveDataNameList[id].text = setName;

            string filePath = setName;
            filePath = filePath.Replace("/", "");
            filePath = filePath.Replace(" ", "");
            filePath = filePath.Replace(":", "");

            // The capture is written before it is loaded back below, so the sprite comes from this
            // save.
            CaptureScreenShot("ss"+ filePath + ".png");

            var screenShot = MMPersistentSingleton<SaveDataManager>.Instance.LoadFileSprite("ss" + filePath + ".png");

            if (screenShot != null)
            {
                SaveDataSSList[id].sprite = screenShot;
                SaveDataSSList[id].gameObject.SetActive(true);
            }

            MMPersistentSingleton<SaveDataManager>.Instance.SpriteRefresh();

            string CustomName = MMPersistentSingleton<SaveDataManager>.Instance.GetCurrentDataToTemporaryCustomName(id);

            SaveDataNameList[id].text = "Aquarium" + (id+1).ToString();
            // The visible name uses the slot's stored custom name, or the numbered default when
            // that name is empty.
            SaveDataNameListLegacy[id].text = CustomName == "" ? "Aquarium" + (id + 1).ToString() : CustomName;

            // The editor is filled from SaveDataNameListLegacy, so that label must be set first,
            // as it is on the line above.
            OpenFileNameEdit(id);
            SaveDataNameEdit[id].gameObject.SetActive(true);

        }, null, true, true);
    }

    /// <summary>
    /// Prefills the editor with the slot's current display name and remembers the slot for
    /// SetFileCustomName.
    /// </summary>
    public void OpenFileNameEdit(int id)
    {
        FileNameEditWindow.SetActive(true);
        FileNameEditWindowText.text = SaveDataNameListLegacy[id].text;
        FileSaveId = id;
    }

    /// <summary>
    /// An empty name is stored as empty but shown as the numbered default, the same way
    /// OpenSaveWindow shows it.
    /// </summary>
    public void SetFileCustomName()
    {
        MMPersistentSingleton<SaveDataManager>.Instance.SetCurrentDataToTemporaryCustomName(FileSaveId, FileNameEditWindowText.text);
        FileNameEditWindow.SetActive(false);

        SaveDataNameList[FileSaveId].text = FileNameEditWindowText.text;
        SaveDataNameListLegacy[FileSaveId].text = FileNameEditWindowText.text == "" ? "Aquarium" + (FileSaveId + 1).ToString() : FileNameEditWindowText.text;
    }


    // スクリーンショットを撮影して保存する.
    private void CaptureScreenShot(string filePath)
    {
        if (_camera == null)
        {
            _camera = Camera.main;
        }

        // RenderTexture を通して Texture2D にピクセルを書き込む
        var rt = new RenderTexture(_camera.pixelWidth, _camera.pixelHeight, 24);
        // The camera's previous target is restored right after the render, so normal on-screen
        // rendering carries on.
        var prevTargetTexture = _camera.targetTexture;
        _camera.targetTexture = rt;
        _camera.Render();
        _camera.targetTexture = prevTargetTexture;

        // ReadPixels copies from the active render texture, so it is set here and cleared once the
        // copy is done.
        RenderTexture.active = rt;

        var texture = new Texture2D(_camera.pixelWidth, _camera.pixelHeight, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        texture.Apply();
        RenderTexture.active = null;
        Destroy(rt);

        // PNG 形式でバイナリに変換
        var bytes = texture.EncodeToPNG();
        // Both temporary textures are destroyed after use, so repeated saves do not keep them
        // alive.
        Destroy(texture);

        // ファイルに保存
        MMPersistentSingleton<SaveDataManager>.Instance.SaveFileSprite(bytes, filePath);
    }

    public void EndPinP()
    {
        MMSingleton<AquariumGameManager>.Instance.EndGame();
    }

    public void BackPinP()
    {
        MMSingleton<SettingUiManager>.Instance.PictInPicture(false);
    }

    /// <summary>
    /// Loads the saved wall colour into the sliders without firing their events, then applies it
    /// once directly.
    /// </summary>
    public void OpenWallColorUi()
    {
        WallColorUI.SetActive(true);
        var data = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData;
        WallR.SetValueWithoutNotify(data.WallColorR);
        WallG.SetValueWithoutNotify(data.WallColorG);
        WallB.SetValueWithoutNotify(data.WallColorB);

        MMSingleton<ObjectContainer>.Instance.ChangeWallColor(WallR.value, WallG.value, WallB.value);
    }
    /// <summary>
    /// Applies the current slider colour one last time before hiding the panel.
    /// </summary>
    public void CloseWallColorUi()
    {
        MMSingleton<ObjectContainer>.Instance.ChangeWallColor(WallR.value, WallG.value, WallB.value);
        WallColorUI.SetActive(false);
    }

    public void UpdateWallColor(float non)
    {
        MMSingleton<ObjectContainer>.Instance.ChangeWallColor(WallR.value, WallG.value, WallB.value);
    }

    /// <summary>
    /// Hides every unlock message, shows the one at index and starts a 3-second timer that Update
    /// counts down. The index must be a valid position in canUnlockMessages.
    /// </summary>
    public void VisibleCanUnlockMessages(int index)
    {
        canUnlockMessages.ForEach(a => { a.SetActive(false); });
        canUnlockMessages[index].SetActive(true);
        timeCanUnlockMessage = 3f;
    }

    /// <summary>
    /// Fills the fish info window. The sprite is the shop entry with category 2 whose content id
    /// matches the fish's data id.
    /// </summary>
    public void VisibleFishNameWindow(Fish fish)
    {
        FishNameWindow.SetActive(true);
        FishName.text = fish.Name;
        FishImage.sprite = MMPersistentSingleton<ShopDatas>.Instance.shopDatas.Find(a => a.Category == 2 && a.ContentId == fish.data.Id).sprite;
        // Old listeners are removed so the confirm button only renames the fish shown now.
        FishNameEditWindowButton.onClick.RemoveAllListeners();
        FishNameEditWindowButton.onClick.AddListener(() =>
        {
            fish.Name = FishNameEditWindowText.text;
            FishName.text = fish.Name;
            FishNameEditWindow.SetActive(false);
            // After renaming, it returns to Edit mode and saves through the game manager.
            ModeChange(ScreenMenuMode.Edit);
            MMSingleton<AquariumGameManager>.Instance.Save();
        });
        FishPtS.text = fish.AutoPower.ToSiPrefixString();
    }

    public void CloseFishNameWindow()
    {
        FishNameWindow.SetActive(false);
        FishNameEditWindow.SetActive(false);
    }

    /// <summary>
    /// Offers three choices: delete both objects and fish, objects only, or fish only. Each
    /// callback deletes first, then saves, then sets click power to the remaining fish's total auto
    /// power, so the power already leaves out the removed fish.
    /// </summary>
    public void ClearAllObject()
    {
        ResetObjectMessageWindow.Play(() =>
        {
            MMSingleton<ObjectContainer>.Instance.DeleteAllObj();
            MMSingleton<FishContainer>.Instance.DeleteAllObj();
            MMSingleton<AquariumGameManager>.Instance.Save();
            MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());

        }, () =>
        {
            MMSingleton<ObjectContainer>.Instance.DeleteAllObj();
            MMSingleton<AquariumGameManager>.Instance.Save();
            MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
        }, ()=>
        {
            MMSingleton<FishContainer>.Instance.DeleteAllObj();
            MMSingleton<AquariumGameManager>.Instance.Save();
            MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
        }, null);
    }
}
