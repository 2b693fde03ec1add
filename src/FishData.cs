/*
 * Asset describing one fish species: its prefab and spawn scale, collider box size, power values,
 * flocking parameters, a motion list and Japanese and English text. GetName and GetDescription
 * pick the text by the current locale.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds a menu entry that creates these assets in the editor.
/// </summary>
[CreateAssetMenu(fileName = "FishData", menuName = "CreateData/Fish")]
public class FishData : ScriptableObject
{
    public int Id;
    public string Name;
    public string Name_en;
    public string Description;
    public string Description_en;
    public GameObject prefab;
    public Vector3 adjustment;
    /// <summary>
    /// Default box collider size, used unless the asset overrides it.
    /// </summary>
    public Vector3 BoxCol = new Vector3(0.61f, 0.53f, 1.88f);
    public int Rate = 1;
    public int animationFlag;
    public float DefaultScale = 0.1f;
    public Sprite CollectPicture;
    public Sprite SmallCollectPicture;
    public bool BoxFlag;
    public bool alwaysRagdoll;

    /// <summary>
    /// Kept as strings rather than numeric fields.
    /// </summary>
    public string Power = "1";
    public string AutoPower = "1";
    public float CalcValue = 1;
    public float CalcPow = 1;


    #region AI

    // 初速度
    public float initSpeed = 2f;

    // 最低速度
    public float minSpeed = 2f;

    // 最高速度
    public float maxSpeed = 5f;

    // 群れの判定をするための範囲
    public float neighborDistance = 1.0f;

    // 群れの判定をするための視野
    public float neighborFov = 90;

    // 分離の影響の強さ
    public float separationWeight = 5.0f;

    // 壁を判定する距離
    public float wallDistance = 3.0f;

    // 壁を避ける力
    public float wallWeight = 1.0f;

    // 整列の影響の強さ
    public float alignmentWeight = 2f;

    // 結合の影響の強さ
    public float cohesionWeight = 3f;

    #endregion

    #region Motion
    /// <summary>
    /// Serializable so each entry of motionDatas can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class MotionData
    {
        public int Motion;
        public float Time;
        public float Rate;
        public int Pattern;
        public bool Priority;
    }

    [SerializeField]
    public List<MotionData> motionDatas = new List<MotionData>();

    #endregion

    public string GetName()
    {
        string str = Name;
        // Picks the text by the string form of the selected locale's Formatter.
        switch (UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Formatter.ToString())
        {
            case "ja":
                str = Name;
                break;
            case "en":
                str = Name_en;
                break;
            // Both Chinese locales keep the initial Name value, which is the Japanese text.
            case "zh-TW":
                break;
            case "zh-CN":
                break;
            default:
                str = Name;
                break;
        }
        return str;
    }
    public string GetDescription()
    {
        string str = Description;
        switch (UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale.Formatter.ToString())
        {
            case "ja":
                str = Description;
                break;
            case "en":
                str = Description_en;
                break;
            // As in GetName, the Chinese locales fall back to the Japanese Description.
            case "zh-TW":
                break;
            case "zh-CN":
                break;
            default:
                str = Description;
                break;
        }
        return str;
    }
}
