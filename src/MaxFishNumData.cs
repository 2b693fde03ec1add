/*
 * Inspector assets that pair an Id with an integer limit; ClickerDatas holds lists of them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MaxFishNumData", menuName = "CreateData/MaxFishNum")]
public class MaxFishNumData : ScriptableObject
{
    public int Id;
    public int Value;
}

[CreateAssetMenu(fileName = "MaxSaveFileData", menuName = "CreateData/MaxSaveFile")]
public class MaxSaveFileData : ScriptableObject
{
    public int Id;
    public int Value;
}
