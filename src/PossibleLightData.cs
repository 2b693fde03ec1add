/*
 * Editor-created asset pairing an integer Id with an integer Value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PossibleLightData", menuName = "CreateData/PossibleLight")]
public class PossibleLightData : ScriptableObject
{
    public int Id;
    public int Value;
}
