/*
 * Stand-in of Unity's built-in components and assets: Camera (ScreenPointToRay, orthographic and
 * perspective), Collider/BoxCollider and Physics.Raycast against boxes in world space, Renderer,
 * Mesh, Rigidbody (state only: no physics is simulated), AudioSource (state only: no sound),
 * textures (blank), materials, text assets, and the attributes the scripts carry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }
    public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezePosition = 14, FreezeRotation = 112 }

    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float near = 0.3f;
        public float far = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float depth;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (!go.mActive || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        /// <summary>The ray through a screen pixel (origin bottom left) into the scene.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
                return new Ray(origin, t.forward);
            }
            // Unlike Unity, where the ray starts on the camera's near plane, the perspective ray
            // here starts at the camera position, so raycast distances are measured from there.
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Ray(t.position, t.forward + t.right * (nx * h * aspect) + t.up * (ny * h));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The ray in the box's own space, then the slab test; the distance stays in world units.
        /// A box scaled to nothing on an axis has no extent and is not hit.</summary>
        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 scale = transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f || scale.z == 0f) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformDirection(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(hs[i]);
                if (Math.Abs(ds[i]) < 1E-9f)
                {
                    if (os[i] < -h || os[i] > h) return false;
                    continue;
                }
                float t1 = (-h - os[i]) / ds[i], t2 = (h - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (far < Math.Max(near, 0f)) return false;
            distance = Math.Max(near, 0f);
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, float distance, int layerMask)
        {
            return Raycast(ray, out RaycastHit hit, distance, layerMask);
        }

        /// <summary>The nearest enabled collider of an active object on a layer of the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = distance;
            bool found = false;
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.mActive || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    // Intersect clamps near to 0, so a ray that starts inside a box hits it at
                    // distance 0. Unity's Raycast does not detect colliders that contain the ray
                    // origin.
                    if (!c.enabled || !c.Intersect(ray, out float d) || d > best) continue;
                    best = d;
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return found;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private Material mInstance;

        public Material material
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial = mInstance;
                }
                return mInstance;
            }
            set { mInstance = value; sharedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component { public Mesh mesh; }

    public sealed class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// No force is applied and no body moves in this stub, unlike Unity, where this pushes the
        /// rigidbody away from the explosion point.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        public bool playOnAwake = true;
        private bool mPlaying;
        private float mLeft;

        public bool isPlaying { get { return mPlaying; } }
        public void Play() { mPlaying = true; mLeft = clip == null ? 0f : clip.length; }
        public void Stop() { mPlaying = false; }
        /// <summary>
        /// PlayOneShot ignores its clip here, unlike Unity, which plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }

        internal void Step(float dt)
        {
            if (!mPlaying || loop) return;
            mLeft -= dt;
            if (mLeft <= 0f) mPlaying = false;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public sealed class Texture2D : Texture
    {
        private Color[] mPixels = new Color[0];

        public Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            mPixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { mPixels[y * width + x] = color; }
        /// <summary>
        /// Unity's GetPixel clamps or repeats coordinates outside the texture by the wrap mode, and
        /// this stub does neither. An x past the width reads the next row, and an index past the
        /// array throws.
        /// </summary>
        public Color GetPixel(int x, int y) { return mPixels[y * width + x]; }
        public void Apply() { }
        /// <summary>Nothing is rendered, so the screen read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>A real PNG of the pixels (8-bit RGBA).</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = mPixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Clamp(f * 255f, 0f, 255f));
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4], crc = new byte[4];
            BigEndian(len, 0, data.Length);
            s.Write(len);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body);
            uint c = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            BigEndian(crc, 0, (int)~c);
            s.Write(crc);
        }
    }

    public sealed class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        public void SetTriangleStrip(int[] triangles, int submesh) { this.triangles = triangles; }
    }

    public sealed class TextAsset : Object
    {
        private readonly string mText;
        public TextAsset() { mText = ""; }
        internal TextAsset(string text) { mText = text; }
        public string text { get { return mText; } }
    }
}
