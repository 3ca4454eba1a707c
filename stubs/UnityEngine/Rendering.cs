// Stand-in for Unity's rendering-side components and assets (Camera, Canvas, Renderer, Material, Shader, Texture, Sprite, Mesh,
// colliders, ParticleSystem, audio): they hold their values; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>Unity gives the enabled camera tagged MainCamera; there are no tags here, so it is the first enabled
        /// camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                    if (((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }

        // Orthographic projection through the camera's viewport rect (camera rotation is not modelled).
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            float nx = (p.x - rect.x * Screen.width) / w * 2f - 1f, ny = (p.y - rect.y * Screen.height) / h * 2f - 1f;
            Vector3 c = transform.position;
            return new Vector3(c.x + nx * orthographicSize * (w / h), c.y + ny * orthographicSize, c.z + p.z);
        }

        // The inverse of ScreenToWorldPoint; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            Vector3 c = transform.position;
            float nx = (p.x - c.x) / (orthographicSize * (w / h)), ny = (p.y - c.y) / orthographicSize;
            return new Vector3(rect.x * Screen.width + (nx + 1f) / 2f * w, rect.y * Screen.height + (ny + 1f) / 2f * h, p.z - c.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        /// <summary>No layout pass is run, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        Material _material;
        [NonSerialized] bool ownMaterial;

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        // Whether it draws (nothing is drawn here: a switch the game reads back).
        public bool enabled { get; set; } = true;

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; ownMaterial = false; }
        }

        // Like Unity, the first read gives this renderer its own copy of the shared material; a blank renderer (a
        // prefab's, which always holds one) gets a blank material of its own.
        public Material material
        {
            get
            {
                if (!ownMaterial && _material != null) { _material = new Material(_material); ownMaterial = true; }
                if (_material == null) { _material = new Material { name = gameObject.name }; ownMaterial = true; }
                return _material;
            }
            set { _material = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    // Unity's renderer of a particle system: the sorting and material settings of Renderer.
    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material() { }

        public Shader shader { get; set; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
        }

        T Get<T>(string key) { return properties.TryGetValue(key, out object v) && v is T t ? t : default(T); }

        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        /// <summary>The "_MainTex" texture.</summary>
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { properties["_MainTex"] = value; } }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST_offset"] = value; }
    }

    /// <summary>Shaders are not compiled here: Find gives a shader object of that name.</summary>
    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; internal set; }
        public virtual int height { get; internal set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>Holds its pixels (RGBA bytes, bottom row first); nothing is drawn, so ReadPixels reads a black screen.</summary>
    public sealed class Texture2D : Texture
    {
        [NonSerialized] byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (pixels == null) pixels = new byte[width * height * 4];   // a blank texture loaded from Resources
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    int i = (ty * width + tx) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = 0;
                    pixels[i + 3] = 255;
                }
        }

        /// <summary>Uploads to the graphics card in Unity; there is none here.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels ?? new byte[width * height * 4]); }
    }

    // A plain PNG writer: 8-bit RGBA, no filtering, zlib-compressed rows (top row first, as PNG stores them).
    internal static class Png
    {
        static uint[] crcTable;

        internal static byte[] Encode(int width, int height, byte[] rgba)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(rgba, y * width * 4, width * 4);
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;   // bit depth
            header[9] = 6;   // colour type RGBA
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[4];
            BigEndian(b, 0, (uint)data.Length);
            s.Write(b, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            BigEndian(b, 0, Crc(body));
            s.Write(b, 0, 4);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc(byte[] data)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte x in data) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public sealed class Sprite : Object
    {
        [NonSerialized] Texture2D _texture;

        public Bounds bounds { get; internal set; }

        /// <summary>The sprite's texture; a blank sprite (loaded with no file) has a blank 1x1 texture named after it.</summary>
        public Texture2D texture
        {
            get { return _texture ?? (_texture = new Texture2D(1, 1) { name = name }); }
        }

        // Bounds in world units at Unity's default 100 pixels per unit, centred on the pivot (0..1 of the rect).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            const float pixelsPerUnit = 100f;
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { _texture = texture, name = texture != null ? texture.name : "", bounds = new Bounds(center, size) };
        }
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>The filter's own mesh (its shared one here: meshes are not copied).</summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    // Unity's 2D collider: its on/off switch and, for a box, its box, which Triggers2D checks for trigger contacts
    // (no 2D physics otherwise).
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        internal bool isPlaying;
        internal float time;

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0f; }

        /// <summary>Moves the system's clock forward by t seconds (and restarts it first if asked); it is left paused, as in Unity.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) time = 0f;
            time += t;
            isPlaying = false;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                    if (child != this) { if (restart) child.time = 0f; child.time += t; child.isPlaying = false; }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        internal bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Straight lines between the keys; before the first and after the last key the end value holds.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            Keyframe[] k = (Keyframe[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                    return k[i - 1].value + (k[i].value - k[i - 1].value) * Mathf.InverseLerp(k[i - 1].time, k[i].time, time);
            return k[k.Length - 1].value;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }

    public sealed class GUISkin
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>Immediate-mode button: nothing is drawn, so it is never clicked.</summary>
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
    }
}
