/*
 * Spins the object about its local Y axis at SpinPower degrees per second.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
    public float SpinPower = 400;
    private void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
       transform.Rotate(0, SpinPower * Time.deltaTime, 0);
    }
}
