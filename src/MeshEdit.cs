/*
 * Lets the player sculpt a terrain mesh with the mouse while AquariumGameManager.editTerrain is
 * on. A ray from the cursor raises vertices near the hit with the left button and lowers them with
 * the right. Edit changes only vertices at or above the object's own height and keeps them between
 * that height and editMax above it. It then hands the edited mesh to the MeshCollider, so later
 * rays hit the new shape. GetVertices and UpdateVertices read and write the whole vertex array.
 */
using UnityEngine;
using MoreMountains.Tools;

public class MeshEdit : MonoBehaviour
{
    private MeshFilter meshFilter;
    private MeshCollider meshCollider;
    private MeshRenderer meshRenderer;
    public float editDistance = 2.0f;
    public float editPower = 0.1f;
    public float editMax = 0.35f;

    private void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshCollider = GetComponent<MeshCollider>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!MMSingleton<AquariumGameManager>.Instance.editTerrain)
        {
            return;
        }
        Ray target_ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Both checks cast the same ray up to 15 units against layer mask 256; holding both
        // buttons applies both edits in one frame.
        int layerMask = 256;

        RaycastHit target_hit;
        if (Physics.Raycast(target_ray, out target_hit, 15, layerMask))
        {
            if (Input.GetMouseButton(0))
            {
                Edit(target_hit.point, editPower);
            }
        }
        if (Physics.Raycast(target_ray, out target_hit, 15, layerMask))
        {
            if (Input.GetMouseButton(1))
            {
                Edit(target_hit.point, -editPower);
            }
        }
    }

    /// <summary>
    /// Vertices below the object's y are left alone. Within editDistance of the hit, each vertex
    /// rises by power × (editDistance − distance), strongest at the centre: editDistance 2, power
    /// 0.1 and distance 0.5 lift it by 0.15.
    /// </summary>
    private void Edit(Vector3 editPoint, float power)
    {
        Vector3[] vertices = meshFilter.mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertexWorldPos = transform.TransformPoint(vertices[i]);
            if (vertexWorldPos.y < transform.position.y)
            {
                continue;
            }

            float distance = Vector3.Distance(vertexWorldPos, editPoint);
            if (distance < editDistance)
            {
                Vector3 tmp = new Vector3(0.0f, power * (editDistance - distance), 0.0f);
                vertices[i] += tmp;

                // 高さn以上の時 or 高さn以下の時の処理
                Vector3 tmp2 = transform.TransformPoint(vertices[i]);
                // The result is clamped in world height between the object's y and y + editMax,
                // then converted back to local space.
                if (tmp2.y < transform.position.y)
                {
                    vertices[i].y = transform.InverseTransformPoint(transform.position).y;
                }
                if (tmp2.y > transform.position.y + editMax)
                {
                    Vector3 tmp3 = transform.position;
                    tmp3.y += editMax;
                    vertices[i].y = transform.InverseTransformPoint(tmp3).y;
                }
            }
        }

        meshFilter.mesh.vertices = vertices;
        // Reassigning sharedMesh makes the collider use the edited vertices.
        meshCollider.sharedMesh = meshFilter.mesh;
    }

    public Vector3[] GetVertices()
    {
        return meshFilter.mesh.vertices;
    }

    /// <summary>
    /// Copies saved vertices in by index: extra entries are ignored, missing ones leave the current
    /// vertices, and null changes nothing.
    /// </summary>
    public void UpdateVertices(Vector3[] datas)
    {
        if (datas == null)
        {
            return;
        }
        Vector3[] vertices = meshFilter.mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
        {
            if(datas.Length <= i)
            {
                break;
            }
            vertices[i] = datas[i];
        }
        meshFilter.mesh.vertices = vertices;
        meshCollider.sharedMesh = meshFilter.mesh;
    }

    public void UpdateMaterial(Material material)
    {
        meshRenderer.material = material;
    }
}
