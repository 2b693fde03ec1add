using System.Collections.Generic;
using UnityEngine;

public class SimFish : MonoBehaviour
{
    // The fish swimming here: the active Fish below this object.
    public List<Fish> Fishes
    {
        get
        {
            return new List<Fish>(GetComponentsInChildren<Fish>());
        }
    }
}
