/*
 * Data asset pairing an id with a sky material, a gradient and four more sky materials.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HouseData", menuName = "CreateData/House")]
public class HouseData : ScriptableObject
{
    public int Id;
    public Material sky;
    public Gradient gradient;
    public Material sky1;
    public Material sky2;
    public Material sky3;
    public Material sky4;
}
