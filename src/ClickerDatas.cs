/*
 * ScriptableObject definitions for clicker upgrades, plus a persistent singleton that holds lists
 * of the upgrade and limit assets. Add and Price values are stored as decimal strings and parsed
 * to BigInteger when read, so values beyond the int range can be entered in the inspector.
 * BigInteger.Parse throws if the text is not a number. ClickerManager looks up entries in these
 * lists by Id.
 */
using System.Collections.Generic;
using System.Numerics;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

[CreateAssetMenu(fileName = "AutoClickerData", menuName = "CreateData/AutoClicker")]
public class AutoClickerData : ScriptableObject
{
    public int Id;
    public int Value;
}

[CreateAssetMenu(fileName = "AutoPointData", menuName = "CreateData/AutoPoint")]
public class AutoPointData : ScriptableObject
{
    public int Id;
    public string Add;
    public string Price;


    public BigInteger GetAdd()
    {
        return BigInteger.Parse(Add);
    }

    public BigInteger GetPrice()
    {
        return BigInteger.Parse(Price);
    }

}

[CreateAssetMenu(fileName = "AutoSpeedData", menuName = "CreateData/AutoSpeed")]
public class AutoSpeedData : ScriptableObject
{
    public int Id;
    public float Speed;
    public string Price;

    public BigInteger GetPrice()
    {
        return BigInteger.Parse(Price);
    }
}

/// <summary>
/// The lists are filled in the inspector, and the class keeps no other state.
/// </summary>
public class ClickerDatas : MMPersistentSingleton<ClickerDatas>
{

    public List<AutoPointData> AutoPointDatas;
    public List<ClickPointData> ClickPointDatas;
    public List<AutoSpeedData> AutoSpeedDatas;
    public List<MaxFishNumData> MaxFishNumDatas;
    public List<MaxSaveFileData> MaxSaveFileDatas;
    public List<PossibleLightData> PossibleLightDatas;
    public List<AutoClickerData> AutoClickerDatas;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
