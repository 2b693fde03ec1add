/*
 * Holds the save data for the aquarium and the settings, in classes that Unity's JsonUtility can
 * serialize. AquariumSaveData keeps its fish and decoration records as JSON strings, built by the
 * Set methods and read back by the Get methods. It also keeps numbered snapshot slots:
 * SetTemporaryData copies the live scene from the fish and object containers into a slot, and
 * GetTemporaryData copies a slot back into the main fields. Further list classes track fish
 * levels, opened shop products and stat values sent to SimpleSteamManager. SettingManager keeps
 * one SettingData alive across scenes.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Main save record; its inventory id fields hold comma-separated ids.
/// </summary>
[System.Serializable]
public class AquariumSaveData{
    public string ObjectIds;
    public string MachoIds;
    public Vector3[] SoilData;
    public int SoilId;
    public int WallId;
    public int HouseId;
    public string InventorySoilIds;
    public string InventoryWallIds;
    public string InventoryHouseIds;

    public int MaxFishNum;
    public int PossibleChangeLight;
    public int PossibleAutoClick;

    public float LightR;
    public float LightG;
    public float LightB;
    public float LightIntensity;
    public float WallColorR;
    public float WallColorG;
    public float WallColorB;
    public int TutorialFlag;
    public int MaxSaveFile;

    /// <summary>
    /// Snapshot slots, looked up by their id field; an id is not expected to appear twice.
    /// </summary>
    [SerializeField] public List<TemporarySetData> temporarySetDatas = new List<TemporarySetData>();
    /// <summary>
    /// Each inventory starts with id 1 and the selected soil, wall and house are id 1. The light
    /// starts at white with intensity 1. SoilData stays null until a snapshot is restored.
    /// </summary>
    public AquariumSaveData(){
        ObjectIds = "";
        MachoIds = "";
        SoilData = null;
        SoilId = 1;
        WallId = 1;
        HouseId = 1;
        InventorySoilIds = "1";
        InventoryWallIds = "1";
        InventoryHouseIds = "1";

        LightR = 1;
        LightG = 1;
        LightB = 1;
        LightIntensity = 1;

        MaxFishNum = 0;
        MaxSaveFile = 0;
        PossibleChangeLight = 0;
        PossibleAutoClick = 0;
        TutorialFlag = 0;

        temporarySetDatas = new List<TemporarySetData>();

        WallColorR = 0.1f;
        WallColorG = 0.4f;
        WallColorB = 1.0f;
    }

    /// <summary>
    /// Splits the text on commas and parses each piece, so "1,3" gives [1, 3]. A null or empty
    /// field gives an empty list, and a piece that is not a whole number makes int.Parse throw a
    /// FormatException.
    /// </summary>
    public List<int> GetObjectSaveData(){
        List<int> list = new List<int>();
        if ((ObjectIds != null) && (ObjectIds != "")){
            foreach(var id in ObjectIds.Split(',')){
                list.Add(int.Parse(id));
            }
        }
        return list;
    }
    public List<int> GetMachoSaveData(){
        List<int> list = new List<int>();
        if ((MachoIds != null) && (MachoIds != "")){
            foreach(var id in MachoIds.Split(',')){
                list.Add(int.Parse(id));
            }
        }
        return list;
    }
    /// <summary>
    /// Parses the soil inventory the same way; the default "1" gives [1].
    /// </summary>
    public List<int> GetInventorySoilSaveData(){
        List<int> list = new List<int>();
        if ((InventorySoilIds != null) && (InventorySoilIds != "")){
            foreach(var id in InventorySoilIds.Split(',')){
                list.Add(int.Parse(id));
            }
        }
        return list;
    }
    public List<int> GetInventoryWallSaveData(){
        List<int> list = new List<int>();
        if ((InventoryWallIds != null) && (InventoryWallIds != "")){
            foreach(var id in InventoryWallIds.Split(',')){
                list.Add(int.Parse(id));
            }
        }
        return list;
    }
    public List<int> GetInventoryHouseSaveData(){
        List<int> list = new List<int>();
        if ((InventoryHouseIds != null) && (InventoryHouseIds != "")){
            foreach(var id in InventoryHouseIds.Split(',')){
                list.Add(int.Parse(id));
            }
        }
        return list;
    }

    /// <summary>
    /// Reads ObjectIds as JSON, in the form written by SetAquariumObjectSaveData.
    /// </summary>
    public AquariumObjectSaveDataList GetAquariumObjectSaveData(){
        return JsonUtility.FromJson<AquariumObjectSaveDataList>(ObjectIds);
    }
    /// <summary>
    /// Rebuilds ObjectIds from the given objects, replacing what was there. It stores rotation,
    /// position, data id, size and name, and gives each object a GUID if it lacks one.
    /// </summary>
    public void SetAquariumObjectSaveData(List<AquariumObject> objects){
        AquariumObjectSaveDataList list = new AquariumObjectSaveDataList();
        foreach (AquariumObject obj in objects){
            // JsonUtility cannot serialize a bare list, so the records go into the wrapper's list
            // field.
            list.aquariumObjectSaveDatas.Add(new AquariumObjectSaveData(){
                angle = obj.GetRot(),
                position = obj.GetPos(),
                id = obj.GetData().id,
                sizePer = obj.GetSize(),
                name = obj.GetName(),
                uniqueId = GenerateGUID(1, obj.GetGuid()),
            });
        }
        ObjectIds = JsonUtility.ToJson(list);
    }
    public AquariumMachoSaveDataList GetAquariumMachoSaveData(){
        return JsonUtility.FromJson<AquariumMachoSaveDataList>(MachoIds);
    }
        /// <summary>
        /// Works like SetAquariumObjectSaveData but writes id, exp, GUID and name for each fish
        /// into MachoIds.
        /// </summary>
        public void SetAquariumFishSaveData(List<Fish> fishes){
        AquariumMachoSaveDataList list = new AquariumMachoSaveDataList();
        foreach (Fish fish in fishes){
            list.aquariumMachoSaveDatas.Add(new AquariumMachoSaveData(){
                id = fish.data.Id,
                exp = fish.exp,
                uniqueId = GenerateGUID(1, fish.guid),
                name = fish.Name,
            });
        }
        MachoIds = JsonUtility.ToJson(list);
    }

    
    /// <summary>
    /// Parses the current inventory first and appends ",id" only when the id is absent. For
    /// example, adding 4 to "1" gives "1,4", and adding 4 again changes nothing.
    /// </summary>
    public void AddWallSaveData(int add){
        foreach(int num in GetInventoryWallSaveData()){
            if (num == add) return;
        }
        InventoryWallIds = InventoryWallIds + "," + add.ToString();
    }
    public void AddHouseSaveData(int add){
        foreach(int num in GetInventoryHouseSaveData()){
            if (num == add) return;
        }
        InventoryHouseIds = InventoryHouseIds + "," + add.ToString();
    }
    public void AddSoilSaveData(int add){
        foreach(int num in GetInventorySoilSaveData()){
            if (num == add) return;
        }
        InventorySoilIds = InventorySoilIds + "," + add.ToString();
    }

    /// <summary>
    /// Keeps an existing non-empty text so a saved item keeps its identity across saves. Empty text
    /// gets a new GUID in "N" format, which is 32 hex digits with no hyphens. The category argument
    /// does not affect the result.
    /// </summary>
    public string GenerateGUID(int category, string guidText){
        if (guidText != ""){
            return guidText;
        }
        
        guidText = System.Guid.NewGuid().ToString("N");

        return guidText;
    }

    public void SetLight(float r, float g, float b, float intensity){
        LightR = r;
        LightG = g;
        LightB = b;
        LightIntensity = intensity;
    }
    /// <summary>
    /// Does nothing if no slot has this id.
    /// </summary>
    public void SetTemporaryDataCustomName(int id, string name){
        if (temporarySetDatas.Exists(a => a.id == id)){
            temporarySetDatas.Find(a => a.id == id).CustomName = name;
        }
    }
    /// <summary>
    /// Returns an empty string when no slot has this id.
    /// </summary>
    public string GetTemporaryDataCustomName(int id){
        if (temporarySetDatas.Exists(a => a.id == id)){
            return temporarySetDatas.Find(a => a.id == id).CustomName;
        }
        return "";
    }
    /// <summary>
    /// Captures the current scene into slot id and returns the new slot name. The fish and object
    /// lists come from the FishContainer and ObjectContainer singletons, not from this record's
    /// JSON fields, so those singletons and the soil object must already exist.
    /// </summary>
    public string SetTemporaryData(int id){
        if (temporarySetDatas == null){
            temporarySetDatas = new List<TemporarySetData>();
        }

        TemporarySetData temporarySetData = new TemporarySetData();

        // Reusing the existing slot object keeps its CustomName, because only the fields below are
        // overwritten.
        if (temporarySetDatas.Exists(a => a.id == id)){
            temporarySetData = temporarySetDatas.Find(a => a.id == id);
        }

        temporarySetData.id = id;
        AquariumMachoSaveDataList list = new AquariumMachoSaveDataList();
        foreach (Fish fish in MMSingleton<FishContainer>.Instance.Fishes){
            list.aquariumMachoSaveDatas.Add(new AquariumMachoSaveData(){
                id = fish.data.Id,
                exp = fish.exp,
                uniqueId = GenerateGUID(1, fish.guid),
                name = fish.Name,
            });
        }
        temporarySetData.MachoIds = JsonUtility.ToJson(list);

        AquariumObjectSaveDataList list2 = new AquariumObjectSaveDataList();
        foreach (AquariumObject obj in MMSingleton<ObjectContainer>.Instance.aquariumObjects){
            list2.aquariumObjectSaveDatas.Add(new AquariumObjectSaveData(){
                angle = obj.GetRot(),
                position = obj.GetPos(),
                id = obj.GetData().id,
                sizePer = obj.GetSize(),
                name = obj.GetName(),
                uniqueId = GenerateGUID(1, obj.GetGuid()),
            });
        }
        temporarySetData.ObjectIds = JsonUtility.ToJson(list2);
        // The soil shape is saved as the vertex array from the soil object's MeshEdit component.
        temporarySetData.SoilData = MMSingleton<ObjectContainer>.Instance.soilObject.GetComponent<MeshEdit>().GetVertices();

        // Selected ids and light come from this record's current values, and wall color is not
        // part of a snapshot.
        temporarySetData.SoilId = SoilId;
        temporarySetData.WallId = WallId;
        temporarySetData.HouseId = HouseId;

        temporarySetData.LightR = LightR;
        temporarySetData.LightG = LightG;
        temporarySetData.LightB = LightB;
        temporarySetData.LightIntensity = LightIntensity;

        // The slot name is the current local date and time in the default culture format.
        temporarySetData.Name = System.DateTime.Now.ToString();

        // An existing slot is replaced in place so its list position is kept; a new id is added at
        // the end.
        if (temporarySetDatas.Exists(a => a.id == id)){
            temporarySetDatas[temporarySetDatas.FindIndex(a => a.id == id)] = temporarySetData;
        }else{
            temporarySetDatas.Add(temporarySetData);
        }

        return temporarySetData.Name;
    }
    /// <summary>
    /// Copies slot id back into this record's fields and leaves an unknown id without effect. It
    /// does not change the scene itself, and CustomName stays in the slot.
    /// </summary>
    public void GetTemporaryData(int id){
        if (temporarySetDatas == null){
            temporarySetDatas = new List<TemporarySetData>();
            return;
        }

        if (temporarySetDatas.Exists(a => a.id == id)){
            TemporarySetData temporarySetData = temporarySetDatas.Find(a => a.id == id);

            ObjectIds = temporarySetData.ObjectIds;
            MachoIds = temporarySetData.MachoIds;
            SoilData = temporarySetData.SoilData;
            SoilId = temporarySetData.SoilId;
            WallId = temporarySetData.WallId;
            HouseId = temporarySetData.HouseId;

            LightR = temporarySetData.LightR;
            LightG = temporarySetData.LightG;
            LightB = temporarySetData.LightB;
            LightIntensity = temporarySetData.LightIntensity;
        }
    }
    public void SetWallColor(float r, float g, float b){
        WallColorR = r;
        WallColorG = g;
        WallColorB = b;
    }
}

/// <summary>
/// One snapshot slot; its fields match the matching AquariumSaveData fields.
/// </summary>
[System.Serializable]
public class TemporarySetData{
    public int id;
    public string ObjectIds;
    public string MachoIds;
    public Vector3[] SoilData;
    public int SoilId;
    public int WallId;
    public int HouseId;
    public float LightR;
    public float LightG;
    public float LightB;
    public float LightIntensity;

    public string Name = "";
    public string CustomName = "";
}

[System.Serializable]
public class AquariumObjectSaveData{
    public int id;
    public string uniqueId;
    public Vector3 position;
    public Vector3 angle;
    public float sizePer;
    public string name;
}
/// <summary>
/// Wrapper so that JsonUtility can write the object list as one JSON object.
/// </summary>
[System.Serializable]
public class AquariumObjectSaveDataList{
    public List<AquariumObjectSaveData> aquariumObjectSaveDatas;
    public AquariumObjectSaveDataList(){
        aquariumObjectSaveDatas = new List<AquariumObjectSaveData>();
    }
}

[System.Serializable]
public class AquariumMachoSaveData{
    public int id;
    public string uniqueId;
    public float exp;
    public string name;
}
/// <summary>
/// Wrapper for the fish list, for the same JsonUtility reason.
/// </summary>
[System.Serializable]
public class AquariumMachoSaveDataList{
    public List<AquariumMachoSaveData> aquariumMachoSaveDatas;
    public AquariumMachoSaveDataList(){
        aquariumMachoSaveDatas = new List<AquariumMachoSaveData>();
    }
}

[System.Serializable]
public class FishLevelData {
    /// <summary>
    /// おさかな図鑑で＋されたLV
    /// </summary>
    public int Level;

    /// <summary>
    /// さかなのid
    /// </summary>
    public int Id;
}

[System.Serializable]
public class FishLevelDataList {
    /// <summary>
    /// A new list starts with fish id 1 at level 0; the constructor replaces the field
    /// initializer's empty list.
    /// </summary>
    public FishLevelDataList() {
        fishLevelDatas = new List<FishLevelData> { new FishLevelData { Id=1, Level=0} };
    }


    public List<FishLevelData> fishLevelDatas = new List<FishLevelData>();



    /// <summary>
    /// 魚のレベル情報取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public FishLevelData GetData(int id) {
        if (fishLevelDatas.Exists(x => x.Id == id)) {
            return fishLevelDatas.Find(a => a.Id == id);
        }
        return null;
    }

    /// <summary>
    /// 魚レベルの上昇
    /// </summary>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public void LevelUp(int id, int level) {
        // Assigns the given level and does not add to the old one; an unknown id gets a new entry.
        if (fishLevelDatas.Exists(x => x.Id == id)) {
            fishLevelDatas.Find(a => a.Id == id).Level = level;
            return;
        }
        fishLevelDatas.Add(new FishLevelData { Id = id, Level = level }); ;
    }
}

[System.Serializable]
public class ShopProductGetData {

    /// <summary>
    /// 開放した商品id
    /// </summary>
    public int productId;
}

[System.Serializable]
public class ShopProductGetDataList {
    /// <summary>
    /// A new list starts with these four product ids already opened.
    /// </summary>
    public ShopProductGetDataList() {
        shopProductGetDatas = new List<ShopProductGetData> {
            new ShopProductGetData { productId=101 },
            new ShopProductGetData { productId=6001 },
            new ShopProductGetData { productId=3001 },
            new ShopProductGetData { productId=1001 },
        };
    }


    public List<ShopProductGetData> shopProductGetDatas = new List<ShopProductGetData>();


    /// <summary>
    /// 商品id情報取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ShopProductGetData GetData(int id) {
        if (shopProductGetDatas.Exists(x => x.productId == id)) {
            return shopProductGetDatas.Find(a => a.productId == id);
        }
        return null;
    }

    /// <summary>
    /// 商品id情報追加
    /// </summary>
    /// <param name="id"></param>
    public void AddData(int id) {
        // Adds an id only once, so repeated calls change nothing.
        if (!shopProductGetDatas.Exists(x => x.productId == id)) {
            shopProductGetDatas.Add(new ShopProductGetData {productId = id}); ;
        }
    }
}

[System.Serializable]
public class AchievementData{
    public string name="";
    public int value;
}

[System.Serializable]
public class AchievementDataList{

    /// <summary>
    /// Stat values are matched by the enum name from ToString.
    /// </summary>
    private const int max = int.MaxValue;

    public List<AchievementData> achievementDatas = new List<AchievementData>();

    public void CheckSteamAchievement()
    {
    }

    /// <summary>
    /// StateのAddを同時に行う途中で使うからAddする
    /// </summary>
    /// <param name="statsName"></param>
    /// <param name="value"></param>
    public void AddSteamAchievement(SimpleSteamManager.StatsName statsName, int value)
    {
        if (achievementDatas == null)
        {
            achievementDatas = new List<AchievementData>();
        }

        if (!achievementDatas.Exists(a => a.name == statsName.ToString()))
        {
            achievementDatas.Add(new AchievementData { name = statsName.ToString(), value = value });
        }
        else
        {
            achievementDatas.Find(a => a.name == statsName.ToString()).value += value;
        }
        // The stat is sent every time, even when the local value did not change.
        MMPersistentSingleton<SimpleSteamManager>.Instance.SetStat(statsName, achievementDatas.Find(a => a.name == statsName.ToString()).value);
    }

    /// <summary>
    /// Steam側がこっちのデータを上書きしないのが正解なんだろうけど
    /// こっちから高い記録を送る分にはシステム上は困らないのでStateを送るのはこれを使う
    /// </summary>
    /// <param name="statsName"></param>
    /// <param name="value"></param>
    public void SetSteamAchievement(SimpleSteamManager.StatsName statsName, int value)
    {
        if (achievementDatas == null)
        {
            achievementDatas = new List<AchievementData>();
        }

        if (!achievementDatas.Exists(a => a.name == statsName.ToString()))
        {
            achievementDatas.Add(new AchievementData { name = statsName.ToString(), value = value });
        }
        else if (achievementDatas.Find(a => a.name == statsName.ToString()).value < value)
        {
            achievementDatas.Find(a => a.name == statsName.ToString()).value = value;
        }
        MMPersistentSingleton<SimpleSteamManager>.Instance.SetStat(statsName, achievementDatas.Find(a => a.name == statsName.ToString()).value);
        Debug.Log("STATS < "+ statsName.ToString() + "> " +achievementDatas.Find(a => a.name == statsName.ToString()).value.ToString());
    }


}

[System.Serializable]
public class SettingData
{
    public float BGM;
    public float SE;
    public float MASTER;
    public float SFX;
    public string LOCAL = "";
    public bool LiveMode = true;
    public bool CamX;
    public bool CamY;
    public string SaveName = "";
    public string SaveResolution = "";

    /// <summary>
    /// Each volume starts at 0.5, the camera flags start off, and the name and resolution strings
    /// start empty.
    /// </summary>
    public SettingData()
    {
        BGM = 0.5f;
        SE = 0.5f;
        MASTER = 0.5f;
        SFX = 0.5f;
        LOCAL = "";
        LiveMode = true;
        SaveName = "";
        SaveResolution = "";
        CamX = false;
        CamY = false;
    }

    /// <summary>
    /// Returns the five numbers stored in SaveResolution. An empty or null value is first set to
    /// "1920,1080, 0, 60, 0"; int.Parse allows the spaces, so this gives [1920, 1080, 0, 60, 0]. A
    /// piece that is not a number makes int.Parse throw.
    /// </summary>
    public List<int> GetResolution()
    {
        if (SaveResolution == null || SaveResolution == "")
        {
            SaveResolution = "1920,1080, 0, 60, 0";
        }
        List<string> list = SaveResolution.Split(",").ToList();
        List<int> intList = new List<int>();
        foreach (string str in list)
        {
            intList.Add(int.Parse(str));
        }
        // Any count other than five resets the string to the default, and the recursive call then
        // parses it.
        if (intList.Count != 5)
        {
            SaveResolution = "";
            return GetResolution();
        }
        return intList;
    }

    /// <summary>
    /// Joins the values with commas and no spaces, so [1280, 720, 1, 60, 0] becomes
    /// "1280,720,1,60,0". An empty list stores an empty string, which GetResolution later turns
    /// into the default.
    /// </summary>
    public void SetResolution(List<int> res)
    {
        string saveData = "";
        foreach (var data in res)
        {
            if (saveData != "")
                saveData += ",";
            saveData += data.ToString();
        }
        SaveResolution = saveData;
    }
}


/// <summary>
/// 設定に関するデータを外部始動時でもdontdestroy
/// </summary>
public class SettingManager : MMPersistentSingleton<SettingManager> {
    /// <summary>
    /// Only SetData and Awake assign this, so it cannot be replaced from outside with null.
    /// </summary>
    public SettingData SettingData { get; private set; }

    /// <summary>
    /// A null argument is ignored and the current settings stay.
    /// </summary>
    public void SetData(SettingData settingData)
    {
        if (settingData == null)
            return;
        SettingData = settingData;
    }

    /// <summary>
    /// Awake sets defaults after the base singleton setup, so SetData calls made after Awake are
    /// the ones that last.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SettingData = new SettingData();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
