/*
 * Asset describing one placeable aquarium object: its id, name, default scale and the
 * AquariumObject it refers to.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AquariumObjData", menuName = "CreateData/AquariumObj")]
public class AquariumObjData : ScriptableObject
{
    public int id;
    public string Name;
    public float DefaultScale = 1;
    public AquariumObject aquariumObject;
}
