/*
 * Asset for one wall type: its id, names and descriptions with English variants, and its material.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WallData", menuName = "CreateData/Wall")]
public class WallData : ScriptableObject
{
    public int Id;
    public string Name;
    public string Name_en;
    public string Description;
    public string Description_en;
    public Material material;
}
