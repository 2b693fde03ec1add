/*
 * Asset holding one shop entry's settings; Price is a decimal string so it can exceed long, and
 * GetPrice parses it to BigInteger.
 */
using System.Numerics;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopData", menuName = "CreateData/Shop")]
public class ShopData : ScriptableObject
{
    public int Id;
    public int Category;
    public int Type;
    public int ContentId;
    public string Price;
    public string Name;
    public float CalcValue;
    public float CalcPow;
    public Sprite sprite;

    public BigInteger GetPrice()
    {
        return BigInteger.Parse(Price);
    }
}
