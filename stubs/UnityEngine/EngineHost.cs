// Stand-in for UnityEngine (not the engine): the host's frame loop (not Unity's own API), message calls, Time, Input, Screen, QualitySettings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (var op in pending.ToArray())
                if (op.allowSceneActivation) { pending.Remove(op); op.allowSceneActivation = true; }
            var all = GameObject.scene.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in all)
                if (b.isActiveAndEnabled && !b.started) { b.started = true; Lifecycle.Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, while Unity runs it once per fixed
            // step that fits in the elapsed time, possibly none.
            Run(all, "FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            Run(all, "Update");
            Run(all, "LateUpdate");
            // OnGUI is called once per frame here, while Unity calls it once per GUI event, often
            // several times a frame.
            Run(all, "OnGUI");
            Input.EndFrame();
        }

        static void Run(MonoBehaviour[] all, string message)
        {
            foreach (var b in all)
                if (b.started && b.isActiveAndEnabled) Lifecycle.Call(b, message);
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        // Most-derived type first, declared-only at each level, first match wins.
        static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return cache[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Awake once when first live, then OnEnable/OnDisable as the enabled-and-live state changes.
        internal static void Sync(MonoBehaviour m)
        {
            if (m.destroyed) return;
            if (m.go.Live && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
            bool en = m.isActiveAndEnabled;
            if (en == m.onEnabled) return;
            m.onEnabled = en;
            Call(m, en ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) Sync(m);
            foreach (var ch in g.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        static void Kill(MonoBehaviour m)
        {
            if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
            if (m.awoken) Call(m, "OnDestroy");
        }

        internal static void DestroyTree(GameObject g)
        {
            if (g.destroying) return;
            g.destroying = true;
            foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) Kill(m);
            foreach (var ch in g.transform.children.ToArray()) DestroyTree(ch.gameObject);
            g.transform.Attach(null);
            GameObject.scene.Remove(g);
            foreach (var c in g.comps) c.destroyed = true;
            g.destroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour m) Kill(m);
            c.go.comps.Remove(c);
            c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Always equals fixedDeltaTime here, unlike Unity, where deltaTime is the measured frame
        /// time.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        // Stand-in setter for the host: Down/Up stay true until the end of the next frame.
        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown && !held[button]) down[button] = true;
            if (!isDown && held[button]) up[button] = true;
            held[button] = isDown;
        }
        internal static void EndFrame() { Array.Clear(down); Array.Clear(up); }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable in this stub, while Unity's Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class QualitySettings
    {
        public static int maxQueuedFrames { get; set; } = 2;
    }
}
