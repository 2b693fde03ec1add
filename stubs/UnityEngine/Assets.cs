// Stand-in for Unity's asset and rendering types: textures (real PNG bytes), sprites, materials, meshes,
// renderers (nothing is drawn), lights, audio, animator, ScriptableObject, Gradient, AnimationCurve.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// format and mipChain are ignored: every texture holds four float channels per pixel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>
        /// Out-of-range coordinates index the array directly here, while Unity clamps or repeats
        /// them by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        // No renderer: what is read from the screen is blank.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>
        /// Always writes an 8-bit RGBA PNG, whatever the format; Unity's output depends on the
        /// texture format.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            using MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = GetPixel(x, y);
                    foreach (float v in new[] { c.r, c.g, c.b, c.a })
                    {
                        raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f));
                    }
                }
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, width);
            BigEndian(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            using (MemoryStream z = new MemoryStream())
            {
                using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                {
                    raw.Position = 0;
                    raw.CopyTo(zs);
                }
                Chunk(png, "IDAT", z.ToArray());
            }
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads a PNG's size; other bytes are refused.
        public bool LoadImage(byte[] data)
        {
            byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig))
            {
                return false;
            }
            // Only the width and height are read; the pixels are not decoded and stay zero after
            // Resize, where Unity fills in the image.
            Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
            return true;
        }

        static int ReadBigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++)
            {
                b[at + i] = (byte)(v >> (24 - 8 * i));
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head);
            s.Write(data);
            byte[] crc = new byte[4];
            BigEndian(crc, 0, (int)Crc(head.Skip(4).Concat(data)));
            s.Write(crc);
        }

        static uint Crc(IEnumerable<byte> bytes)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            }
            return ~c;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect and pivot are ignored; a Unity sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetColor(string property, Color c) { colors[property] = c; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public int[] triangles = new int[0];

        // Unity hands out and takes in copies of the vertex array.
        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set => verts = (Vector3[])value.Clone();
        }

        public Bounds bounds
        {
            get
            {
                if (verts.Length == 0)
                {
                    return new Bounds();
                }
                Bounds b = new Bounds(verts[0], Vector3.zero);
                foreach (Vector3 v in verts)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Unity hands out a copy of the shared mesh on first access.
        public Mesh mesh
        {
            get
            {
                // Here a mesh whose name ends in " Instance" counts as the copy already; Unity
                // tracks whether the filter made its copy.
                if (sharedMesh != null && !sharedMesh.name.EndsWith(" Instance"))
                {
                    sharedMesh = new Mesh { name = sharedMesh.name + " Instance", vertices = sharedMesh.vertices, triangles = (int[])sharedMesh.triangles.Clone() };
                }
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        public uint renderingLayerMask = 1;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;

        public Material sharedMaterial
        {
            get => sharedMaterials.FirstOrDefault();
            set => sharedMaterials = new[] { value };
        }

        // Unity hands out copies of the shared materials on first access.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                }
                return sharedMaterials;
            }
            set
            {
                instanced = true;
                sharedMaterials = value;
            }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Both are ignored in this stub; Unity's Animator stores the parameter for its state
        /// machine.
        /// </summary>
        public void SetInteger(string name, int value) { }
        public void SetTrigger(string name) { }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity also calls Awake and OnEnable on the new object; this stub only constructs it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };

        /// <summary>
        /// Alpha comes from the color keys here; Unity's Gradient takes it from separate alpha
        /// keys.
        /// </summary>
        public Color Evaluate(float t)
        {
            GradientColorKey[] k = colorKeys.OrderBy(c => c.time).ToArray();
            if (t <= k[0].time)
            {
                return k[0].color;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    return Color.Lerp(k[i - 1].color, k[i].color, Mathf.InverseLerp(k[i - 1].time, k[i].time, t));
                }
            }
            return k[k.Length - 1].color;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Interpolates linearly between keys, while Unity's curve uses each key's tangents.
        /// </summary>
        public float Evaluate(float t)
        {
            Keyframe[] k = keys.OrderBy(c => c.time).ToArray();
            if (k.Length == 0)
            {
                return 0f;
            }
            if (t <= k[0].time)
            {
                return k[0].value;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (t <= k[i].time)
                {
                    return Mathf.Lerp(k[i - 1].value, k[i].value, Mathf.InverseLerp(k[i - 1].time, k[i].time, t));
                }
            }
            return k[k.Length - 1].value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => StubRuntime.LoadScene(name);
    }
}
