/*
 * Keeps the whole game state in one AllSaveData object, serializes it to a JSON string and writes
 * or reads it through MMSaveLoadManager with the storage method picked in the inspector. Awake
 * loads it at once, which also applies the saved locale, resolution, frame rate and vsync. The
 * other methods edit one section of the shared object. Most of them then call Save straight away,
 * but some only change memory and rely on a later Save. Separate helpers write, read and prune PNG
 * snapshots of the tank in a folder beside the save data.
 */
using MoreMountains.Tools;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace MoreMountains.Tools
{
    /// <summary>
    /// A persistent singleton, so every caller goes through Instance and shares the same saveData.
    /// </summary>
    public class SaveDataManager : MMPersistentSingleton<SaveDataManager>
    {
        /// <summary>
        /// The full save file: JsonUtility turns it into one JSON string, so each section must
        /// itself be serializable to be kept.
        /// </summary>
        [Serializable]
        public class AllSaveData
        {
            [SerializeField]
            public SettingSaveData settingSaveData;
            [SerializeField]
            public CustomizeSaveData customizeSaveData;
            [SerializeField]
            public ShopSaveData shopSaveData;
            [SerializeField]
            public RankingSaveData rankingSaveData;
            [SerializeField]
            public CollectionSaveData collectionSaveData;
            [SerializeField]
            public int Coin;
            [SerializeField]
            public AquariumSaveData aquariumSaveData;
            [SerializeField]
            public AchievementDataList achievementDataList;
            /// <summary>
            /// Holds the time of the last Save as text. Load treats the empty default as "never
            /// saved".
            /// </summary>
            [SerializeField]
            public string dateStr = "";
        }
        /// <summary>
        /// Returns the raw field with no missing sections filled in, unlike GetData, so it can be
        /// null.
        /// </summary>
        public AllSaveData SaveData
        {
            get
            {
                return saveData;
            }
        }
        /// <summary>
        /// MMInspectorButton draws an inspector button that calls the named method; the bool only
        /// hosts the attribute.
        /// </summary>
        [MMInspectorButton("Save")]
        public bool TestSaveButton;
        [MMInspectorButton("Load")]
        public bool TestLoadButton;
        [MMInspectorButton("Reset")]
        public bool TestResetButton;
        [Header("Bindings")]
        public InputField TargetInputField;
        [Header("Save settings")]
        public MMSaveLoadManagerMethods SaveLoadMethod = MMSaveLoadManagerMethods.Binary;
        public string FileName = "SData";
        public string FolderName = "MMTest/";
        public string SaveFileExtension = ".savedata";
        public string EncryptionKey = "ThisIsTheKey";
        /// <summary>
        /// Rebuilt by InitializeSaveLoadMethod on every Save and Load, so changing SaveLoadMethod
        /// at runtime takes effect on the next call.
        /// </summary>
        protected IMMSaveLoadManagerMethod _saveLoadManagerMethod;
        [SerializeField]
        private AllSaveData saveData;
        /// <summary>
        /// Becomes true after the first Load and false again after DeleteSave. GetData only builds
        /// defaults while it is true.
        /// </summary>
        public bool loaded = false;

        /// <summary>
        /// Set when Load finds no save file. Nothing in this class clears it again.
        /// </summary>
        public bool firstBoot = false;
        /// <summary>
        /// The date stamped by the previous session's last Save, or the time of the first Load when
        /// none exists. Later Loads leave it alone.
        /// </summary>
        public DateTime preDate;
        protected override void Awake()
        {
            // Loading in Awake puts the data in place before the Start methods of objects in the
            // same scene run.
            base.Awake();
            Load();
        }
        public void Start()
        {
            if (saveData != null &&
                saveData.settingSaveData != null &&
                saveData.settingSaveData.settingData != null)
            {
                // Index 0 is width, 1 height, 2 a FullScreenMode value, 3 target frame rate and 4
                // vsync count, so GetResolution must return at least five entries.
                List<int> r = saveData.settingSaveData.settingData.GetResolution();
                Screen.SetResolution(r[0], r[1], (FullScreenMode)r[2]);
                Application.targetFrameRate = r[3];
                QualitySettings.vSyncCount = r[4];
            }

        }
        public AllSaveData GetData()
        {
            // Only a finished Load that found no file gives a fresh object with every section
            // created. Before any Load this still returns null.
            if (loaded && saveData == null)
            {
                saveData = new AllSaveData();
                if (saveData.settingSaveData == null)
                {
                    saveData.settingSaveData = new SettingSaveData();
                }
                if (saveData.customizeSaveData == null)
                {
                    saveData.customizeSaveData = new CustomizeSaveData();
                }
                if (saveData.shopSaveData == null)
                {
                    saveData.shopSaveData = new ShopSaveData();
                }
                if (saveData.rankingSaveData == null)
                {
                    saveData.rankingSaveData = new RankingSaveData();
                }
                if (saveData.collectionSaveData == null)
                {
                    saveData.collectionSaveData = new CollectionSaveData();
                }
                if (saveData.aquariumSaveData == null)
                {
                    saveData.aquariumSaveData = new AquariumSaveData();
                }
                if (saveData.achievementDataList == null)
                {
                    saveData.achievementDataList = new AchievementDataList();
                }
            }
            return saveData;
        }
        public void SetSettingData(SettingData settingData)
        {
            if (saveData == null)
            {
                saveData = new AllSaveData();
            }
            if (saveData.settingSaveData == null)
            {
                saveData.settingSaveData = new SettingSaveData();
            }
            saveData.settingSaveData.settingData = settingData;
        }

        /// <summary>
        /// The save stamps dateStr with the local time in the current culture's format, and Load
        /// reads it back with DateTime.Parse.
        /// </summary>
        public virtual void Save()
        {
            InitializeSaveLoadMethod();


            DateTime dt = System.DateTime.Now;
            GetData().dateStr = dt.ToString();

            // The object is turned into JSON first and then handed over as a string, so the chosen
            // method stores a string. Load must therefore ask for typeof(string).
            MMSaveLoadManager.Save(JsonUtility.ToJson(saveData), FileName + SaveFileExtension, FolderName);

        }
        public virtual void Load()
        {
            // Clearing first means a missing or unreadable file leaves saveData null rather than
            // keeping old state.
            saveData = null;
            InitializeSaveLoadMethod();
            string stringData = (string)MMSaveLoadManager.Load(typeof(string), FileName + SaveFileExtension, FolderName);
            if (stringData != null)
            {
                saveData = JsonUtility.FromJson<AllSaveData>(stringData);
            }
            else
            {
                firstBoot = true;
            }
            // preDate is read only on the first Load, so a reload during play keeps the previous
            // session's date.
            if (!loaded)
            {
                if (saveData != null && saveData.dateStr != "")
                {
                    preDate = System.DateTime.Parse(saveData.dateStr);
                }
                else
                {
                    preDate = System.DateTime.Now;
                }
            }
            loaded = true;
            if (saveData != null &&
                saveData.settingSaveData != null &&
                saveData.settingSaveData.settingData != null)
            {
                // Chooses the available locale whose Formatter text equals the saved LOCAL value.
                // If none matches, Find returns null and that null is assigned.
                UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale =
                    UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales.Find(
                    a => a.Formatter.ToString() == saveData.settingSaveData.settingData.LOCAL);
                List<int> r = saveData.settingSaveData.settingData.GetResolution();
                Screen.SetResolution(r[0], r[1], (FullScreenMode)r[2]);
                Application.targetFrameRate = r[3];
                QualitySettings.vSyncCount = r[4];
            }
        }

        public virtual void Reset()
        {
            MMSaveLoadManager.DeleteSaveFolder(FolderName);
        }

        protected virtual void InitializeSaveLoadMethod()
        {
            // The encrypted variants also get EncryptionKey. A value outside the four cases keeps
            // whatever method was built last.
            switch (SaveLoadMethod)
            {
                case MMSaveLoadManagerMethods.Binary:
                    _saveLoadManagerMethod = new MMSaveLoadManagerMethodBinary();
                    break;
                case MMSaveLoadManagerMethods.BinaryEncrypted:
                    _saveLoadManagerMethod = new MMSaveLoadManagerMethodBinaryEncrypted();
                    (_saveLoadManagerMethod as MMSaveLoadManagerEncrypter).Key = EncryptionKey;
                    break;
                case MMSaveLoadManagerMethods.Json:
                    _saveLoadManagerMethod = new MMSaveLoadManagerMethodJson();
                    break;
                case MMSaveLoadManagerMethods.JsonEncrypted:
                    _saveLoadManagerMethod = new MMSaveLoadManagerMethodJsonEncrypted();
                    (_saveLoadManagerMethod as MMSaveLoadManagerEncrypter).Key = EncryptionKey;
                    break;
            }
            // The method is a static field of MMSaveLoadManager, so it must be set before every
            // Save or Load call.
            MMSaveLoadManager.saveLoadMethod = _saveLoadManagerMethod;
        }

        private void OnApplicationQuit()
        {
            Debug.Log("OnApplicationQuit");
        }

        public void SetStageProgressSaveData(StageProgressSaveData stageProgressSaveData)
        {
            if (saveData == null)
            {
                saveData = new AllSaveData();
            }
        }
        public void SetInventoryProgressSaveData(InventoryProgressSaveData inventoryProgressSaveData)
        {
            if (saveData == null)
            {
                saveData = new AllSaveData();
            }
        }

        /// <summary>
        /// Only changes memory. The new look is written on the next Save.
        /// </summary>
        public void SetCustomize(int body, int spinner, int anim, int accessory)
        {
            if (saveData == null)
            {
                saveData = new AllSaveData();
            }
            if (saveData.customizeSaveData == null)
            {
                saveData.customizeSaveData = new CustomizeSaveData();
            }
            saveData.customizeSaveData.body = body;
            saveData.customizeSaveData.spinner = spinner;
            saveData.customizeSaveData.anim = anim;
            saveData.customizeSaveData.accessory = accessory;
        }
        /// <summary>
        /// Replaces the coin total rather than adding to it, then writes the file right away.
        /// </summary>
        public void UpdateCoin(int coin)
        {
            if(saveData==null)
            {
                saveData = new AllSaveData();
            }
            saveData.Coin = coin;
            Save();
        }
        /// <summary>
        /// Fills in missing sections and raises the three multipliers to at least 1, so a value of
        /// 0 becomes 1. Shop code can then multiply by them without checking.
        /// </summary>
        public ShopSaveData GetShopData()
        {
            if (saveData == null)
            {
                saveData = new AllSaveData();
            }
            if (saveData.shopSaveData == null)
            {
                saveData.shopSaveData = new ShopSaveData();
            }
            if (saveData.shopSaveData.FishLevelDataList == null)
            {
                saveData.shopSaveData.FishLevelDataList = new FishLevelDataList();
            }
            if (saveData.shopSaveData.ShopProductGetDataList == null)
            {
                saveData.shopSaveData.ShopProductGetDataList = new ShopProductGetDataList();
            }
            if(saveData.shopSaveData.GetAutoPower<1)
            {
                saveData.shopSaveData.GetAutoPower = 1;
            }
            if (saveData.shopSaveData.GetAutoSpeed < 1)
            {
                saveData.shopSaveData.GetAutoSpeed = 1;
            }
            if (saveData.shopSaveData.GetClickPower < 1)
            {
                saveData.shopSaveData.GetClickPower = 1;
            }
            return saveData.shopSaveData;
        }
        /// <summary>
        /// Joins the values with commas, so [3, 0, 5] is stored as "3,0,5" and an empty list as "".
        /// This assumes shopSaveData already exists.
        /// </summary>
        public void UpdateShopSaveData(List<int> list)
        {
            string str = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 0)
                {
                    str += $"{list[i]}";
                }
                else
                {
                    str += "," + $"{list[i]}";
                }
            }
            saveData.shopSaveData.GetListText = str;
            Save();
        }
        /// <summary>
        /// Any missing level of settings counts as live mode being on.
        /// </summary>
        public bool GetLiveModeSetting()
        {
            if (saveData == null)
            {
                return true;
            }
            if (saveData.settingSaveData == null)
            {
                return true;
            }
            if(saveData.settingSaveData.settingData==null)
            {
                return true;
            }
            return saveData.settingSaveData.settingData.LiveMode;
        }
        public string GetSaveName()
        {
            if (saveData != null &&
                saveData.settingSaveData != null &&
                saveData.settingSaveData.settingData != null)
            {
                return saveData.settingSaveData.settingData.SaveName;
            }
            return "";
        }
        /// <summary>
        /// Uses the Steam user name when live mode is off or no save name is set. Otherwise it uses
        /// the stored save name.
        /// </summary>
        public string GetSaveNameOrSteamName()
        {
            if(!GetLiveModeSetting())
            {
                return SteamClient.Name;
            }
            if(GetSaveName()=="")
            {
                return SteamClient.Name;
            }
            return GetSaveName();
        }
        /// <summary>
        /// Save runs even when no setting data exists, so the name is then dropped but the file is
        /// still rewritten.
        /// </summary>
        public void SetSaveName(string name)
        {
            if (GetData() != null &&
                saveData.settingSaveData != null &&
                saveData.settingSaveData.settingData != null)
            {
                saveData.settingSaveData.settingData.SaveName = name;
            }
            Save();
        }
        public void GetRankingData()
        {
        }
        /// <summary>
        /// Splits the pairs into two parallel comma lists: [(120,4),(80,2)] gives Points "120,80"
        /// and Combos "4,2". Position i in both strings belongs to the same entry.
        /// </summary>
        public void UpdateRankingData(List<(int,int)> list)
        {
            string pointStr = "";
            string comboStr = "";
            for(int i=0;i< list.Count;i++)
            {
                if (i == 0)
                {
                    pointStr += $"{list[i].Item1}";
                    comboStr += $"{list[i].Item2}";
                }
                else
                {
                    pointStr += "," + $"{list[i].Item1}";
                    comboStr += "," + $"{list[i].Item2}";
                }
            }
            saveData.rankingSaveData.Points = pointStr;
            saveData.rankingSaveData.Combos = comboStr;
            Save();
        }
        /// <summary>
        /// Stores collected ids as one comma list in the same format as the shop list. This
        /// replaces the earlier value rather than merging with it.
        /// </summary>
        public void UpdateCollectData(List<int> list)
        {
            string str = "";
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 0)
                {
                    str += $"{list[i]}";
                }
                else
                {
                    str += "," + $"{list[i]}";
                }
            }
            saveData.collectionSaveData.Ids = str;
            Save();
        }
        /// <summary>
        /// Stores the soil mesh vertices as they are. LoadSoilData returns that same array for the
        /// tank to rebuild its ground.
        /// </summary>
        public void UpdateSoilData(Vector3[] vertices)
        {
            saveData.aquariumSaveData.SoilData = vertices;
            Save();
        }
        public Vector3[] LoadSoilData()
        {
            return saveData.aquariumSaveData.SoilData;
        }

        public void SaveAquariumObjectData(List<AquariumObject> objects)
        {
            saveData.aquariumSaveData.SetAquariumObjectSaveData(objects);
            Save();
        }
        public void SaveAquariumFishData(List<Fish> fishes)
        {
            saveData.aquariumSaveData.SetAquariumFishSaveData(fishes);
            Save();
        }
        /// <summary>
        /// An empty string, but not null, is replaced by "1", so a save without owned soil or wall
        /// ids starts with id 1.
        /// </summary>
        public AquariumSaveData LoadAquariumData()
        {
            if(saveData.aquariumSaveData != null)
            {
                if (saveData.aquariumSaveData.InventorySoilIds == "")
                {
                    saveData.aquariumSaveData.InventorySoilIds = "1";
                }
                if (saveData.aquariumSaveData.InventoryWallIds == "")
                {
                    saveData.aquariumSaveData.InventoryWallIds = "1";
                }
            }

            return saveData.aquariumSaveData;
        }
        /// <summary>
        /// Stores the big integer as decimal text, because JsonUtility cannot serialize BigInteger.
        /// It only changes memory until the next Save.
        /// </summary>
        public void SetPoint(System.Numerics.BigInteger point)
        {
            GetShopData().PlayerPoint = point.ToString();
        }

        /// <summary>
        /// Makes the id the current soil, adds it to the owned soil list, then saves. SetWall and
        /// SetHouse follow the same steps.
        /// </summary>
        public void SetSoil(int id)
        {
            saveData.aquariumSaveData.SoilId = id;
            saveData.aquariumSaveData.AddSoilSaveData(id);
            Save();
        }
        public void SetWall(int id)
        {
            saveData.aquariumSaveData.WallId = id;
            saveData.aquariumSaveData.AddWallSaveData(id);
            Save();
        }
        public void SetHouse(int id)
        {
            saveData.aquariumSaveData.HouseId = id;
            saveData.aquariumSaveData.AddHouseSaveData(id);
            Save();
        }

        /// <summary>
        /// Assumes the shop lists exist, for example after GetShopData. The change is written only
        /// on a later Save.
        /// </summary>
        public void LevelUpFish(int id, int level)
        {
            saveData.shopSaveData.FishLevelDataList.LevelUp(id, level);
        }

        /// <summary>
        /// Removes only this save file, not the snapshot images. Clearing loaded makes the next
        /// Load read preDate again.
        /// </summary>
        public void DeleteSave()
        {
            MMSaveLoadManager.DeleteSave(FileName + SaveFileExtension, FolderName);
            saveData = null;
            loaded = false;
        }
        /// <summary>
        /// SetMaxFishNum and SetTutorialFlag only change memory. The setters that follow also
        /// refresh the matching ScreenMenu button, so ScreenMenu.Instance must exist when they are
        /// called.
        /// </summary>
        public void SetMaxFishNum(int value)
        {
            saveData.aquariumSaveData.MaxFishNum = value;
        }
        public void SetPossibleLight(int value)
        {
            saveData.aquariumSaveData.PossibleChangeLight = value;
            ScreenMenu.Instance.SetLightButton();
        }
        public void SetMaxSaveFile(int value)
        {
            saveData.aquariumSaveData.MaxSaveFile = value;
            ScreenMenu.Instance.SetDataSaveButton();
        }
        public void SetAutoClick(int value)
        {
            saveData.aquariumSaveData.PossibleAutoClick = value;
            ScreenMenu.Instance.SetAutoButton();
        }
        public AchievementDataList GetAchievementDatas()
        {
            return saveData.achievementDataList;
        }

        public int GetTutorialFlag()
        {
            return saveData.aquariumSaveData.TutorialFlag;
        }

        public void SetTutorialFlag(int value)
        {
            saveData.aquariumSaveData.TutorialFlag = value;
        }

        /// <summary>
        /// Copies the current tank into temporary slot id and saves, returning the text
        /// SetTemporaryData gives. For ids of 10 or more nothing is copied and "" is returned.
        /// </summary>
        public string SetCurrentDataToTemporary(int id)
        {
            if (id < 10)
            {
                string str = LoadAquariumData().SetTemporaryData(id);
                Save();
                return str;
            }
            return "";

        }
        public void SetCurrentDataToTemporaryCustomName(int id, string name)
        {
            if (id < 10)
            {
                LoadAquariumData().SetTemporaryDataCustomName(id, name);
                Save();
            }
        }
        public string GetCurrentDataToTemporaryCustomName(int id)
        {
            if (id < 10)
            {
                return LoadAquariumData().GetTemporaryDataCustomName(id);
            }
            return "";
        }
        /// <summary>
        /// Restores slot id into the current aquarium data, has AquariumGameManager rebuild the
        /// scene from it, then saves. The reload must follow the restore or the scene would show
        /// the old tank.
        /// </summary>
        public void GetCurrentDataToTemporary(int id)
        {
            if (id < 10)
            {
                LoadAquariumData().GetTemporaryData(id);
                AquariumGameManager.Instance.Load();
                Save();
            }
        }

        /// <summary>
        /// Writes the bytes to Application.persistentDataPath plus "/SS/" plus FolderName. The
        /// folder is created on first use and an existing file of the same name is overwritten.
        /// </summary>
        public void SaveFileSprite(byte[] target,string fileName)
        {
            string persistentDataPath;
            string targetPath = "/SS/";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                persistentDataPath = Application.persistentDataPath + targetPath;
            }
            else
            {
                persistentDataPath = Application.persistentDataPath + targetPath;
            }
            persistentDataPath = persistentDataPath + FolderName + "/";
            if (!System.IO.Directory.Exists(persistentDataPath))
            {
                System.IO.Directory.CreateDirectory(persistentDataPath);
            }
            System.IO.File.WriteAllBytes(persistentDataPath + fileName,target);
        }
        /// <summary>
        /// A missing folder, missing file or any other exception gives null. LoadImage resizes the
        /// 0x0 texture to the image, and the sprite's pivot is its bottom-left corner.
        /// </summary>
        public Sprite LoadFileSprite(string fileName)
        {
            try
            {
                string persistentDataPath;
                string targetPath = "/SS/";
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    persistentDataPath = Application.persistentDataPath + targetPath;
                }
                else
                {
                    persistentDataPath = Application.persistentDataPath + targetPath;
                }
                persistentDataPath = persistentDataPath + FolderName + "/";
                if (!System.IO.Directory.Exists(persistentDataPath))
                {
                    return null;
                }
                byte[] fileData = File.ReadAllBytes(persistentDataPath + fileName);
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(fileData);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
            catch(Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Deletes every PNG in the snapshot folder that no temporary slot claims. A slot's file is
        /// "ss" plus its name with "/", spaces and ":" removed, so "Tank A:1" keeps "ssTankA1.png".
        /// </summary>
        public void SpriteRefresh()
        {
            string persistentDataPath;
            string targetPath = "/SS/";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                persistentDataPath = Application.persistentDataPath + targetPath;
            }
            else
            {
                persistentDataPath = Application.persistentDataPath + targetPath;
            }
            persistentDataPath = persistentDataPath + FolderName + "/";
            if (!System.IO.Directory.Exists(persistentDataPath))
            {
                return;
            }
            List<TemporarySetData> list = MMPersistentSingleton<SaveDataManager>.Instance.LoadAquariumData().temporarySetDatas;
            List<string> nl = new List<string>();
            foreach (TemporarySetData data in list)
            {
                string n = data.Name;
                n = n.Replace("/", "");
                n = n.Replace(" ", "");
                n = n.Replace(":", "");
                nl.Add("ss" + n + ".png");
            }
            var dir = new DirectoryInfo(persistentDataPath);
            var fileInfos = dir.GetFiles("*.png");
            foreach (var fileInfo in fileInfos)
            {
                if(!nl.Contains(fileInfo.Name))
                {
                    fileInfo.Delete();
                }
            }
        }
        /// <summary>
        /// Assumes setting data exists, since the flag is written without a null check. The change
        /// is saved at once, as it is for CamY.
        /// </summary>
        public void SetCameraXReverse(bool on)
        {
            saveData.settingSaveData.settingData.CamX = on;
            Save();
        }
        public void SetCameraYReverse(bool on)
        {
            saveData.settingSaveData.settingData.CamY = on;
            Save();
        }
    }
}
