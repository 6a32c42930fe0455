// Stand-in for the game engine's (Unity's) player loop: the list of scene objects, the messages it
// sends by reflection (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), virtual
// time of a fixed 1/60 s a frame, and the reset that tests use between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the engine's player does each frame. Driven by stubs/Player and by the tests.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool buildingAssets;
        static readonly List<(Object obj, float time)> delayedDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Drops every object, coroutine and input state, rewinds time and reloads PlayerPrefs from disk.</summary>
        public static void Reset()
        {
            foreach (var g in roots.ToArray()) Destroy(g);
            roots.Clear();
            delayedDestroys.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            PlayerPrefs.Reload();
            QuitRequested = false;
        }

        public static void Frame()
        {
            Time.Advance();
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours)
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            // No FixedUpdate is ever sent in this stub, unlike Unity, which calls it on the fixed
            // time step.
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            Coroutines.Step(false);
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            Coroutines.Step(true);
            foreach (var d in delayedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                delayedDestroys.Remove(d);
                Destroy(d.obj);
            }
            Input.EndFrame();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                for (int i = g.tr.children.Count - 1; i >= 0; i--) stack.Push(g.tr.children[i].gameObject);
            }
        }

        static List<MonoBehaviour> ActiveBehaviours() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isEnabled).ToList();

        internal static void ChangeActive(GameObject g, bool active)
        {
            if (active) Enable(g);
            else Disable(g);
        }

        static void Enable(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (g.activeInHierarchy) Awaken(c);
            foreach (var child in g.tr.children.ToArray())
                if (child.gameObject.activeInHierarchy) Enable(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && !c.enabledCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Disable(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Disable(c);
            foreach (var child in g.tr.children.ToArray())
                if (child.gameObject.selfActive) Disable(child.gameObject);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour m) Coroutines.StopAll(m);
            SendOnDisable(c);
        }

        /// <summary>OnDisable, to a component that was sent OnEnable.</summary>
        static void SendOnDisable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.isEnabled) Awaken(b);
            else SendOnDisable(b);
        }

        internal static void DestroyLater(Object obj, float time) => delayedDestroys.Add((obj, time));

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Disable(g);
                DestroyTree(g);
                if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
                else roots.Remove(g);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                Disable(c);
                Teardown(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var child in g.tr.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour m) Coroutines.StopAll(m);
                if (!c.destroyed) Teardown(c);
            }
            g.destroyed = true;
        }

        /// <summary>OnDestroy, to a component that was sent Awake; then it counts as destroyed.</summary>
        static void Teardown(Component c)
        {
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>The named instance method, public or not, declared on the type or a base type.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = found;
        }

        static object Call(Component c, string message)
        {
            var m = FindMethod(c.GetType(), message);
            return m == null || m.GetParameters().Length != 0 ? null : Invoke(c, m, null);
        }

        /// <summary>Invokes as the engine does: an exception is logged and the game goes on.</summary>
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Both deltaTime and time ignore timeScale here: every frame is exactly 1/60 s. In Unity
        /// both scale with timeScale, and deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time => frameCount * deltaTime;
        public static int frameCount { get; private set; }

        internal static void Advance() => frameCount++;

        internal static void Reset() => frameCount = 0;
    }
}
