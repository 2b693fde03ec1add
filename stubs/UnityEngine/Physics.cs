// Stand-in for Unity's colliders, Physics.Raycast (rays against box bounds and mesh triangles, no dynamics),
// Rigidbody, CharacterController and the pinhole Camera.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        // A ray that starts inside the box does not hit it.
        internal virtual bool Cast(Ray ray, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            normal = Vector3.zero;
            distance = 0;
            return !b.Contains(ray.origin) && Physics.Intersect(ray, b, out distance, out normal);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds => sharedMesh == null ? new Bounds() : sharedMesh.bounds;

        // The nearest of the mesh's triangles in world space (Moller-Trumbore), edges included.
        internal override bool Cast(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (sharedMesh == null)
            {
                return false;
            }
            Vector3[] v = Array.ConvertAll(sharedMesh.vertices, transform.TransformPoint);
            int[] t = sharedMesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                Vector3 p = Vector3.Cross(ray.direction, e2), s = ray.origin - a, q = Vector3.Cross(s, e1);
                float det = Vector3.Dot(e1, p);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, d = Vector3.Dot(e2, q) / det;
                if (MathF.Abs(det) > 1e-8f && u >= -1e-5f && w >= -1e-5f && u + w <= 1 + 1e-5f && d >= 0 && d < distance)
                {
                    distance = d;
                    normal = Vector3.Cross(e1, e2).normalized;
                }
            }
            return distance < float.PositiveInfinity;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (!c.Cast(ray, out float d, out Vector3 n) || d > best)
                {
                    continue;
                }
                best = d;
                found = true;
                hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
            }
            return found;
        }

        // Slab test; the normal is the face the ray enters through.
        internal static bool Intersect(Ray ray, Bounds b, out float enter, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (MathF.Abs(d) < 1e-8f)
                {
                    if (o < b.min[i] || o > b.max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                Vector3 n = Vector3.zero;
                n[i] = d > 0 ? -1 : 1;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = n;
                }
                exit = MathF.Min(exit, t2);
            }
            return enter <= exit && enter >= 0;
        }
    }

    public enum ForceMode
    {
        Impulse = 1
    }

    // No dynamics: forces move nothing.
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public void AddForce(Vector3 force, ForceMode mode) { }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// This moves by the whole speed vector, y included, with no gravity and no collision, and
        /// always returns true; Unity's SimpleMove ignores the y speed, applies gravity and returns
        /// whether the character is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += speed * Time.deltaTime;
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        float Focal => pixelHeight * 0.5f / MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 dir = new Vector3(p.x - pixelWidth * 0.5f, p.y - pixelHeight * 0.5f, Focal);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float s = Focal / local.z;
            return new Vector3(local.x * s + pixelWidth * 0.5f, local.y * s + pixelHeight * 0.5f, local.z);
        }

        // No renderer: nothing is drawn.
        public void Render() { }
    }
}
