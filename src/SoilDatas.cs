/*
 * Persistent singleton that holds every soil asset; GetData returns the first entry whose Id
 * matches, or null when none does.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class SoilDatas : MMPersistentSingleton<SoilDatas>
{
    public List<SoilData> soilDatas = new List<SoilData>();

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public SoilData GetData(int id)
    {
        var data = soilDatas.Find((a) => a.Id == id);

        return data;
    }
}
