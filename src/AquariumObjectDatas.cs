/*
 * A persistent singleton listing the object data assets; GetData returns the first one with the
 * id, or null if none has it.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class AquariumObjectDatas : MMPersistentSingleton<AquariumObjectDatas>
{
    public List<AquariumObjData> Datas = new List<AquariumObjData>();

    public AquariumObjData GetData(int id)
    {
        return Datas.Find(a => a.id == id);
    }
}
