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
//   Type.Method Item[i]                    a component argument: the i-th active Item (a type or
//                                          an object's name), e.g. SelectFriendPanel.OnButtonConfirmClicked GeneralFriendInfo[1]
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
            object target = InPrintOrder().Where(c => c.GetType().Name == path[0]).ElementAt(index);
            for (int i = 1; i < path.Length - 1; i++)
                target = Get(target, path[i]);
            string last = path[path.Length - 1];
            if (equals >= 0)
            {
                Set(target, last, inLine.Substring(equals + 1).Trim());
                return;
            }
            MethodInfo method = target.GetType().GetMethods().First(m => m.Name == last && m.GetParameters().Length >= words.Length - 1);
            object[] values = method.GetParameters().Select((p, i) => i + 1 < words.Length ? Argument(words[i + 1], p.ParameterType) : p.DefaultValue).ToArray();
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

    /// <summary>
    /// A handler's argument: a value, or for a component parameter (a list item that a button hands
    /// its handler) `Type[i]`/`Type`, the i-th active component of that type in print order, or the
    /// name of an active object holding one.
    /// </summary>
    static object Argument(string inWord, Type inType)
    {
        if (!typeof(Component).IsAssignableFrom(inType))
            return Convert.ChangeType(inWord, inType);
        int index = 0;
        string name = inWord;
        int bracket = inWord.IndexOf('[');
        if (bracket >= 0)
        {
            index = int.Parse(inWord.Substring(bracket + 1).TrimEnd(']'));
            name = inWord.Substring(0, bracket);
        }
        MonoBehaviour[] active = InPrintOrder().ToArray();
        MonoBehaviour[] ofType = active.Where(c => c.GetType().Name == name && inType.IsInstanceOfType(c)).ToArray();
        if (ofType.Length > 0)
            return ofType[index];
        return active.Where(c => c.gameObject.name == name && inType.IsInstanceOfType(c)).ElementAt(index);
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
