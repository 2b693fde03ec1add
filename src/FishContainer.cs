/*
 * Spawns, tracks and removes the fish in the aquarium. Each spawn goes through GenerateObject,
 * which looks up a FishData by id, instantiates its prefab under AquariumArea at a random nearby
 * pose, gives it an id no other fish holds and adds it to Fishes. LoadFishesFromSaveData rebuilds
 * that list from save data. Totals, the capacity check and proximity queries all read the same
 * Fishes list.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FishContainer : MMSingleton<FishContainer>
{
    /// <summary>
    /// Registry of live fish. GenerateObject adds to it, and DeleteObj, DeleteAllObj and
    /// LoadFishesFromSaveData remove from it.
    /// </summary>
    public List<Fish> Fishes = new List<Fish>();

    public Transform AquariumTF;
    /// <summary>
    /// Parent transform that the id-based GenerateObject overload uses for every new fish.
    /// </summary>
    public Transform AquariumArea;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 生成オブジェクト
    /// </summary>
    public void GenerateObjectDebugButton(int id, string guid, string name)
    {
        GenerateObject(id, guid, name);
        // Pushes the new total into ClickerManager so the added fish's AutoPower counts straight
        // away.
        MMSingleton<ClickerManager>.Instance.SetPower(MMSingleton<FishContainer>.Instance.GetTotalAutoPower());
    }

    /// <summary>
    /// IDのデータから魚を生成する
    /// </summary>
    /// <returns></returns>
    public Fish GenerateObject(int id, string guid, string name)
    {
        // The id must match an entry in FishDatas.Datas, because the next overload reads
        // data.prefab.
        FishData data = MMPersistentSingleton<FishDatas>.Instance.GetData(id);
        return GenerateObject(data, AquariumArea, guid, name);
    }

    public Fish GenerateObject(FishData data, Transform parent, string guid, string name)
    {
        GameObject obj = GameObject.Instantiate(data.prefab);
        // The parent is set first, so the scale and position below are relative to the aquarium.
        obj.transform.parent = parent;
        obj.transform.localScale = Vector3.one * data.DefaultScale;
        // Each axis gets an offset of up to 0.2 either way, for example (0.1, -0.15, 0.05).
        obj.transform.localPosition = new Vector3(
            Random.Range(-0.2f, 0.2f),
            Random.Range(-0.2f, 0.2f),
            Random.Range(-0.2f, 0.2f));
        // Only the heading is random, so fish stay level.
        obj.transform.localEulerAngles = new Vector3(0, Random.Range(-180f, 180f), 0);
        Fish fish = obj.GetComponent<Fish>();

        //Guid作成
        if(guid == "")
        {
            // The "N" format gives 32 hex digits with no hyphens.
            guid = System.Guid.NewGuid().ToString("N");
        }
        // Draws new ids until none matches an existing fish, so a saved id that collides is
        // replaced rather than duplicated.
        while (true)
        {
            bool flag = true;
            foreach (var f in Fishes)
            {
                if(f.guid == guid)
                {
                    flag = false;
                    break;
                }
            }
            if (flag) break;
            else guid = System.Guid.NewGuid().ToString("N");
        }

        fish.Initialize(data, guid, name);
        Fishes.Add(fish);
        return fish;
    }

    public void LoadFishesFromSaveData(AquariumMachoSaveDataList aquariumFishSaveDataList)
    {
        if (aquariumFishSaveDataList != null
            && aquariumFishSaveDataList.aquariumMachoSaveDatas != null)
        {
            // Destroy takes effect at the end of the frame, so the list can be walked while
            // destroying and then cleared.
            foreach (var d in Fishes)
            {
                Destroy(d.gameObject);
                Destroy(d);
            }
            Fishes.Clear();
            for (int i = 0; i < aquariumFishSaveDataList.aquariumMachoSaveDatas.Count; i++)
            {
                var saveData = aquariumFishSaveDataList.aquariumMachoSaveDatas[i];

                int id = saveData.id;
                string guid = saveData.uniqueId;
                string name = saveData.name;
                // exp is set after Initialize so the saved value overrides whatever Initialize
                // set.
                GenerateObject(id, guid, name).exp = saveData.exp;
            }
        }
    }


    /// <summary>
    /// 特定のオブジェクト削除
    /// </summary>
    /// <param name="obj"></param>
    public void DeleteObj(Fish obj)
    {
        // A fish that is not in the list is ignored and not destroyed.
        if (Fishes.Contains(obj))
        {
            Fishes.Remove(obj);
            Destroy(obj.gameObject);
            Destroy(obj);
        }
    }

    /// <summary>
    /// 自動パワーの合計を取得
    /// </summary>
    public System.Numerics.BigInteger GetTotalAutoPower()
    {
        System.Numerics.BigInteger autoPower = 0;
        foreach (var f in Fishes)
        {
            // BigInteger keeps the sum from overflowing however large the fish powers grow.
            autoPower += f.AutoPower;
        }
        return autoPower;
    }

    public void RefreshData()
    {
        foreach (var f in Fishes)
        {
            f.RefreshData();
        }
    }

    /// <summary>
    /// まだ魚を追加できるか
    /// </summary>
    /// <returns></returns>
    public bool PossibleAddFish()
    {
        int maxFishNum = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.MaxFishNum;

        // Tiers 0 to 4 give caps of 5, 10, 20, 30 and 40. For example, at tier 2 with 19 fish the
        // result is true, and with 20 fish it is false. Any other tier refuses an addition.
        switch (maxFishNum)
        {
            case 0:
                return Fishes.Count < 5;
            case 1:
                return Fishes.Count < 10;
            case 2:
                return Fishes.Count < 20;
            case 3:
                return Fishes.Count < 30;
            case 4:
                return Fishes.Count < 40;
            default:
                return false;
        }
    }
    public int GetMaxFishNum()
    {
        int maxFishNum = MMPersistentSingleton<SaveDataManager>.Instance.GetData().aquariumSaveData.MaxFishNum;

        switch (maxFishNum)
        {
            case 0:
                return 5;
            case 1:
                return 10;
            case 2:
                return 20;
            case 3:
                return 30;
            case 4:
                return 40;
            default:
                // An unknown tier reports 5 here, while PossibleAddFish refuses any addition for
                // it.
                return 5;
        }
    }

    /// <summary>
    /// オブジェクトを削除
    /// </summary>
    /// <returns></returns>
    public void DeleteAllObj()
    {
        //オブジェクトを削除
        for (int i = 0; i < Fishes.Count; i++)
        {
            var obj = Fishes[i];
            Destroy(obj.gameObject);
            Destroy(obj);
        }
        Fishes.Clear();
    }

    /// <summary>
    /// すでにオブジェクトが存在するか
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool CheckInObject(int id)
    {
        // Matches on the species id, not the guid, so any fish of that species counts.
        return Fishes.Exists(a => a.data.Id == id);
    }

    /// <summary>
    /// 範囲内のオブジェクトを取得
    /// </summary>
    /// <returns></returns>
    public Fish GetNearObject(Vector3 pos, float distance)
    {
        // min starts at the search radius, so only fish strictly closer than distance qualify.
        // dist > 0 skips a fish sitting exactly at pos. For example, with a radius of 1 and fish
        // at 0, 0.4 and 0.7, the fish at 0.4 is returned.
        float min = distance;
        int num = -1;
        for (int i = 0; i < Fishes.Count; i++)
        {
            float dist = Vector3.Distance(Fishes[i].transform.position, pos);
            if (min > dist && dist > 0)
            {
                min = dist;
                num = i;
            }
        }
        // -1 means nothing was within range.
        if (num == -1) return null;
        return Fishes[num];
    }
}
