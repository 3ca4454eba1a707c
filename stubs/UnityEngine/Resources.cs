// Stand-in for Unity's Resources and TextAsset: text assets are files under EngineHost.ResourcesPath; prefabs and other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }

        public override string ToString() { return _text; }
    }

    public static class Resources
    {
        const int PlaceholderDepth = 3;
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static Dictionary<string, Type> componentTypes;
        static int assemblyCount;

        public static Object Load(string path) { return LoadText(path); }

        /// <summary>Loaded assets are plain objects that the garbage collector frees when nothing holds them: nothing to do.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object)) return LoadText(path);
            string last = path.Substring(path.LastIndexOf('/') + 1);
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            (string, Type) key = (path, prefab ? typeof(GameObject) : type);
            if (!cache.TryGetValue(key, out Object asset) || asset == null)
            {
                if (prefab) asset = Described(path, Placeholder(last, FindComponentType(last)));
                else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
                else asset = (Object)Serialization.New(type);
                asset.name = last;
                cache[key] = asset;
            }
            if (type == typeof(GameObject) || !prefab) return asset;
            GameObject go = (GameObject)asset;
            if (go.GetComponent(type) == null && !type.IsAbstract) Fill(go.AddComponent(type), go, PlaceholderDepth);
            return go.GetComponent(type);
        }

        internal static void Clear() { cache.Clear(); }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            return null;
        }

        // A prefab with no file: an object named after the asset, holding the game's component of that name if there is one,
        // its serialized object fields filled with blank children a few levels deep.
        internal static GameObject Placeholder(string name, Type componentType) { return Build(name, componentType, PlaceholderDepth); }

        static GameObject Build(string name, Type type, int depth, Transform parent = null)
        {
            GameObject go = new GameObject(name, true, typeof(RectTransform));
            if (parent != null)
            {
                go.transform._parent = parent;
                parent.children.Add(go.transform);
            }
            if (type == null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return go;
            Component c = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            // A prefab holds the serialized fields of every component on it: the one asked for and
            // those its RequireComponent brought along.
            if (depth > 0)
                foreach (Component each in go.components.ToArray()) Fill(each, go, depth);
            return go;
        }

        static void Fill(Component c, GameObject go, int depth)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (FieldInfo f in Serialization.Fields(c.GetType(), false))
            {
                Type ft = f.FieldType;
                object current = f.GetValue(c);
                if (Serialization.IsEngineType(f.DeclaringType) || current is Object set && set != null) continue;
                if (current == null && !typeof(Object).IsAssignableFrom(ft))
                {
                    // As after Unity's deserialization: no null strings, lists, arrays or serializable objects.
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (Serialization.IsSerializableClass(ft)) f.SetValue(c, Serialization.New(ft));
                    continue;
                }
                if (current == null && (ft == typeof(Sprite) || ft == typeof(Texture) || ft == typeof(Texture2D) || ft == typeof(AudioClip) || ft == typeof(Material)))
                {
                    f.SetValue(c, Load(f.Name, ft)); // art the prefab refers to: a blank placeholder
                    continue;
                }
                if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                // A field of the game's type that the prefab holds further up (an item's panel) refers to it, as in the prefab.
                Component owner = Serialization.IsEngineType(ft) ? null : Holder(go.transform, ft);
                if (owner != null) { f.SetValue(c, owner); continue; }
                if (ft.IsAbstract) continue;
                GameObject child = Build(f.Name, ft == typeof(GameObject) ? null : ft, depth - 1, go.transform);
                f.SetValue(c, ft == typeof(GameObject) ? (object)child : child.GetComponent(ft));
            }
        }

        // A prefab's description, when Resources has one: <path>.prefab, or _folder.prefab beside it for every prefab of
        // that folder. A line is one of:
        //   Type                    a component (an engine type or the game's) added blank to the prefab's root;
        //   child/path: Type ...    a child object at that path (made where missing), holding those components
        //                           (one it holds already has its fields filled, a few levels deep);
        //   Field[n]                the root component's array or list field Field filled with n blank children
        //                           (Field.Sub[n]: a list inside a serializable field; plain objects for a list of them).
        // An AudioSource gets a blank clip named after the prefab.
        static GameObject Described(string path, GameObject go)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, path + ".prefab");
            if (!File.Exists(file)) file = Path.Combine(Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesPath, path)), "_folder.prefab");
            if (!File.Exists(file)) return go;
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                int colon = text.IndexOf(':');
                int bracket = text.IndexOf('[');
                if (colon >= 0)
                {
                    GameObject child = Child(go, text.Substring(0, colon).Trim());
                    foreach (string name in text.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        Add(child, name);
                }
                else if (bracket > 0)
                    FillList(go, text.Substring(0, bracket), int.Parse(text.Substring(bracket + 1).TrimEnd(']')));
                else
                    Add(go, text);
            }
            return go;
        }

        static void Add(GameObject go, string name)
        {
            Type type = name.Length == 0 ? null : typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType("UnityEngine.UI." + name) ?? FindComponentType(name);
            if (type == null) return;
            // A component the object holds already (one made too deep to be filled) gets its fields filled.
            if (go.GetComponent(type) != null) { Fill(go.GetComponent(type), go, PlaceholderDepth); return; }
            Component c = go.AddComponent(type);
            if (c is AudioSource source) source.clip = new AudioClip { name = go.name };
            Fill(c, go, PlaceholderDepth);
        }

        static GameObject Child(GameObject go, string childPath)
        {
            Transform t = go.transform;
            foreach (string part in childPath.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    GameObject made = new GameObject(part, true, typeof(RectTransform));
                    made.transform._parent = t;
                    t.children.Add(made.transform);
                    next = made.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        // fieldPath is a field of the root component or a dotted path into its serializable fields (InitialData.PageButtonData);
        // the items of a list of plain serializable objects are blank objects.
        static void FillList(GameObject go, string fieldPath, int count)
        {
            string[] names = fieldPath.Split('.');
            string fieldName = names[names.Length - 1];
            foreach (Component c in go.components.ToArray())
            {
                object owner = c;
                for (int n = 0; n < names.Length - 1 && owner != null; n++)
                    owner = owner.GetType().GetField(names[n], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(owner);
                FieldInfo f = owner?.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (f == null) continue;
                Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
                if (element == null) continue;
                Array items = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    if (element != typeof(GameObject) && !typeof(Component).IsAssignableFrom(element))
                    {
                        items.SetValue(Serialization.New(element), i);
                        continue;
                    }
                    GameObject child = Build(fieldName + i, element == typeof(GameObject) ? null : element, PlaceholderDepth - 1, go.transform);
                    items.SetValue(element == typeof(GameObject) ? (object)child : child.GetComponent(element), i);
                }
                f.SetValue(owner, f.FieldType.IsArray ? items : Activator.CreateInstance(f.FieldType, items));
            }
        }

        // The component of that type on the object or the nearest object above it; null when there is none.
        static Component Holder(Transform t, Type type)
        {
            for (; t != null; t = t._parent)
            {
                Component found = t.gameObject.GetComponent(type);
                if (found != null) return found;
            }
            return null;
        }

        // The game's Component class with this simple name (engine and framework types are not considered).
        static Type FindComponentType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (componentTypes == null || assemblies.Length != assemblyCount)
            {
                assemblyCount = assemblies.Length;
                componentTypes = new Dictionary<string, Type>();
                foreach (Assembly a in assemblies.Where(a => a != typeof(Object).Assembly && !a.IsDynamic).OrderBy(a => a.FullName))
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types.OrderBy(t => t.FullName))
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !componentTypes.ContainsKey(t.Name))
                            componentTypes[t.Name] = t;
                }
            }
            componentTypes.TryGetValue(name, out Type found);
            return found;
        }
    }
}
