/*
 * Serializable set of collected ids kept as one comma-joined string. GetSaveData splits it back
 * into ints, returns an empty list for null or empty text and throws on any non-numeric part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CollectionSaveData
{
    public string Ids;
    public CollectionSaveData()
    {
        Ids = "";
    }

    public List<int> GetSaveData()
    {
        List<int> list = new List<int>();

        if (Ids != null && Ids != "")
        {
            var splited = Ids.Split(',');
            foreach (string str in splited)
            {
                list.Add(int.Parse(str));
            }
        }

        return list;
    }
}
