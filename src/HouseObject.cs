using UnityEngine.Rendering;
using UnityEngine;

public class HouseObject : MonoBehaviour
{
    public Volume volume;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
