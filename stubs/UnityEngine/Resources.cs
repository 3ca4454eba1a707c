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
            Part(go, type);
            return go;
        }

        // A component's description, when Resources has one (UGuiPrefabs/Parts/<class>.prefab, in the format of
        // Described, paths from the component's object): applied to every object the loader gives that component.
        static void Part(GameObject go, Type type)
        {
            if (File.Exists(Path.Combine(EngineHost.ResourcesPath, "UGuiPrefabs/Parts/" + type.Name + ".prefab")))
                Described("UGuiPrefabs/Parts/" + type.Name, go);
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
        //   Type                    a component (an engine type, a DOTween one or the game's) added blank to the prefab's root;
        //   child/path: Type ...    a child object at that path (made where missing), holding those components
        //                           (or Field[n]: a list field of its components filled, or Field=value: a value set, as below);
        //   Field[n]                the root component's array or list field Field filled with n blank children;
        //   child/path.Field[n]     the same on the components of the child at that path;
        //   path.Field = other/path a reference as the prefab wires it: the field (of a component at path, "." the root)
        //                           points at the object at other/path ("." the root) or its component of the field's type;
        //                           "none" leaves it empty. The blank child the field held is dropped, unless it is that object;
        //   path.Member = value     a value as the prefab's Inspector sets it, on a field that holds no object reference
        //                           (or on a property, such as the Transform's localPosition): a number, text, enum name,
        //                           "x,y,z" vector, a list of these separated by commas, JSON for a serializable class or
        //                           a list of them; for a list of objects or components, their paths separated by commas;
        //                           for an asset (a ScriptableObject, a sprite), its Resources path (a list of them: paths, commas);
        //   -child/path             the child is inactive in the prefab (a template that copies are made from);
        //   Field[i].Member = value a value (number, text, enum name) of the i-th object of the root's list Field.
        // A component that a line names again gets its still empty fields filled a few levels deeper.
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
                int equals = text.IndexOf('=');
                if (text.StartsWith("-"))
                    Child(go, text.Substring(1)).SetActive(false);
                else if (colon >= 0 && (equals < 0 || colon < equals))
                {
                    GameObject child = Child(go, text.Substring(0, colon).Trim());
                    foreach (string name in text.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        int open = name.IndexOf('[');
                        int set = name.IndexOf('=');
                        if (set > 0)
                            SetValue(go, child, name.Substring(0, set), name.Substring(set + 1));
                        else if (open > 0)
                            FillList(child, name.Substring(0, open), int.Parse(name.Substring(open + 1).TrimEnd(']')));
                        else
                            Add(child, name, go);
                    }
                }
                else if (equals > 0 && bracket > 0 && bracket < equals)
                    SetListValue(go, text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim());
                else if (equals > 0)
                    Wire(go, text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim());
                else if (bracket > 0)
                {
                    // Field[n] or Outer.Inner[n] on the root's components, else child/path.Field[n].
                    string field = text.Substring(0, bracket);
                    int count = int.Parse(text.Substring(bracket + 1).TrimEnd(']'));
                    int dot = field.LastIndexOf('.');
                    if (!FillList(go, field, count) && dot > 0)
                        FillList(Child(go, field.Substring(0, dot)), field.Substring(dot + 1), count);
                }
                else
                    Add(go, text, go);
            }
            return go;
        }

        // A component of a type derived from one the object holds takes that one's place (a field declared as the base
        // class holds the derived one in the prefab): every reference to the old one in root's hierarchy moves to it.
        static void Add(GameObject go, string name, GameObject root)
        {
            Type type = name.Length == 0 ? null : typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType("UnityEngine.UI." + name) ?? typeof(Object).Assembly.GetType("DG.Tweening." + name) ?? FindComponentType(name);
            if (type == null) return;
            if (go.GetComponent(type) != null)
            {
                Deepen(go, PlaceholderDepth);
                return;
            }
            Component replaced = go.components.Find(x => x is MonoBehaviour && type.IsSubclassOf(x.GetType()));
            Component c = go.AddComponent(type);
            if (c is AudioSource source) source.clip = new AudioClip { name = go.name };
            if (replaced != null)
                foreach (FieldInfo f in Serialization.Fields(replaced.GetType(), false))
                    if (!Serialization.IsEngineType(f.DeclaringType)) f.SetValue(c, f.GetValue(replaced));
            Fill(c, go, PlaceholderDepth);
            Part(go, type);
            if (replaced == null) return;
            go.components.Remove(replaced);
            foreach (MonoBehaviour each in root.GetComponentsInChildren<MonoBehaviour>(true))
                foreach (FieldInfo f in Serialization.Fields(each.GetType(), false))
                    if (f.GetValue(each) == (object)replaced) f.SetValue(each, c);
        }

        // Fills the still empty fields of the object's components and of its children's, inDepth levels down.
        static void Deepen(GameObject go, int inDepth)
        {
            foreach (Component c in go.components.ToArray()) Fill(c, go, inDepth);
            if (inDepth > 1)
                foreach (Transform child in go.transform.children.ToArray()) Deepen(child.gameObject, inDepth - 1);
        }

        // A reference line: path.Field = other/path (or none).
        static void Wire(GameObject go, string left, string right)
        {
            int dot = left.LastIndexOf('.');
            GameObject owner = dot <= 0 ? go : Child(go, left.Substring(0, dot));
            string fieldName = left.Substring(dot + 1);
            if (SetValue(go, owner, fieldName, right)) return;
            foreach (Component c in owner.components.ToArray())
            {
                FieldInfo f = c.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (f == null) continue;
                object held = f.GetValue(c);
                GameObject blank = held as GameObject ?? (held as Component)?.gameObject;
                GameObject target = right == "none" ? null : right == "." ? go : Child(go, right);
                if (blank != null && blank != target && blank.transform._parent == owner.transform && blank.name == fieldName)
                {
                    owner.transform.children.Remove(blank.transform);
                    blank.transform._parent = null;
                }
                object value = target == null ? null : f.FieldType == typeof(GameObject) ? target : (object)target.GetComponent(f.FieldType);
                f.SetValue(c, value);
            }
        }

        // A value line (see Described); false for a field that holds an object reference, which Wire sets.
        static bool SetValue(GameObject go, GameObject owner, string member, string text)
        {
            foreach (Component c in owner.components.ToArray())
            {
                FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                PropertyInfo p = f == null ? c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
                Type type = f != null ? f.FieldType : p != null && p.CanWrite ? p.PropertyType : null;
                if (type == null) continue;
                if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)) return false;
                object value;
                if (text.StartsWith("[") || text.StartsWith("{"))
                {
                    JsonUtility.FromJsonOverwrite("{\"" + member + "\":" + text + "}", c);
                    return true;
                }
                value = Value(go, text, type);
                if (f != null) f.SetValue(c, value);
                else p.SetValue(c, value);
                return true;
            }
            return false;
        }

        static object Value(GameObject go, string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (typeof(Object).IsAssignableFrom(type)) return text == "none" ? null : Load(text, type);
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).Concat(new float[3]).ToArray();
                return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
            }
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
                Array items = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    string part = parts[i].Trim();
                    if (!typeof(Object).IsAssignableFrom(element)) items.SetValue(Value(go, part, element), i);
                    else if (part != "none") items.SetValue(element == typeof(GameObject) ? Child(go, part) : element == typeof(Transform) ? Child(go, part).transform : typeof(Component).IsAssignableFrom(element) ? Child(go, part).GetComponent(element) : Load(part, element), i);
                }
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        static GameObject Child(GameObject go, string childPath)
        {
            if (childPath == ".") return go;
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
        static bool FillList(GameObject go, string fieldPath, int count)
        {
            bool filled = false;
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
                        // Its object fields (an option's button and images) are blank children of one named after the item.
                        GameObject holder = null;
                        foreach (FieldInfo member in Serialization.Fields(element, false))
                        {
                            Type mt = member.FieldType;
                            if (mt != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(mt) || mt.IsAbstract)) continue;
                            holder = holder ?? Child(go, fieldName + i);
                            GameObject part = Build(member.Name, mt == typeof(GameObject) ? null : mt, PlaceholderDepth - 1, holder.transform);
                            member.SetValue(items.GetValue(i), mt == typeof(GameObject) ? (object)part : part.GetComponent(mt));
                        }
                        continue;
                    }
                    GameObject child = Build(fieldName + i, element == typeof(GameObject) ? null : element, PlaceholderDepth - 1, go.transform);
                    items.SetValue(element == typeof(GameObject) ? (object)child : child.GetComponent(element), i);
                }
                f.SetValue(owner, f.FieldType.IsArray ? items : Activator.CreateInstance(f.FieldType, items));
                filled = true;
            }
            return filled;
        }

        // "Field[i].Member" = value: sets Member of the i-th object of the root component's list or array Field.
        static void SetListValue(GameObject go, string target, string value)
        {
            int bracket = target.IndexOf('[');
            string fieldName = target.Substring(0, bracket);
            int index = int.Parse(target.Substring(bracket + 1, target.IndexOf(']') - bracket - 1));
            string memberName = target.Substring(target.IndexOf("].", StringComparison.Ordinal) + 2);
            foreach (Component c in go.components)
            {
                FieldInfo f = c.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (!(f?.GetValue(c) is System.Collections.IList list) || index >= list.Count) continue;
                FieldInfo member = list[index].GetType().GetField(memberName);
                member.SetValue(list[index], Value(go, value, member.FieldType));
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
