/*
 * Records the object's position and rotation at Start and restores both when C is pressed or
 * ResetCameraPosition is called. A call made before Start restores zeroed values.
 */
using UnityEngine;

public class CameraReset : MonoBehaviour
{
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    void Start()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            ResetCameraPosition();
        }
    }

    public void ResetCameraPosition()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
    }
}
