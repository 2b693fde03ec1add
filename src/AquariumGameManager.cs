/*
 * Central game state for the aquarium clicker. It tracks the current UI mode and edit sub-mode,
 * owns the player's point balance and its on-screen text, and drives the logo intro. On the first
 * Update it reads the saved points and calls Load to rebuild objects, soil, walls, house, fishes
 * and lighting from the save manager, then credits points earned while the game was closed. Other
 * components add or spend points through UpdatePoint, and Save writes objects, soil vertices and
 * fishes back every 30 seconds and on quit. BigIntegerExtensions formats large point values as a
 * short mantissa with a suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using HSVPicker;
using JetBrains.Annotations;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class AquariumGameManager : MMSingleton<AquariumGameManager>
{
    public CatchObj catchObj;
    /// <summary>
    /// Starts in Logo so that Update holds back logo-skip handling and autosave until the intro is
    /// skipped.
    /// </summary>
    Mode currentMode = Mode.Logo;
    EditMode currentEditMode = EditMode.Object;
    /// <summary>
    /// Numeric values are explicit, and Logo is 99, outside the range of the others.
    /// </summary>
    public enum Mode { Food=1, Edit=2, Shop=3,Setting=4, PictInPicture = 5,ShopToEdit = 6,Save=7,FishNameEdit=8, Logo = 99}
    public enum EditMode { Object = 1, Soil = 2, Delete=3,LightColor = 4}
    /// <summary>
    /// Held as a BigInteger so the balance cannot overflow. Only UpdatePoint and the debug methods
    /// change it, and each of them also pushes it to the save manager.
    /// </summary>
    public BigInteger PlayerPoints = 0;
    public Collider AquariumArea;
    public Toggle editTerrainToggle;
    public bool editTerrain;
    public CatchObjUI catchObjUI;
    public TextMeshProUGUI pointUI;
    /// <summary>
    /// Set by Init, which Update calls on any frame where this is still false.
    /// </summary>
    bool Initialized = false;

    /// <summary>
    /// Seconds accumulated since the last autosave; it is reset after reaching 30.
    /// </summary>
    float saveTime = 0;
    public bool displayPtType = false;
    public NameWindow nameWindow;

    public TipsObjects tipsObjects;

    public Texture2D cameraCursor;
    public Texture2D rotateCursor;
    public Texture2D moveCursor;
    public Texture2D foodCursor;
    public Vector2 cursolPos;

    public GameObject StartLogo;
    /// <summary>
    /// Becomes true two seconds after Start, and input on the logo is ignored while it is false. It
    /// is cleared again once a skip is taken, so the skip fires only once.
    /// </summary>
    bool skipLogo = false;
    public DOTweenAnimation LogoAnimation;
    public DOTweenAnimation LogoAnimation2;
    public DOTweenAnimation LogoAnimation3;

    public PointGetUi basePGetUi;

    public MessageWindow baseMessageWindow;
    public ResetObjectMessageWindow baseResetObjectMessageWindow;

    /// <summary>
    /// Points credited for offline time in Init; if positive, they are shown in a message after the
    /// logo.
    /// </summary>
    public BigInteger gameStartPoint = 0;

    /// <summary>
    /// Time of the previous session. Start replaces it with the saved value when save data exists,
    /// and Init measures offline time from it.
    /// </summary>
    public DateTime preDate = DateTime.Now;

    /// <summary>
    /// Leaving Logo for any other mode hides the logo object. Food mode shows the food cursor at
    /// the cursolPos hotspot, and the other listed modes restore the default cursor. PictInPicture
    /// also tells the settings UI to switch picture-in-picture on. Modes without a case only update
    /// the stored mode and the tips.
    /// </summary>
    public void SetMode(Mode mode)
    {
        if(currentMode == Mode.Logo && mode != Mode.Logo)
        {
            StartLogo.SetActive(false);
        }
        currentMode = mode;
        switch (mode)
        {
            case Mode.Food:
                Cursor.SetCursor(foodCursor, cursolPos, CursorMode.Auto);
                break;
            case Mode.Edit:

                Cursor.SetCursor(null, cursolPos, CursorMode.Auto);
                break;
            case Mode.Shop:
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                break;
            case Mode.Setting:
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                break;
            case Mode.PictInPicture:
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                MMSingleton<SettingUiManager>.Instance.PictInPicture(true);
                break;

        }
        tipsObjects.ChangeMode(currentMode);
    }

    public Mode GetMode()
    {
        return currentMode;
    }

    public void SetEditMode(EditMode mode)
    {
        currentEditMode = mode;
        // editTerrain is true exactly when the sub-mode is Soil.
        editTerrain = mode == EditMode.Soil;
        tipsObjects.ChangeEditMode(currentEditMode);
    }

    public EditMode GetEditMode()
    {
        return currentEditMode;
    }


    public void ChangedisplayPtType(bool type) {
        displayPtType = type;
    }

    /// <summary>
    /// Only shows the logo and starts the skip timer; points and scene content are loaded later by
    /// Init, called from Update.
    /// </summary>
    void Start()
    {

        if(MMPersistentSingleton<SaveDataManager>.Instance.GetData() != null)
        {
            preDate = MMPersistentSingleton<SaveDataManager>.Instance.preDate;
        }

        MMSingleton<ScreenMenu>.Instance.ModeChange(ScreenMenu.ScreenMenuMode.Logo);
        StartLogo.SetActive(true);

        StartCoroutine(EnableLogoSkip());

    }

    /// <summary>
    /// Order matters here: Load sets the clicker's autoPower from the loaded fishes before the
    /// offline reward below multiplies by it. The reward is elapsed seconds times 0.2, truncated to
    /// an int, times autoPower; for example, 3600 seconds away with autoPower 5 gives 720 × 5 =
    /// 3600 points. Nothing is granted if there is no save, dateStr is empty, or the clock is not
    /// past preDate.
    /// </summary>
    public void Init()
    {
        PlayerPoints = MMPersistentSingleton<SaveDataManager>.Instance.GetShopData().GetPlayerPoint();
        // Shows the full number with thousands separators followed by its short form in
        // parentheses, the same format UpdatePoint writes.
        pointUI.text = PlayerPoints.ToString("#,0") + "(" + PlayerPoints.ToSiPrefixString() + ")";
        Initialized = true;
        Load();
        SaveDataManager.AllSaveData data = MMPersistentSingleton<SaveDataManager>.Instance.GetData();
        gameStartPoint = 0;
        if (data != null && data.dateStr != "")
        {
            DateTime now = DateTime.Now;
            if (now > preDate)
            {
                TimeSpan timeSpan = now - preDate;
                BigInteger getPoint = ((int)(timeSpan.TotalSeconds * 0.2f)) * MMSingleton<ClickerManager>.Instance.autoPower;

                if (getPoint > 0)
                {
                    UpdatePoint(getPoint);
                    gameStartPoint = getPoint;
                }
            }
        }
    }


    /// <summary>
    /// Waits about two seconds of frame time before input may skip the logo.
    /// </summary>
    IEnumerator EnableLogoSkip()
    {
        for (float t = 0f; t < 2f; t += Time.deltaTime)
        {
            yield return null;
        }
        skipLogo = true;
    }

    /// <summary>
    /// Runs after a skip and waits about four seconds. It then shows the offline reward message,
    /// switching the screen menu to Food when the message is dismissed, or switches to Food at once
    /// when nothing was earned.
    /// </summary>
    IEnumerator StartAfterLogo()
    {
        for (float t = 0f; t < 4f; t += Time.deltaTime)
        {
            yield return null;
        }
        if (gameStartPoint > 0)
        {
            Debug.Log(gameStartPoint);

            MessageWindow.Play(string.Format(baseMessageWindow.PointGetText, gameStartPoint.ToSiPrefixString()), () => { MMSingleton<ScreenMenu>.Current.ModeChange(ScreenMenu.ScreenMenuMode.Food); }, null, true, false);
        }
        else {
            MMSingleton<ScreenMenu>.Current.ModeChange(ScreenMenu.ScreenMenuMode.Food);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!Initialized)
        {
            Init();
        }

        // While the logo is up, the early return skips the autosave timer below. A key or mouse
        // press after the two-second delay rewinds the first logo animation, kills and hides the
        // other two, and starts StartAfterLogo.
        if(currentMode == Mode.Logo && skipLogo)
        {
            if (Input.anyKey || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                skipLogo = false;
                LogoAnimation.DOComplete();
                LogoAnimation.DOPlayBackwards();
                LogoAnimation2.DOKill();
                LogoAnimation2.gameObject.SetActive(false);
                LogoAnimation3.DOKill();
                LogoAnimation3.gameObject.SetActive(false);
                StartCoroutine(StartAfterLogo());

            }
            return;
        }

        // Autosaves every 30 seconds of frame time.
        saveTime += Time.deltaTime;
        if (saveTime >= 30)
        {
            Save();
            saveTime = 0;
        }
    }

    /// <summary>
    /// With isload true, copies the saved soil vertices into the soil mesh; otherwise stores the
    /// mesh's current vertices in the save manager.
    /// </summary>
    public void TestSoil(bool isload)
    {
        if (isload)
        {
            Vector3[] vec = MMPersistentSingleton<SaveDataManager>.Instance.LoadSoilData();
            MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().UpdateVertices(vec);
        }
        else
        {
            MMPersistentSingleton<SaveDataManager>.Instance.UpdateSoilData(MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().GetVertices());
        }

    }

    /// <summary>
    /// Writes placed objects, soil vertices and fishes to the save manager; also called on quit.
    /// </summary>
    public void Save()
    {
        MMPersistentSingleton<SaveDataManager>.Instance.SaveAquariumObjectData(MMSingleton<ObjectContainer>.Instance.aquariumObjects);
        MMPersistentSingleton<SaveDataManager>.Instance.UpdateSoilData(MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().GetVertices());
        MMPersistentSingleton<SaveDataManager>.Instance.SaveAquariumFishData(MMSingleton<FishContainer>.Instance.Fishes);

    }

    /// <summary>
    /// Rebuilds the scene from the loaded aquarium data in this order: objects, soil shape and
    /// material, wall material, the house with its sky settings, fishes, the auto power summed from
    /// those fishes, and the light colour. Soil, wall and house assets are looked up by their saved
    /// Id.
    /// </summary>
    public void Load()
    {
        MMSingleton<ObjectContainer>.Instance.LoadObjectsFromSaveData(MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().GetAquariumObjectSaveData());
        Vector3[] vec = MMPersistentSingleton<SaveDataManager>.Instance.LoadSoilData();
        MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().UpdateVertices(vec);
        MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().UpdateMaterial(MMPersistentSingleton<SoilDatas>.Instance.soilDatas.Find(a => a.Id == MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().SoilId).material);
        MMSingleton<ObjectContainer>.Instance.wallObject.GetComponent<MeshRenderer>().material = MMPersistentSingleton<WallDatas>.Instance.wallDatas.Find(a => a.Id == MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().WallId).material;
        // A HouseId of 0 is rewritten to 1 in the loaded data before the lookup.
        if (MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().HouseId == 0) {
            MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().HouseId = 1;
        }
        HouseData houseData = MMPersistentSingleton<HouseDatas>.Instance.houseDatas.Find(a => a.Id == MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().HouseId);
        MMSingleton<ObjectContainer>.Instance.SetVisibleHouse(houseData.Id, houseData.sky, houseData.gradient, houseData.sky1, houseData.sky2, houseData.sky3, houseData.sky4);
        MMSingleton<FishContainer>.Instance.LoadFishesFromSaveData(MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().GetAquariumMachoSaveData());
        MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
        AquariumSaveData data = MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData();
        MMSingleton<ObjectContainer>.Instance.ChangeLightColor(data.LightR, data.LightG, data.LightB, data.LightIntensity);
        // Only wall Id 2 gets the saved custom RGB colour applied.
        if (data.WallId == 2)
        {
            MMSingleton<ObjectContainer>.Instance.ChangeWallColor(data.WallColorR, data.WallColorG, data.WallColorB);
        }
        MMPersistentSingleton<SaveDataManager>.Instance.GetAchievementDatas();
    }


    /// <summary>
    /// Adds point, which may be negative. A spend that would take the balance below zero is refused
    /// with false and nothing changes; for example, balance 50 with point -80 returns false, while
    /// -50 leaves 0. Otherwise the new balance is saved and the text shows both the full and short
    /// forms.
    /// </summary>
    public bool UpdatePoint(BigInteger point)
    {
        if (point < 0 && PlayerPoints + point < 0)
        {
            return false;
        }


        PlayerPoints += point;
        MMPersistentSingleton<SaveDataManager>.Instance.SetPoint(PlayerPoints);
        pointUI.text = PlayerPoints.ToString("#,0");
        pointUI.text += "(" + PlayerPoints.ToSiPrefixString() + ")";
        return true;

    }

    private void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Deletes the save, reloads and reads the save data so fresh defaults exist, then reloads the
    /// Main scene so that every component initializes again.
    /// </summary>
    public void DeleteSave()
    {
        MMPersistentSingleton<SaveDataManager>.Instance.DeleteSave();
        MMPersistentSingleton<SaveDataManager>.Instance.Load();
        MMPersistentSingleton<SaveDataManager>.Instance.GetData();
        SceneManager.LoadScene("Main");
    }

    public void EndGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// These debug helpers add a fixed amount and show either the short or the full form depending
    /// on displayPtType, not both as UpdatePoint does.
    /// </summary>
    public void DebugUpdatePoint()
    {
        PlayerPoints += 999999;
        MMPersistentSingleton<SaveDataManager>.Instance.SetPoint(PlayerPoints);
        pointUI.text = displayPtType ? PlayerPoints.ToSiPrefixString() : PlayerPoints.ToString("#,0");
    }

    public void DebugUpdatePoint2()
    {
        PlayerPoints += 99999999999;
        MMPersistentSingleton<SaveDataManager>.Instance.SetPoint(PlayerPoints);
        pointUI.text = displayPtType ? PlayerPoints.ToSiPrefixString() : PlayerPoints.ToString("#,0");
    }

    /// <summary>
    /// Clones the template popup under the same parent and moves it first so it draws behind its
    /// siblings. It is placed at the screen position of the world point pos, converted into the
    /// parent's local space. The popup rises 100 units over one second and is destroyed when the
    /// tween completes.
    /// </summary>
    public void PlayPointGetUi(Vector3 pos, BigInteger value)
    {
        PointGetUi ui = Instantiate(basePGetUi, basePGetUi.transform.parent);
        ui.gameObject.SetActive(true);
        ui.transform.SetAsFirstSibling();
        Vector2 vp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(ui.transform.parent.GetComponent<RectTransform>(), Camera.main.WorldToScreenPoint(pos),null, out vp); 
        ui.transform.localPosition = vp;
        ui.pointText.text = value.ToSiPrefixString();
        ui.transform.DOLocalMoveY(ui.transform.localPosition.y + 100, 1).onComplete = () => { Destroy(ui.gameObject); };
    }


    /// <summary>
    /// Asks for confirmation first; DeleteSave runs only when the player confirms.
    /// </summary>
    public void OpenDeleteSaveWindow() {
        MessageWindow.Play(baseMessageWindow.ResetDataText, DeleteSave, null, true, true);
    }

    public void SetCamXReverse(bool on)
    {
        MMPersistentSingleton<SaveDataManager>.Instance.SetCameraXReverse(on);
    }

    public void SetCamYReverse(bool on)
    {
        MMPersistentSingleton<SaveDataManager>.Instance.SetCameraYReverse(on);
    }



}
/// <summary>
/// Helpers for displaying large point values.
/// </summary>
public static class BigIntegerExtensions
{
    /// <summary>
    /// Counts the decimal digits of the absolute value, so the sign is not counted.
    /// </summary>
    public static int GetNumberOfDigits(this BigInteger self)
    {
        return BigInteger.Abs(self).ToString().Length;
    }

    /// <summary>
    /// Values under four digits are returned unchanged. Up to 33 digits, the leading group of 1 to
    /// 3 digits plus two more digits is shown around a dot, followed by the SiPrefixesPowerExponent
    /// member whose value is the remaining power of ten. For example, 1234567 has 7 digits and 7 %
    /// 3 = 1, so the text is "1.23" followed by the member for 6. Beyond 33 digits the mantissa has
    /// one leading digit and the suffix is " * 10^" with the digit count minus one.
    /// </summary>
    public static string ToSiPrefixString(this BigInteger self)
    {
        var numberOfDigits = self.GetNumberOfDigits();
        var suffix = String.Empty;
        int base1000Length = 0;
        int afterDot = 2;
        if(numberOfDigits < 4)
        {
            return self.ToString();
        }

        if (numberOfDigits <= 33)
        {
            base1000Length = numberOfDigits % 3;
            base1000Length = (base1000Length == 0) ? 3 : base1000Length;
            suffix = $"{(SiPrefixesPowerExponent)(numberOfDigits - base1000Length)}";
        }
        else
        {
            base1000Length = 1;
            suffix = $" * 10^{numberOfDigits - 1}";
        }


        // Starts after the minus sign when slicing the digits; the return adds the sign back.
        var numberPart = self.ToString().Substring(
            self.Sign == -1 ? 1 : 0,
            base1000Length + afterDot).Insert(base1000Length, ".");

        return self > 0
            ? numberPart + suffix
            : $"-{numberPart}{suffix}";
    }
}
