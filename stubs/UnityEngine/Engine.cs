// Stand-in for Unity's player loop: the host calls EngineHost.Step() for each frame; time is simulated, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: frame stepping, reset and settings.</summary>
    public static class EngineHost
    {
        static string _resourcesPath, _persistentDataPath;

        /// <summary>Simulated seconds per frame (Time.deltaTime at timeScale 1).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Runs once a frame after the coroutines and before LateUpdate (DOTween hooks here).</summary>
        public static event Action OnFrame;

        /// <summary>Runs at the end of Reset, after all objects are gone (stand-ins clear their own state here).</summary>
        public static event Action OnReset;

        /// <summary>Exceptions thrown by game code that the engine called (logged and swallowed, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Folder Resources.Load reads: GAME_RESOURCES, else the first 'Resources' folder above the program or the current folder.</summary>
        public static string ResourcesPath
        {
            get { return _resourcesPath ?? (_resourcesPath = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? FindResources()); }
            set { _resourcesPath = value; }
        }

        /// <summary>Application.persistentDataPath (PlayerPrefs live there): GAME_DATA_PATH, else a folder under the user's local app data.</summary>
        public static string PersistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistentDataPath))
                    {
                        string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        _persistentDataPath = Path.Combine(home, "GameClient");
                    }
                }
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; PlayerPrefs.Unload(); }
        }

        /// <summary>Set by Application.Quit: the host ends its frame loop when it sees it (Reset clears it).</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Runs one frame: Starts, FixedUpdate, Update, coroutines and Invokes, OnFrame, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Step() { Engine.Step(); }

        internal static void RaiseFrame() { OnFrame?.Invoke(); }

        /// <summary>Destroys every object and clears the engine's state (time, Resources cache, loaded PlayerPrefs).</summary>
        public static void Reset()
        {
            Engine.Reset();
            OnReset?.Invoke();
        }

        /// <summary>Says how to build a scene: SceneManager.LoadScene(name) destroys the old scene's objects (not DontDestroyOnLoad ones) and runs this.</summary>
        public static void RegisterScene(string name, Action build) { SceneManagement.SceneManager.builders[name] = build; }

        /// <summary>A blank object made the way Resources makes a prefab with no file, placed in the scene; setup runs before Awake and OnEnable (the fields a scene would set).</summary>
        public static GameObject CreatePlaceholder(string name, Type componentType, Action<GameObject> setup = null)
        {
            GameObject blank = Resources.Placeholder(name, componentType);
            GameObject go = (GameObject)Cloner.Instantiate(blank, null, root => { root.name = name; setup?.Invoke(root); });
            Engine.Destroy(blank, true);
            return go;
        }

        /// <summary>The screen as text: one line per active GameObject, indented by depth, in sibling order, with the text
        /// of each UI Text and InputField on it (root objects in creation order).</summary>
        public static string DumpHierarchy()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (GameObject go in Engine.SceneObjects())
                if (go.transform.parent == null) Dump(sb, go, 0);
            return sb.ToString();
        }

        static void Dump(System.Text.StringBuilder sb, GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components)
                if (c is UI.Text t && !t.destroyed) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
                else if (c is UI.InputField f && !f.destroyed) sb.Append(" \"").Append(f.text.Replace("\n", "\\n")).Append('"');
                else if (c is UI.Image i && !i.destroyed && i.sprite != null) sb.Append(" [").Append(i.sprite.name).Append(']');
            sb.Append('\n');
            foreach (Transform child in go.transform.children) Dump(sb, child.gameObject, depth + 1);
        }

        static string FindResources()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }
    }

    internal static class Engine
    {
        class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float time, repeat;
        }

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Action> later = new List<Action>();
        static bool pastEndOfFrame = true;

        internal static int frame;

        internal static void Register(GameObject go) { scene.Add(go); }

        /// <summary>Runs the action at the start of the next frame (answers that Unity gives asynchronously).</summary>
        internal static void Later(Action action) { later.Add(action); }

        internal static GameObject[] SceneObjects() { return scene.FindAll(g => !g.destroyed).ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void Report(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        // ---- lifecycle ----

        // Awake once, then OnEnable if enabled; called when the component's object is active in the scene.
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnableCalled) return;
            b.onEnableCalled = true;
            Messages.Send(b, "OnEnable");
            if (!b.started && b is MonoBehaviour && !pendingStart.Contains(b)) pendingStart.Add(b);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Messages.Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy) Activate(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                Disable(b);
                if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            // An asset GameObject is destroyed at once in this stub, even through Destroy; Unity
            // refuses to destroy assets except by DestroyImmediate with allowDestroyingAssets.
            if (immediate || obj is GameObject g && g.isAsset) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                go.transform.DetachFromParent();
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable"); Messages.Send(obj, "OnDestroy"); }
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            scene.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken && b is MonoBehaviour) Messages.Send(b, "OnDestroy");
                pendingStart.Remove(b);
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.target == mb);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            coroutines.Remove(c);
        }

        // Runs the coroutine to its next yield and notes when it wants to go on.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.resumeFrame = frame + 1;
                c.phase = CoroutinePhase.Normal;
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                else if (y is WaitForFixedUpdate) c.phase = CoroutinePhase.Fixed;
                else if (y is WaitForEndOfFrame)
                {
                    c.phase = CoroutinePhase.EndOfFrame;
                    if (!pastEndOfFrame) c.resumeFrame = frame;
                }
                return;
            }
        }

        static void RunCoroutines(CoroutinePhase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.phase != phase || frame < c.resumeFrame) continue;
                if (c.owner == null) { Finish(c); continue; }
                object w = c.wait;
                if (w is WaitForSeconds && Time.time < c.resumeTime) continue;
                if (w is Coroutine other && !other.done) continue;
                if (w is AsyncOperation op && !op.isDone) continue;
                Advance(c);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || Time.time < call.time) continue;
                if (call.target == null) { invokes.Remove(call); continue; }
                if (call.repeat > 0f) call.time += call.repeat;
                else invokes.Remove(call);
                if (Messages.Find(call.target.GetType(), call.method) == null)
                    Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                else Messages.Send(call.target, call.method);
            }
        }

        // ---- frame ----

        static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed) list.Add(mb);
            }
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Running())
                if (mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, message);
        }

        internal static void Step()
        {
            frame++;
            pastEndOfFrame = false;
            Time.Advance(EngineHost.FrameTime);
            SceneManagement.SceneManager.LoadPending();

            Action[] due = later.ToArray();
            later.Clear();
            foreach (Action a in due)
            {
                try { a(); }
                catch (Exception e) { Report(e); }
            }

            while (pendingStart.Count > 0)
            {
                Behaviour b = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Messages.Send(b, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)b, routine);
            }

            // FixedUpdate runs exactly once a frame in this stub; Unity runs it as many times as
            // the fixed timestep fits the elapsed time, which may be zero.
            Broadcast("FixedUpdate");
            // WaitForFixedUpdate coroutines resume before Triggers2D.Step in this stub; in Unity
            // they resume after the physics step and its trigger messages.
            RunCoroutines(CoroutinePhase.Fixed);
            Triggers2D.Step();
            Broadcast("Update");
            RunCoroutines(CoroutinePhase.Normal);
            RunInvokes();
            try { EngineHost.RaiseFrame(); }
            catch (Exception e) { Report(e); }
            Broadcast("LateUpdate");
            RunCoroutines(CoroutinePhase.EndOfFrame);
            pastEndOfFrame = true;

            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // Scene change: every root object not marked DontDestroyOnLoad goes, at once.
        internal static void DestroyScene()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        internal static void Reset()
        {
            // Objects made by OnDestroy while the others go are destroyed as well.
            for (int pass = 0; pass < 3 && SceneObjects().Length > 0; pass++)
                foreach (GameObject go in SceneObjects())
                    if (go.transform.parent == null) DestroyNow(go);
            scene.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            later.Clear();
            EngineHost.QuitRequested = false;
            frame = 0;
            pastEndOfFrame = true;
            Time.ResetClock();
            Resources.Clear();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.Unload();
            EngineHost.Exceptions.Clear();
        }
    }
}
