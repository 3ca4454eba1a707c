// The start: registers the scene builders, loads tsSignIn and runs the frame loop at real time
// until the game quits. The game's server address comes from the first argument or GAME_SERVER
// (default: the server stand-in on 127.0.0.1:8080).
// The player's part comes from standard input, one line at a time (see Input):
//   (empty line)                          print the active screen
//   Type.Method [arg ...]                  call a handler on the active component of that type,
//                                          e.g. ManagerSignIn.OnButtonTapToStartClicked
//   Type.Field.Member = value              set a value, e.g. CreateNickNamePanel.InputFieldTeam.text = Momo
//   Type[i].Method ... / Type[i].Field ...  the same on the i-th (from 0) active component of that
//                                          type in the screen print's order, e.g. a list's items:
//                                          FriendInfoItem[1].OnButtonClicked
//   an argument that a handler takes as a component (a list item, an image): Type[i] or Type, that
//   component (or the one of the handler's type on its object), e.g.
//   LanguagePanel.OnButtonLanguageClicked LanguageItem[1]; or an object's name or path, shown or
//   hidden, e.g. StaffListPanel.OnCharactorButtonClicked TotalCharactors0/Chat
//   an argument that a handler takes as pointer event data (a drag): x,y, the pointer's move, e.g.
//   LittleGameParkour.OnDraging 0,20
//   Type.Method on a type that is no component (the debug menus): its static method, or the
//   method of a new object of that type, e.g. DebugTutorialMenu.ByPassAll; a component type with
//   no active component is refused
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8080";
        Scenes.Register(server);
        Scenes.Start();

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Enqueue(line); }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double next = 0;
        while (!EngineHost.QuitRequested)
        {
            EngineHost.Step();
            while (lines.TryDequeue(out string line))
                Input(line.Trim());
            next += EngineHost.FrameTime;
            int wait = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
            if (wait > 0)
                Thread.Sleep(wait);
        }
    }

    /// <summary>One line of the player's input: a screen print, a handler call or a value set.</summary>
    static void Input(string inLine)
    {
        if (inLine.Length == 0)
        {
            Console.WriteLine(EngineHost.DumpHierarchy());
            return;
        }
        try
        {
            int equals = inLine.IndexOf('=');
            string[] words = (equals < 0 ? inLine : inLine.Substring(0, equals)).Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string[] path = words[0].Split('.');
            int index = 0;
            int bracket = path[0].IndexOf('[');
            if (bracket >= 0)
            {
                index = int.Parse(path[0].Substring(bracket + 1).TrimEnd(']'));
                path[0] = path[0].Substring(0, bracket);
            }
            object target = InPrintOrder().Where(c => c.GetType().Name == path[0]).ElementAtOrDefault(index);
            Type type = target != null ? target.GetType() : NamedType(path[0]);
            if (target == null && typeof(Component).IsAssignableFrom(type))
                throw new InvalidOperationException("no active " + words[0].Split('.')[0]);
            for (int i = 1; i < path.Length - 1; i++)
                target = Get(target, path[i]);
            string last = path[path.Length - 1];
            if (equals >= 0)
            {
                Set(target, last, inLine.Substring(equals + 1).Trim());
                return;
            }
            MethodInfo method = (target != null ? target.GetType() : type).GetMethods().First(m => m.Name == last && m.GetParameters().Length >= words.Length - 1);
            object[] values = method.GetParameters().Select((p, i) => i + 1 < words.Length ? Argument(words[i + 1], p.ParameterType) : p.DefaultValue).ToArray();
            if (target == null && !method.IsStatic)
                target = Activator.CreateInstance(type);
            method.Invoke(target, values);
        }
        catch (Exception e)
        {
            Console.WriteLine("Input not understood: " + inLine + " (" + (e.InnerException ?? e).Message + ")");
        }
    }

    /// <summary>The active components in the order the screen print shows their objects (each root, then its children depth first).</summary>
    static System.Collections.Generic.IEnumerable<MonoBehaviour> InPrintOrder()
    {
        ILookup<GameObject, MonoBehaviour> components = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().ToLookup(c => c.gameObject);
        System.Collections.Generic.Stack<Transform> open = new System.Collections.Generic.Stack<Transform>();
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null).Reverse())
            open.Push(root.transform);
        while (open.Count > 0)
        {
            Transform current = open.Pop();
            if (!current.gameObject.activeInHierarchy)
                continue;
            foreach (MonoBehaviour component in components[current.gameObject])
                yield return component;
            for (int i = current.childCount - 1; i >= 0; i--)
                open.Push(current.GetChild(i));
        }
    }

    /// <summary>A handler's argument: a component named as Type[i] or Type (see the top), or by its object's name or path; an enum by name; else the text as the parameter's type.</summary>
    static object Argument(string inWord, Type inType)
    {
        if (typeof(UnityEngine.EventSystems.BaseEventData).IsAssignableFrom(inType))
        {
            string[] xy = inWord.Split(',');
            return new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture)) };
        }
        if (!typeof(Component).IsAssignableFrom(inType))
            return inType.IsEnum ? Enum.Parse(inType, inWord) : Convert.ChangeType(inWord, inType);
        int bracket = inWord.IndexOf('[');
        string name = bracket >= 0 ? inWord.Substring(0, bracket) : inWord;
        int index = bracket >= 0 ? int.Parse(inWord.Substring(bracket + 1).TrimEnd(']')) : 0;
        MonoBehaviour named = InPrintOrder().Where(c => c.GetType().Name == name).ElementAtOrDefault(index);
        if (named != null)
            return Component(named.gameObject, inType);
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
        {
            Transform found = root.name == inWord ? root.transform : FindPath(root.transform, inWord);
            if (found != null)
                return Component(found.gameObject, inType);
        }
        throw new ArgumentException("no " + inType.Name + " named " + inWord);
    }

    static object Component(GameObject inObject, Type inType)
    {
        return typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(inType).Invoke(inObject, null);
    }

    /// <summary>The object at inPath ("a/b") under inParent or under any of its descendants, shown or hidden.</summary>
    static Transform FindPath(Transform inParent, string inPath)
    {
        Transform found = inParent.Find(inPath);
        for (int i = 0; found == null && i < inParent.childCount; i++)
            found = FindPath(inParent.GetChild(i), inPath);
        return found;
    }

    /// <summary>The game's type of this simple name (for the debug menus, which are no components).</summary>
    static Type NamedType(string inName)
    {
        return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
            .First(t => t.Name == inName);
    }

    static object Get(object inTarget, string inName)
    {
        FieldInfo field = inTarget.GetType().GetField(inName);
        return field != null ? field.GetValue(inTarget) : inTarget.GetType().GetProperty(inName).GetValue(inTarget);
    }

    static void Set(object inTarget, string inName, string inValue)
    {
        FieldInfo field = inTarget.GetType().GetField(inName);
        if (field != null)
            field.SetValue(inTarget, Convert.ChangeType(inValue, field.FieldType));
        else
        {
            PropertyInfo property = inTarget.GetType().GetProperty(inName);
            property.SetValue(inTarget, Convert.ChangeType(inValue, property.PropertyType));
        }
    }
}
