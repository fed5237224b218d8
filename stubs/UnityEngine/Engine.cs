// Stand-in for the Unity engine: the frame loop that the host runs (Time, Input, coroutines,
// Invoke, scene loading). Each frame advances Time by a fixed step; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The host's part of the engine: it runs frames and delivers the player's input.</summary>
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool loading;
        internal static int frame;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        /// <summary>Runs an action at the start of the next frame, as an SDK delivers its callbacks.</summary>
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        /// <summary>Sends a message to every active behaviour that has it, as an SDK's callbacks are sent.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in Live()) if (b.isActiveAndEnabled) Send(b, message, args);
        }

        /// <summary>Builds objects as a scene file does: fields are set before Awake and OnEnable.</summary>
        public static void Build(Action builder)
        {
            int first = objects.Count;
            loading = true;
            try { builder(); } finally { loading = false; }
            List<Behaviour> created = new List<Behaviour>();
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
                foreach (Component c in go.Components) if (c is Behaviour b && go.activeInHierarchy) created.Add(b);
            SendActivation(new List<Behaviour>(), created, created);
        }

        public static void Frame()
        {
            frame++;
            Time.time = (float)(frame * (double)Step);
            Time.deltaTime = Step;
            Input.BeginFrame();
            SceneManager.LoadPending();
            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (Action a in actions) Catch(a);
            foreach (Behaviour b in Live())
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    object r = Send(b, "Start");
                    if (r is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
                }
            // FixedUpdate runs exactly once per frame and deltaTime is always Step, whereas Unity
            // runs FixedUpdate zero or more times per frame and changes deltaTime with real frame
            // time.
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "FixedUpdate");
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.due > Time.time + 1e-4f || inv.owner == null) continue;
                if (inv.repeat < 0) invokes.Remove(inv); else inv.due += inv.repeat;
                Send(inv.owner, inv.method);
            }
            invokes.RemoveAll(i => i.owner == null);
            foreach (Behaviour b in Live())
                if (b is MonoBehaviour mb)
                    foreach (Coroutine co in mb.coroutines.ToArray()) if (!co.done && co.Ready()) Advance(co);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Step);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>The pointer presses the named active button, holds it a few frames, and lets go on it.</summary>
        public static bool Click(string name)
        {
            GameObject go = GameObject.Find(name);
            Button button = go == null ? null : go.GetComponent<Button>();
            if (button == null || !button.interactable) return false;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
            Input.mouseHeld = true;
            for (int i = 0; i < 3; i++) Frame();
            Input.mouseHeld = false;
            Catch(button.onClick.Invoke);
            return true;
        }

        public static void Key(KeyCode key) { Input.pressed.Add(key); }

        /// <summary>Runs the game's code as Unity does: an exception is logged and the engine goes on.</summary>
        public static void Catch(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        /// <summary>Delivers a collision between two objects to both of them.</summary>
        public static void Collide(GameObject a, GameObject b, Vector3 point)
        {
            foreach (Component c in new List<Component>(a.Components)) if (c is Behaviour x) Send(x, "OnCollisionEnter", new Collision(b, point));
            foreach (Component c in new List<Component>(b.Components)) if (c is Behaviour x) Send(x, "OnCollisionEnter", new Collision(a, point));
        }

        /// <summary>Drops every object and pending work, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            objects.Clear();
            invokes.Clear();
            lock (posted) posted.Clear();
            SceneManager.Reset();
        }

        static List<Behaviour> Live()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray()) foreach (Component c in go.Components) if (c is Behaviour b) list.Add(b);
            return list;
        }

        internal static void SendActivation(List<Behaviour> before, List<Behaviour> after, List<Behaviour> all)
        {
            foreach (Behaviour b in all)
            {
                if (b.destroyed) continue;
                bool was = before.Contains(b), now = after.Contains(b);
                if (now && !was)
                {
                    if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                    if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
                }
                else if (was && !now && b.enabled)
                {
                    Send(b, "OnDisable");
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        internal static object Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
            methods[key] = found;
            return found;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; co.owner.coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.Wait(y);
                return;
            }
        }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal bool done;
        object waiting;
        int waitFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            waiting = instruction;
            waitFrame = Engine.frame;
            if (instruction is WaitForSeconds w) w.until = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            if (waiting is WaitForSeconds w) return Time.time + 1e-4f >= w.until;
            if (waiting is CustomYieldInstruction c) return !c.keepWaiting;
            if (waiting is Coroutine other) return other.done;
            // Null, WaitForEndOfFrame and any other yielded value resume on the next frame here;
            // Unity resumes WaitForEndOfFrame at the end of the same frame.
            return Engine.frame > waitFrame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        /// <summary>
        /// This stub returns simulated time, so it stands still between Frame calls and moves only
        /// by Step; Unity's realtimeSinceStartup is wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum Space { World, Self }

    /// <summary>
    /// These members are numbered in order from 0, unlike Unity, where each KeyCode has its own
    /// fixed value (Backspace is 8, for instance), so casts to or from int differ.
    /// </summary>
    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool mouseHeld;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only button 0 can read as held, and only while Click holds it; Unity reports every mouse
        /// button from the device.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pending;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host registers how each scene is built, as the scene file would build it.</summary>
        public static void Register(string name, Action builder) { builders[name] = builder; }

        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { pending = sceneName; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject go in Engine.Objects) if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
            active = new Scene { name = name };
            // A name that was never registered throws KeyNotFoundException out of Frame after the
            // old scene's objects are destroyed; Unity instead logs an error and keeps the current
            // scene.
            Engine.Build(builders[name]);
            Engine.Catch(() => sceneLoaded?.Invoke(active, LoadSceneMode.Single));
        }

        internal static void Reset()
        {
            pending = null;
            active = new Scene();
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Listeners set by the scene file stay through RemoveAllListeners, as in Unity; those added
    /// by code do not.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in persistent.ToArray()) a();
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}
