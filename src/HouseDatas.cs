using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

public class HouseDatas : MMPersistentSingleton<HouseDatas>
{
    public List<HouseData> houseDatas = new();
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public HouseData GetData(int id)
    {
        return houseDatas.Find(a => a.Id == id);

    }
}
