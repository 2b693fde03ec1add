using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class FishDatas : MMPersistentSingleton<FishDatas>
{
    public List<FishData> Datas = new List<FishData>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public FishData GetData(int id)
    {
        return Datas.Find(a => a.Id == id);
    }
}
