// Stand-in for Unity's rendering-side components and assets (Camera, Canvas, Renderer, Material, Sprite, ParticleSystem, audio):
// they hold their values; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // Orthographic projection through the camera's viewport rect (camera rotation is not modelled).
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            float nx = (p.x - rect.x * Screen.width) / w * 2f - 1f, ny = (p.y - rect.y * Screen.height) / h * 2f - 1f;
            Vector3 c = transform.position;
            return new Vector3(c.x + nx * orthographicSize * (w / h), c.y + ny * orthographicSize, c.z + p.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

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
    }

    public class Renderer : Component
    {
        Material _material;
        [NonSerialized] bool ownMaterial;

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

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

        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial && _material != null) { _material = new Material(_material); ownMaterial = true; }
                return _material;
            }
            set { _material = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        T Get<T>(string key) { return properties.TryGetValue(key, out object v) && v is T t ? t : default(T); }

        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST_offset"] = value; }
    }

    public class Texture : Object { }

    public sealed class Sprite : Object
    {
        public Bounds bounds { get; internal set; }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        internal bool isPlaying;
        internal float time;

        public void Play() { isPlaying = true; }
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
