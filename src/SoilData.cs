/*
 * Asset for one soil type: its id, names and descriptions with English variants, and its material.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SoilData", menuName = "CreateData/Soil")]
public class SoilData : ScriptableObject
{
    public int Id;
    public string Name;
    public string Name_en;
    public string Description;
    public string Description_en;
    public Material material;
}
