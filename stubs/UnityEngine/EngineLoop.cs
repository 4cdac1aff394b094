// Stand-in for the Unity player's frame loop (host side: EngineLoop) and UnityEngine.Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host side of the engine stand-in: what the Unity player does around the scripts.</summary>
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<Component> s_pendingStart = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();

        public static int frameCount { get; private set; }

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every URL given to Application.OpenURL, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>
        /// Destroys every object now (OnDisable/OnDestroy run), stops coroutines, puts the clock
        /// back to 0, clears the quit flag, the clipboard and OpenedUrls, reseeds Random with its
        /// start seed. PlayerPrefs are kept.
        /// </summary>
        public static void Reset()
        {
            // OnDestroy may create objects: repeat until nothing is left.
            for (int pass = 0; pass < 10 && s_objects.Exists(g => !g.m_destroyed); pass++)
                foreach (var go in s_objects.ToArray())
                    if (go.m_transform.m_parent == null) DestroyNow(go);
            foreach (var co in s_coroutines) co.m_done = true;
            s_coroutines.Clear();
            s_objects.Clear();
            s_components.Clear();
            s_pendingStart.Clear();
            s_destroyQueue.Clear();
            frameCount = 0;
            Time.ResetClock();
            QuitRequested = false;
            OpenedUrls.Clear();
            GUIUtility.systemCopyBuffer = "";
            Random.InitState(Random.DefaultSeed);
        }

        /// <summary>
        /// One frame: advance the clock; Start; Update; resume coroutines; LateUpdate; resume the
        /// coroutines whose awaited coroutine ended since; destroy the objects queued by Destroy.
        /// </summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            frameCount++;
            Time.Advance(deltaTime);
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            for (int i = 0; i < s_destroyQueue.Count; i++) DestroyNow(s_destroyQueue[i]);
            s_destroyQueue.Clear();
            s_components.RemoveAll(c => c.m_destroyed);
            s_objects.RemoveAll(g => g.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        /// <summary>Sends OnApplicationFocus(hasFocus) to the active and enabled behaviours.</summary>
        public static void SetApplicationFocus(bool hasFocus)
        {
            foreach (var c in s_components.ToArray())
                if (c.m_on && !c.m_destroyed) Send(c, "OnApplicationFocus", hasFocus);
        }

        // ---- objects ----

        internal static void Register(GameObject go, bool recursive)
        {
            s_objects.Add(go);
            foreach (var c in go.m_components) s_components.Add(c);
            if (recursive)
                foreach (var child in go.m_transform.m_children) Register(child.m_gameObject, true);
        }

        internal static void RegisterComponent(Component c) => s_components.Add(c);

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (var g in s_objects)
            {
                if (g == go) return i;
                if (!g.m_destroyed && g.m_transform.m_parent == null) i++;
            }
            return -1;
        }

        internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            foreach (var go in s_objects.ToArray())
            {
                if (go.m_destroyed || (!includeInactive && !go.m_activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>Recomputes activeInHierarchy under go and sends Awake/OnEnable/OnDisable.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go == null || go.m_destroyed) return;
            var changed = new List<GameObject>();
            Recompute(go, changed);
            foreach (var g in changed)
            {
                if (!g.m_activeInHierarchy)
                    foreach (var c in g.m_components)
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                foreach (var c in g.m_components.ToArray()) RefreshComponent(c);
            }
        }

        private static void Recompute(GameObject g, List<GameObject> changed)
        {
            Transform p = g.m_transform.m_parent;
            bool active = !g.m_destroying && g.m_activeSelf && (p == null || p.m_gameObject.m_activeInHierarchy);
            if (active != g.m_activeInHierarchy)
            {
                g.m_activeInHierarchy = active;
                changed.Add(g);
            }
            foreach (var child in g.m_transform.m_children) Recompute(child.m_gameObject, changed);
        }

        /// <summary>Brings one component's Awake/OnEnable/OnDisable in line with its state.</summary>
        internal static void RefreshComponent(Component c)
        {
            if (c.m_destroyed || c.m_gameObject == null) return;
            GameObject go = c.m_gameObject;
            if (go.m_activeInHierarchy && !c.m_awoken)
            {
                c.m_awoken = true;
                if (!(c is Transform)) s_pendingStart.Add(c);
                Send(c, "Awake");
                if (c.m_destroyed) return;
            }
            bool want = c.m_awoken && go.m_activeInHierarchy && (!(c is Behaviour b) || b.m_enabled);
            if (want && !c.m_on)
            {
                c.m_on = true;
                Send(c, "OnEnable");
            }
            else if (!want && c.m_on)
            {
                c.m_on = false;
                Send(c, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            s_destroyQueue.Add(obj);
        }

        /// <summary>Destroys a GameObject with its children and components, or an asset (Destroy is given no lone components).</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            if (!(obj is GameObject go))
            {
                obj.m_destroyed = true;
                return;
            }
            if (go.m_destroying) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all) g.m_destroying = true;
            RefreshActive(go);
            foreach (var g in all)
                foreach (var c in g.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                    if (c.m_awoken && !c.m_destroyed) Send(c, "OnDestroy");
                }
            foreach (var g in all)
            {
                foreach (var c in g.m_components) c.m_destroyed = true;
                g.m_destroyed = true;
            }
            go.m_transform.m_parent?.m_children.Remove(go.m_transform);
            go.m_transform.m_parent = null;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.m_transform.m_children) Collect(child.m_gameObject, all);
        }

        // ---- messages ----

        private static void RunStarts()
        {
            for (int i = 0; i < s_pendingStart.Count; i++)
            {
                var c = s_pendingStart[i];
                if (!c.m_destroyed && !c.m_on) continue;
                s_pendingStart.RemoveAt(i--);
                if (c.m_destroyed) continue;
                c.m_started = true;
                if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var c in s_components.ToArray())
                if (c.m_started && c.m_on && !c.m_destroyed && FindMessage(c.GetType(), message, 0) != null)
                    Send(c, message);
        }

        /// <summary>Calls a Unity message by name (private included); exceptions are logged, as Unity does.</summary>
        internal static object Send(Object target, string message, object arg = null)
        {
            MethodInfo m = arg == null ? null : FindMessage(target.GetType(), message, 1);
            object[] args = m == null ? null : new[] { arg };
            m ??= FindMessage(target.GetType(), message, 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string name, int argc)
        {
            lock (s_messages)
            {
                if (s_messages.TryGetValue((type, name, argc), out var found)) return found;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethod && !m.IsAbstract)
                        {
                            found = m;
                            break;
                        }
                    }
                    if (found != null) break;
                }
                s_messages[(type, name, argc)] = found;
                return found;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines)
                if (co.m_owner == (object)owner) co.m_done = true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_running) continue;
                bool ready;
                switch (co.m_wait)
                {
                    case Coroutine.Wait.Frame: ready = !endOfFrame && frameCount > co.m_frame; break;
                    case Coroutine.Wait.Seconds:
                        ready = !endOfFrame && frameCount > co.m_frame && Time.timeAsDouble >= co.m_until - 1e-6;
                        break;
                    default: ready = ((Coroutine)co.m_waitOn).m_done; break;
                }
                if (ready) Advance(co);
            }
        }

        /// <summary>Runs the coroutine to its next wait; nested IEnumerators run inline.</summary>
        private static void Advance(Coroutine co)
        {
            if (co.m_done || co.m_running) return;
            co.m_running = true;
            try
            {
                while (!co.m_done)
                {
                    IEnumerator top = co.m_stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, co.m_owner);
                        co.m_done = true;
                        break;
                    }
                    if (co.m_done) break;
                    if (!moved)
                    {
                        co.m_stack.Pop();
                        if (co.m_stack.Count == 0) co.m_done = true;
                        continue;
                    }
                    object cur = top.Current;
                    co.m_frame = frameCount;
                    co.m_waitOn = cur;
                    if (cur is IEnumerator nested)
                    {
                        co.m_stack.Push(nested);
                        continue;
                    }
                    // Any yielded object that is not an IEnumerator, a Coroutine or a
                    // WaitForSeconds falls to the one-frame wait below, so it resumes in the next
                    // frame's Update pass. Unity instead resumes WaitForEndOfFrame at the end of
                    // the current frame and WaitForFixedUpdate after the physics step.
                    if (cur is Coroutine other)
                    {
                        if (other.m_done) continue;
                        co.m_wait = Coroutine.Wait.Routine;
                    }
                    else if (cur is WaitForSeconds w)
                    {
                        co.m_wait = Coroutine.Wait.Seconds;
                        co.m_until = Time.timeAsDouble + w.m_Seconds;
                    }
                    else co.m_wait = Coroutine.Wait.Frame;
                    break;
                }
            }
            finally
            {
                co.m_running = false;
            }
            if (co.m_done)
            {
                // Whoever waits on this coroutine goes on in the same frame, as in Unity.
                foreach (var waiter in s_coroutines.ToArray())
                    if (!waiter.m_done && waiter.m_wait == Coroutine.Wait.Routine && waiter.m_waitOn == co) Advance(waiter);
            }
        }
    }

    /// <summary>
    /// The simulated clock, advanced by EngineLoop.Step. Nothing changes timeScale, so game time,
    /// real time and time since the level loaded are one clock.
    /// </summary>
    public static class Time
    {
        private static double s_time;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static double timeAsDouble => s_time;
        /// <summary>
        /// Unity's realtimeSinceStartup follows the device clock and keeps running between frames.
        /// Here it moves only when Step advances the simulated clock, so a WaitForSecondsRealtime
        /// ends after enough Steps, however much wall time passes.
        /// </summary>
        public static double realtimeSinceStartupAsDouble => s_time;
        public static float timeSinceLevelLoad => (float)s_time;
        public static double timeSinceLevelLoadAsDouble => s_time;
        public static int frameCount => EngineLoop.frameCount;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            s_time += dt;
        }

        internal static void ResetClock()
        {
            s_time = 0;
            deltaTime = 0;
        }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine
    {
        internal enum Wait { Frame, Seconds, Routine }

        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done, m_running;
        internal Wait m_wait;
        internal int m_frame;
        internal double m_until;
        internal object m_waitOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    /// <summary>A yield instruction that waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>Waits on the unscaled clock; the wait starts when it is first checked.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_seconds;
        private double m_until = -1;
        public WaitForSecondsRealtime(float time) => m_seconds = time;

        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0) m_until = Time.realtimeSinceStartupAsDouble + m_seconds;
                bool wait = Time.realtimeSinceStartupAsDouble < m_until - 1e-6;
                if (!wait) m_until = -1;
                return wait;
            }
        }
    }
}
