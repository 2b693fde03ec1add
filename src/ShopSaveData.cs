/*
 * Serializable shop progress. Counts and powers are stored as ints, the owned list and player
 * points as text, and fish levels and products as nested lists. Owned ids are kept as a
 * comma-joined string, and points as a decimal string that GetPlayerPoint parses into a
 * BigInteger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Numerics;

[Serializable]
public class ShopSaveData
{
    public string GetListText;
    public int GetClickPower;
    public int GetAutoPower;
    public int GetAutoSpeed;
    public string PlayerPoint;

    public FishLevelDataList FishLevelDataList;
    public ShopProductGetDataList ShopProductGetDataList;

    public ShopSaveData()
    {
        GetListText = "";
        PlayerPoint = "0";
        FishLevelDataList = new FishLevelDataList();
        ShopProductGetDataList = new ShopProductGetDataList();

    }

    /// <summary>
    /// Returns an empty list for null or empty text. "3,7,12" yields [3, 7, 12], and any
    /// non-numeric part makes int.Parse throw.
    /// </summary>
    public List<int> GetSaveData()
    {
        List<int> list = new List<int>();

        if (GetListText != null && GetListText != "")
        {
            var splited = GetListText.Split(',');
            foreach (string str in splited)
            {
                list.Add(int.Parse(str));
            }
        }

        return list;
    }

    public BigInteger GetPlayerPoint()
    {
        return BigInteger.Parse(PlayerPoint);
    }

    /// <summary>
    /// Sums every fish's Level, or returns 0 when there is no level list.
    /// </summary>
    public int GetAllLevel()
    {
        if (FishLevelDataList == null) { return 0; }
        int sum = 0;
        foreach(var data in FishLevelDataList.fishLevelDatas)
        {
            sum += data.Level;
        }
        Debug.Log("FISH_LEVEL_ALL "+sum.ToString());
        return sum;
    }
}
