// Stand-in for the Unity engine (UnityEngine): the simulated player loop, time, coroutines, and the
// few calls a host program needs (build a scene, keep prefabs out of it, set the keyboard, run frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        internal static bool inFixedStep;
        internal static float scaledDelta;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Child }
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal Wait wait;
        internal float resumeAt;
        internal int readyFrame;
        internal Coroutine parent;
    }

    /// <summary>The host's side of the engine: the scene being built and the frame loop.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances every clock by exactly this much, whatever the wall clock does, so
        /// Time.deltaTime outside a fixed step is this times timeScale.
        /// </summary>
        public const float FrameTime = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static int order;
        static bool building;
        static int sceneStart;
        static bool inEndOfFrame;
        static float fixedAccumulator;

        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears the world: no objects, time at zero, no keys held.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0; Time.frameCount = 0; Time.timeScale = 1f;
            Time.scaledDelta = Time.unscaledDeltaTime = 0; fixedAccumulator = 0;
            QuitRequested = false; building = false;
            Input.SetKeys(new KeyCode[0]); Input.BeginFrame(); Input.BeginFrame();
            Physics2D.Reset();
            LayerMask.Reset();
        }

        /// <summary>While a scene is built, Awake waits until EndScene, as Unity sets every field before Awake.</summary>
        public static void BeginScene() { building = true; sceneStart = objects.Count; }
        public static void EndScene()
        {
            building = false;
            foreach (var go in objects.Skip(sceneStart).ToList()) if (go.inScene && go.activeInHierarchy) Activated(go);
        }

        /// <summary>Keeps an object (and its children) out of the running scene, as a prefab asset.</summary>
        public static T MakePrefab<T>(T obj) where T : Object
        {
            SetInScene(obj is Component c ? c.gameObject : (GameObject)(Object)obj, false);
            return obj;
        }

        public static void SetKeys(IEnumerable<KeyCode> keys) { Input.SetKeys(keys); }

        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        /// <summary>One frame: Start, FixedUpdate and physics, Update, coroutines and invokes, clip events, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Input.BeginFrame();
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            // Real time too follows the fixed frame length, unlike Unity, where
            // realtimeSinceStartup reads the actual clock.
            Time.realtimeSinceStartup += FrameTime;
            Time.scaledDelta = FrameTime * Time.timeScale;
            Time.time += Time.scaledDelta;

            foreach (var b in Behaviours()) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }

            fixedAccumulator += Time.scaledDelta;
            while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }

            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "Update");
            ResumeCoroutines(false);
            foreach (var invoke in invokes.ToList())
                if (Time.time >= invoke.time)
                {
                    invokes.Remove(invoke);
                    if (invoke.target) Messages.Call(invoke.target, invoke.method);
                }
            Animator.RunEvents();
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "LateUpdate");
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            foreach (var d in destroys.ToList()) if (Time.time >= d.time) { destroys.Remove(d); DestroyNow(d.target); }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.gameObject.inScene; }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(go => go.inScene && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>())
                .OrderBy(b => b.order).ToList();
        }

        static void Call(MonoBehaviour b, string name)
        {
            if (!Runs(b)) return;
            Messages.Call(b, name);
        }

        internal static int NextOrder() { return ++order; }
        internal static void Register(GameObject go) { go.order = NextOrder(); go.inScene = true; objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(go => go.inScene && !go.destroyed); }

        internal static IEnumerable<Object> LiveObjectsOfType(Type type)
        {
            foreach (var go in objects.Where(o => o.inScene && o.activeInHierarchy))
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            foreach (var t in go.transform.SelfAndDescendants()) t.gameObject.inScene = inScene;
        }

        /// <summary>An object became active in the scene: Awake for components not yet awoken, then the engine parts' own start.</summary>
        internal static void Activated(GameObject go)
        {
            if (!go.inScene) return;
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components.ToList())
                {
                    if (c.destroyed) continue;
                    c.OnActivated();
                    if (!building && c is MonoBehaviour m) Awaken(m);
                }
            }
        }

        internal static void Added(Component c)
        {
            if (building) return;
            c.OnActivated();
            Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (building || !(c is MonoBehaviour m) || m.awoken || !m.gameObject.inScene || !m.gameObject.activeInHierarchy) return;
            m.awoken = true;
            Messages.Call(m, "Awake");
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in coroutines) if (c.owner.gameObject != null && !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        internal static void ScheduleDestroy(Object obj, float time) { destroys.Add((obj, time)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.SelfAndDescendants().ToList())
                {
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
            foreach (var co in coroutines) if (co.owner.destroyed) co.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var c in coroutines) if (c.owner == owner) c.done = true; }
        internal static void Invoke(MonoBehaviour target, string method, float time) { invokes.Add((target, method, Time.time + time)); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                bool ready = Time.frameCount >= co.readyFrame && (endOfFrame
                    ? co.wait == Coroutine.Wait.EndOfFrame
                    : co.wait == Coroutine.Wait.Frame || (co.wait == Coroutine.Wait.Seconds && Time.time >= co.resumeAt - 1e-5f));
                if (ready) Advance(co);
            }
        }

        /// <summary>Runs a coroutine up to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.done) return;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more) { Finish(co); return; }
                co.readyFrame = Time.frameCount + 1;
                object current = co.routine.Current;
                if (current is IEnumerator nested) current = StartCoroutine(co.owner, nested);
                switch (current)
                {
                    case WaitForSeconds w: co.wait = Coroutine.Wait.Seconds; co.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        if (!inEndOfFrame) co.readyFrame = Time.frameCount;
                        return;
                    case Coroutine child:
                        if (child.done) continue;
                        co.wait = Coroutine.Wait.Child; child.parent = co; return;
                    default: co.wait = Coroutine.Wait.Frame; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            var parent = co.parent;
            co.parent = null;
            if (parent != null && !parent.done && parent.wait == Coroutine.Wait.Child) Advance(parent);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to the console on one line, each newline turned into ' | ', unlike Unity's
        /// log, which keeps them.
        /// </summary>
        static void Write(string level, object message)
        {
            Console.WriteLine("[" + level + "] " + (message ?? "Null").ToString().Replace("\r", "").Replace("\n", " | "));
        }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        /// <summary>
        /// Only the first line of the stack trace is kept.
        /// </summary>
        public static void LogException(Exception exception) { Write("Exception", exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }
        /// <summary>
        /// Nothing is drawn; Unity shows the ray in the Scene view for the duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from this environment variable or, if it is unset, a folder
                // under local application data, and it is created on every read; Unity derives the
                // path from the company and product names.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "platformer");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Unlike a built Unity player, nothing closes here: the flag makes Run stop before its
        /// next frame, so the current frame still completes.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Does nothing, as there is no window to resize.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        /// <summary>
        /// The lock mode is only stored; no cursor is locked or hidden.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Has no members, unlike Unity's SceneManager, which loads and unloads scenes.
    /// </summary>
    public static class SceneManager { }
}
