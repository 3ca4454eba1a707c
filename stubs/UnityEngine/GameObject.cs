// Stand-in for Unity's GameObject (no rendering): active state, components, hierarchy search by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool isAsset;          // a prefab or placeholder held by Resources: not in the scene, no lifecycle
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] internal bool _activeSelf = true;

        /// <summary>
        /// Any int is kept in this stub; Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, typeof(Transform)) { }

        /// <summary>A new object with these components added (Awake and OnEnable run for each, as AddComponent does).</summary>
        public GameObject(string name, params Type[] components) : this(name, false, typeof(Transform))
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            isAsset = asset;
            _transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(_transform);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !isAsset && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return _transform;
            }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) && !(_transform is RectTransform)) ReplaceTransform(new RectTransform());
            // Only the first type named by each RequireComponent is added here; Unity also adds
            // the second and third types the attribute can name.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        // UI components live on a RectTransform: the plain Transform is swapped, keeping place, parent and children.
        void ReplaceTransform(Transform t)
        {
            Transform old = _transform;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            t._gameObject = this;
            _transform = t;
            old.destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        // Depth first, this object first, like Unity; inactive objects are skipped unless asked for.
        bool Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (Component c in components)
            {
                if (c.destroyed || !(c is T t)) continue;
                found.Add(t);
                if (firstOnly) return true;
            }
            foreach (Transform child in _transform.children.ToArray())
                if (child.gameObject.Collect(found, includeInactive, firstOnly) && firstOnly) return true;
            return false;
        }

        // Only active objects are found; a name with '/' is a path from a root object.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
    }
}
