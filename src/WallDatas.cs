/*
 * Persistent singleton that holds every wall asset; GetData returns the first entry whose Id
 * matches, or null when none does.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class WallDatas : MMPersistentSingleton<WallDatas>
{
    public List<WallData> wallDatas = new List<WallData>();

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public WallData GetData(int id)
    {
        var data = wallDatas.Find((a) => a.Id == id);

        return data;
    }
}
