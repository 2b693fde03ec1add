/*
 * Shows a plane just in front of the camera whenever the camera's near point is inside this box,
 * optionally flipping the mesh so it renders from inside.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class ClickerPointBoxController : MonoBehaviour
{
    Bounds bounds;
    public Vector3 size;
    public bool reverse;
    public GameObject plane;
    // Start is called before the first frame update
    void Start()
    {
        if (reverse)
        {
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            // Reversing the triangle order flips the face winding, so the faces are visible from
            // inside the box.
            mesh.triangles = mesh.triangles.Reverse().ToArray();
        }
        BoxCollider col = GetComponent<BoxCollider>();
        // The world-space bounds are captured once, so later moves of the box are not reflected.
        bounds = col.bounds;

    }

    // Update is called once per frame
    void Update()
    {
        float dist = Mathf.Clamp(MMSingleton<AquariumGameManager>.Instance.catchObj.GetZoomValue() + 1.5f,0.5f,1);
        
        // The tested point is 0.4 units along the camera's view; the plane is placed there and
        // turned to face the camera.
        if (bounds.Contains(Camera.main.transform.position + Camera.main.transform.forward * 0.4f))
        {
            plane.SetActive(true);
            plane.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 0.4f;
            plane.transform.LookAt(Camera.main.transform);
        }
        else
        {
            plane.SetActive(false);
        }
    }
}
