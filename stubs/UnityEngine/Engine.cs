// Stand-in for the Unity engine: the player loop (Start, FixedUpdate, Update, coroutines, end of
// frame, destroys, scene loads), time, logging, the application's paths, PlayerPrefs, the screen
// and scene loading. Engine.RunFrame is what the host and the tests call once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal class Invocation { public MonoBehaviour target; public string method; public float at; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;
        public static int frameCount { get; private set; }

        /// <summary>Every line that Debug.Log and Debug.LogError write; the host prints it.</summary>
        public static Action<string> LogWritten;
        internal static void Write(string line)
        {
            if (LogWritten != null) LogWritten(line); else Console.WriteLine(line);
        }

        /// <summary>Runs the action at the start of the next frame, on the frame loop.</summary>
        public static void Later(Action a) { lock (later) later.Add(a); }

        /// <summary>Forgets every object and all state: a fresh player, as a new launch of the app.</summary>
        public static void Reset()
        {
            // Objects of the last run read as destroyed, as after a new launch of the player.
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear();
            lock (later) later.Clear();
            quitRequested = false; frameCount = 0; Time.time = 0; Time.deltaTime = 0.02f;
            SceneManager.pending = -1;
            PlayerPrefs.Unload();
            Input.Clear();
            VR.VRSettings.Reset();
            // The plug-ins' process-wide state starts afresh too.
            Firebase.Analytics.FirebaseAnalytics.collectionEnabled = true;
            GvrCardboardHelpers.ViewerProfile = null;
        }

        /// <summary>One frame of the player loop with a step of dt seconds.</summary>
        public static void RunFrame(float dt)
        {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();
            Action[] now;
            lock (later) { now = later.ToArray(); later.Clear(); }
            foreach (Action a in now) Guard(a);

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !b.awoken || !b.enabledFlag || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                object r = Send(b, "Start");
                if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
            }
            // FixedUpdate runs exactly once per frame here, whatever dt is, while Unity runs it
            // zero or more times per frame on its fixed timestep.
            Each("FixedUpdate");
            Each("Update");

            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                invokes.Remove(i);
                if (i.target) Send(i.target, i.method);
            }

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.lastFrame < frameCount && c.Ready(false)) c.Step();
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(true)) c.Step();
            coroutines.RemoveAll(c => c.done);

            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
            if (SceneManager.pending >= 0) SceneManager.LoadNow();
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        /// <summary>Calls a message by name, public or private, as Unity does; an exception is logged.</summary>
        internal static object Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        internal static MethodInfo Find(Type t, string name, int argc)
        {
            string key = t.FullName + ":" + name + ":" + argc;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            methods[key] = m;
            return m;
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        /// <summary>True while a scene is being built: nothing wakes until the scene is complete.</summary>
        internal static bool loading;

        internal static void Wake(Behaviour b)
        {
            if (b == null || b.destroyed || loading) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>Awake, then OnEnable, for the components of those objects that are active in the hierarchy.</summary>
        internal static void WakeActive(IEnumerable<GameObject> gos)
        {
            foreach (GameObject g in gos.Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in g.components.ToArray()) Wake(c as Behaviour);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines) if (c.owner == b) c.done = true;
        }

        /// <summary>OnApplicationPause(pause) to every active behaviour.</summary>
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", pause);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken && b.enabledFlag && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                if (b != null && b.awoken) Send(b, "OnDestroy");
                Forget(c);
                return;
            }
            if (go.activeFlag) GameObject.ChangeActivation(go, () => go.activeFlag = false);
            foreach (GameObject g in go.Descendants().ToList())
            {
                foreach (Component c in g.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awoken) Send(b, "OnDestroy");
                    Forget(c);
                }
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.AttachTo(null);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            if (c is MonoBehaviour) { behaviours.Remove((MonoBehaviour)c); StopCoroutines((MonoBehaviour)c); }
        }

        /// <summary>The active objects whose path ends with the given names joined by '/'.</summary>
        public static List<GameObject> FindActive(string path)
        {
            string[] parts = path.Split('/');
            return objects.Where(g => g.activeInHierarchy && Matches(g.transform, parts, parts.Length - 1)).ToList();
        }

        static bool Matches(Transform t, string[] parts, int i)
        {
            if (t.gameObject.name != parts[i]) return false;
            if (i == 0) return true;
            for (Transform p = t.parent; p != null; p = p.parent)
                if (Matches(p, parts, i - 1)) return true;
            return false;
        }

        /// <summary>Root objects in creation order, for the host's show command.</summary>
        public static List<GameObject> Roots() { return objects.Where(g => g.transform.parent == null).ToList(); }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running IEnumerator: nested IEnumerators run inside it, and each yield says when it
    /// goes on (null or a number: next frame; WaitForSeconds; WaitForEndOfFrame; a Coroutine or a WWW
    /// when done).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal int lastFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            if (routine == null) done = true; else stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return false; }
            object w = waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).isDone;
            return true;
        }

        internal void Step()
        {
            lastFrame = Engine.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                waitingFor = y;
                if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Write("ERROR " + (message == null ? "Null" : message.ToString())); }
    }

    public static class Application
    {
        /// <summary>
        /// These paths can be set and stay empty until the host sets them, while in Unity they are
        /// read-only and point at the player's own folders.
        /// </summary>
        public static string persistentDataPath { get; set; } = "";
        public static string dataPath { get; set; } = "";
        public static string streamingAssetsPath { get; set; } = "";
        /// <summary>
        /// This is always false here, while Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This only raises a flag that the host reads, while in a built Unity player the
        /// application exits.
        /// </summary>
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, unlike Unity, which reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        /// <summary>
        /// The value is only stored here, while Unity also applies it to the device's screen
        /// dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Host " + Environment.OSVersion.Platform; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
    }

    public static class Resources
    {
        /// <summary>
        /// This does nothing and returns nothing, while Unity returns an AsyncOperation and frees
        /// assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Kept in a file under persistentDataPath, so a later run sees what an earlier one stored.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == File) return prefs;
                prefs = new Dictionary<string, string>();
                loadedFrom = File;
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) prefs[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return prefs;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Prefs.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }

        internal static void Unload() { prefs = null; }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        /// <summary>
        /// Every set rewrites the whole file at once, while Unity writes preferences to disk on
        /// PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Prefs.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            // Values are stored untyped, so a string that parses as a number reads back as an int,
            // while Unity keeps the type and gives the default for a key that was set with
            // SetString.
            return Prefs.ContainsKey(key) && int.TryParse(Prefs[key], out v) ? v : defaultValue;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using System.Linq;
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int pending = -1;

        /// <summary>The host registers the code that builds each scene's objects.</summary>
        public static void Register(int buildIndex, Action builder) { builders[buildIndex] = builder; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadNow()
        {
            int n = pending;
            pending = -1;
            foreach (GameObject g in Engine.Roots())
                if (!g.dontDestroy) Engine.DestroyNow(g);
            Debug.Log("[Scene] loading scene " + n);
            int first = Engine.objects.Count;
            Engine.loading = true;
            try { builders[n](); }
            finally { Engine.loading = false; }
            Engine.WakeActive(Engine.objects.Skip(first));
        }
    }
}
