/*
 * Shop data for click power, with Add and Price stored as decimal strings and parsed to BigInteger
 * on each call.
 */
using System.Numerics;
using UnityEngine;

[CreateAssetMenu(fileName = "ClickPointData", menuName = "CreateData/ClickPoint")]
public class ClickPointData : ScriptableObject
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
