// Stand-in for Unity's serialization rules as used by Instantiate: copies serialized fields, remapping references inside the copied hierarchy.
#pragma warning disable SYSLIB0050 // [Serializable] and [NonSerialized] are Unity's field rules here, not BinaryFormatter use
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // A user class or struct marked [Serializable] (framework types such as Dictionary do not count, as in Unity).
        internal static bool IsSerializableClass(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && t.Namespace?.StartsWith("System") != true;
        }

        // Unity's serialized fields: public or [SerializeField], not static, readonly or [NonSerialized]; base class fields first.
        // With engineState, the engine's own types keep all their (non-[NonSerialized]) state.
        internal static List<FieldInfo> Fields(Type type, bool engineState)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            Stack<Type> chain = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Push(t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if ((engineState && IsEngineType(t)) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            return list;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        const int MaxDepth = 10;

        // beforeActivate sees the copied root before its Awake/OnEnable run (used to place or rename it).
        internal static Object Instantiate(Object original, Transform parent, Action<GameObject> beforeActivate = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Serialization.New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
            if (parent != null)
            {
                root.transform._parent = parent;
                parent.children.Add(root.transform);
            }
            beforeActivate?.Invoke(root);
            if (root.activeInHierarchy) Engine.ActivateTree(root);
            return map[original];
        }

        // New scene objects with the same names, flags and components; fields are copied once the whole tree exists.
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false, src.transform.GetType());
            go._activeSelf = src.activeSelf;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Serialization.New(c.GetType());
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(src.GetType(), true))
                if (TryClone(f.GetValue(src), f.FieldType, map, depth, out object value)) f.SetValue(dst, value);
        }

        static bool TryClone(object v, Type declared, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field of a [Serializable] class type stays null in this stub's copy, while
            // Unity's copy holds a new instance with default values.
            if (v == null || v is string || declared.IsPrimitive || declared.IsEnum) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type t = v.GetType();
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array from = (Array)v;
                Array to = Array.CreateInstance(t.GetElementType(), from.Length);
                for (int i = 0; i < from.Length; i++)
                {
                    if (!TryClone(from.GetValue(i), t.GetElementType(), map, depth, out object e)) return false;
                    to.SetValue(e, i);
                }
                result = to;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elem = t.GetGenericArguments()[0];
                IList to = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    if (!TryClone(item, elem, map, depth, out object e)) return false;
                    to.Add(e);
                }
                result = to;
                return true;
            }
            // This stub copies any struct whole, even one not marked [Serializable], which Unity
            // does not copy.
            if (t.IsValueType && !Serialization.IsSerializableClass(t)) return true;
            if (!Serialization.IsSerializableClass(t) || depth >= MaxDepth) return false;
            object copy = Serialization.New(t);
            CopyFields(v, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
