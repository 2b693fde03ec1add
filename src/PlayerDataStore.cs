/*
 * Keeps the player's coins, score ranking and collected ids in memory. It loads them from
 * SaveDataManager at Start and pushes every change back through it. GetData hands out per-id Datas
 * records, created on first request and kept only in memory. AddRanking keeps the ranking ordered
 * best first and reports where a new result landed.
 */
using MoreMountains.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlayerDataStore : MMPersistentSingleton<PlayerDataStore>
{
    public class Datas
    {
        public string id;
        public string name;
        public int animId;

        public Datas()
        {
        }
        /// <summary>
        /// Only id, name and the animation value are stored; the other parameters are not used.
        /// </summary>
        public Datas(string _id, string _name, int _bid, int _sid, int _anim, int _accessory)
        {
            id = _id;
            name = _name;
            animId = _anim;
        }
    }
    

    List<Datas> datas = new List<Datas>();

    public int AnimId;
    public string Shape1;

    int coin;
    public int Coin { 
        get { return coin; } 
        set {  coin = value; } }

    public List<(int,int)> MyRanking = new List<(int, int)>();
    public List<int> MyCollect = new List<int>();

    void Start()
    {
        SaveDataManager.AllSaveData allSaveData = MMPersistentSingleton<SaveDataManager>.Instance.GetData();

        coin = allSaveData.Coin;

        MyRanking = allSaveData.rankingSaveData.GetSaveData();
        MyCollect = allSaveData.collectionSaveData.GetSaveData();
    }

    void Update()
    {   
    }

    public Datas GetData(string id)
    {
        // A record for an unknown id is created only when SaveDataManager exists and its data has
        // customize data; otherwise the result is null. A new record has only its id set.
        if (datas.Exists((a) => (a.id == id)) == false)
        {
            if (MMPersistentSingleton<SaveDataManager>.Instance == null) { return null; }
            if (MMPersistentSingleton<SaveDataManager>.Instance.GetData().customizeSaveData == null) { return null; }
            

            Datas data = new Datas();
            data.id = id;
            datas.Add(data);
            return data;
        }
        return datas.Find((a) => (a.id == id));
    }

    public void AddCoin(int add)
    {
        coin += add;
        MMPersistentSingleton<SaveDataManager>.Instance.UpdateCoin(coin);
    }

    public (List<(int, int)>,int) AddRanking(int point, int combo)
    {
        // Sorts descending by points and then by combo, so the scan below can stop at the first
        // entry that is worse.
        MyRanking.Sort((a,b) =>
        {
            int ret = (b.Item1 - a.Item1);
            if (ret == 0) { ret = (b.Item2 - a.Item2); }
            return ret;
        });

        int newRank = -1;
        // Example: with [(100,5),(80,3)], adding (80,4) stops at index 1 and is inserted there.
        // Adding an equal (80,3) finds no worse entry and is appended, so it gets the last index.
        for(int ite = 0; ite < MyRanking.Count; ite++)
        {
            if (MyRanking[ite].Item1 < point)
            {
                newRank = ite;
                break;
            }
            else if (MyRanking[ite].Item1 == point)
            {
                if (MyRanking[ite].Item2 < combo)
                {
                    newRank = ite;
                    break;
                }
            }
        }
        if (newRank == -1)
        {
            newRank = MyRanking.Count;
            MyRanking.Add((point, combo));
        }
        else
        {
            MyRanking.Insert(newRank, (point, combo));
        }

        MMPersistentSingleton<SaveDataManager>.Instance.UpdateRankingData(MyRanking);
        
        return (MyRanking, newRank);
    }

    public void AddCollect(int id)
    {
        if (MyCollect.Contains(id) == false)
        {
            MyCollect.Add(id);

            MMPersistentSingleton<SaveDataManager>.Instance.UpdateCollectData(MyCollect);
        }
    }
}
