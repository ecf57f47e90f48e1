// Plain stand-in for the game engine's player loop (UnityEngine): object registry, lifecycle messages, coroutines, time, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The player loop the host drives: Reset, then Frame() once per 1/60 s, with input and posted actions in between.</summary>
    public static class EngineHost
    {
        /// <summary>
        /// Every frame here lasts exactly this long, whereas Unity's deltaTime follows the real
        /// time each frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Action> posted = new List<Action>();
        private static readonly List<(Animator anim, string method, double due)> animatorMessages = new List<(Animator, string, double)>();
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static double accumulator;
        private static bool inEndOfFrame;
        internal static long fixedStep;

        //---------------------------------------------------------------------------------------------
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            posted.Clear();
            animatorMessages.Clear();
            layers.Clear();
            accumulator = 0;
            fixedStep = 0;
            inEndOfFrame = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            Handheld.VibrateCount = 0;
        }

        public static void Frame()
        {
            // 1. time, posted actions
            Time.BeginFrame(FrameTime);
            Action[] actions = posted.ToArray();
            posted.Clear();
            foreach (Action a in actions) Guard(a);
            components.RemoveAll(c => c.destroyed);
            objects.RemoveAll(o => o.destroyed);

            // 2. input edges of this frame
            Input.Latch();

            // 3. Start
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.started && mb.enableCalled && !mb.destroyed)
                {
                    mb.started = true;
                    CallMessage(mb, "Start");
                }

            // 4. fixed steps, following scaled time
            accumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && accumulator >= Time.fixedDeltaTime - 1e-7)
            {
                accumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                fixedStep++;
                CallOnRunning("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeRoutines(co => co.wait == Coroutine.Wait.FixedUpdate && fixedStep >= co.resumeFixedStep);
                Time.EndFixed();
            }

            // 5. Update, then routines waiting a frame, some seconds or another routine
            CallOnRunning("Update");
            ResumeRoutines(co =>
                co.wait == Coroutine.Wait.Frame && Time.frameCount >= co.resumeFrame
                || co.wait == Coroutine.Wait.Seconds && Time.frameCount >= co.resumeFrame && Time.timeAsDouble >= co.resumeTime - 1e-6
                || co.wait == Coroutine.Wait.Routine && (co.awaited == null || co.awaited.done));

            // 6. LateUpdate
            CallOnRunning("LateUpdate");

            // 7. end of frame
            inEndOfFrame = true;
            ResumeRoutines(co => co.wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= co.resumeFrame);
            foreach (var m in animatorMessages.ToArray())
                if (Time.timeAsDouble >= m.due - 1e-6)
                {
                    animatorMessages.Remove(m);
                    if (m.anim && m.anim.isActiveAndEnabled) m.anim.gameObject.SendMessage(m.method);
                }
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroys.FindAll(p => Time.timeAsDouble >= p.Value - 1e-6);
                if (due.Count == 0) break;
                foreach (var p in due)
                {
                    pendingDestroys.Remove(p);
                    DestroyNow(p.Key);
                }
            }
            Input.EndFrame();
            inEndOfFrame = false;
        }

        /// <summary>Runs the action at the start of the next frame (native plugin callbacks).</summary>
        public static void Post(Action action) { posted.Add(action); }

        public static void Touch(float x, float y) { Input.Touch(x, y); }
        public static void Move(float x, float y) { Input.Move(x, y); }
        public static void Release() { Input.Release(); }

        public static void RegisterLayer(string name, int index) { layers[name] = index; }

        internal static int NameToLayer(string name) { return name != null && layers.TryGetValue(name, out int i) ? i : -1; }

        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.enableCalled && !mb.destroyed)
                    CallMessage(mb, "OnApplicationPause", paused);
        }

        /// <summary>Every live GameObject, scene and prefabs, active or not.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return objects.FindAll(o => !o.destroyed);
        }

        //---------------------------------------------------------------------------------------------
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Register(Component c) { components.Add(c); }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (Component c in components.ToArray())
                if (c is T t && !c.destroyed && c.go.activeInHierarchy) yield return t;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy) return c;
            if (type == typeof(GameObject))
                foreach (GameObject go in objects)
                    if (go.activeInHierarchy) return go;
            return null;
        }

        internal static GameObject FindGameObject(string name)
        {
            // The name is compared whole here, whereas Unity's GameObject.Find treats a '/' in the
            // name as a path through the hierarchy.
            foreach (GameObject go in objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        private static void CallOnRunning(string message)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && mb.enableCalled && !mb.destroyed && !mb.destroying)
                    CallMessage(mb, message);
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>Awake (once, when first active in hierarchy), then OnEnable / OnDisable as the active-and-enabled state changes.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) CallMessage(c, "Awake");
                if (c.destroyed) return;
                active = c.go.activeInHierarchy;
            }
            bool enable = active && c.EnabledSelf && !c.destroying;
            if (c is MonoBehaviour mb)
            {
                if (enable && !mb.enableCalled)
                {
                    mb.enableCalled = true;
                    CallMessage(mb, "OnEnable");
                }
                else if (!enable && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
                if (!active || mb.destroying) mb.StopAllCoroutines();
            }
            else
                c.enableCalled = enable;
        }

        /// <summary>Parent before children, components in the order they were added.</summary>
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.ChildrenSnapshot()) RefreshTree(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree) g.destroying = true;
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Refresh(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && c.awoken && !c.destroyed) CallMessage(c, "OnDestroy");
                go.transform.SetParentRaw(null);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                c.destroying = true;
                Refresh(c);
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (c.awoken) CallMessage(c, "OnDestroy");
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        private static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.ChildrenSnapshot()) CollectTree(child.gameObject, into);
        }

        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// Calls a message method found by name, public or private, most derived declaration first, methods only.
        /// An IEnumerator result is started as a coroutine. Exceptions are logged, as the engine does.
        /// </summary>
        internal static void CallMessage(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg != null);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message that returns an IEnumerator is started as a coroutine here. Unity
                // does this for Start and some event messages, but not for Awake, Update,
                // LateUpdate or FixedUpdate.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>The most derived level declaring the name wins; there, the overload taking the argument (or none) is preferred.</summary>
        private static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name + (withArg ? "/1" : "/0")), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name != name || n > 1 || m.ContainsGenericParameters) continue;
                        if (found == null || n == (withArg ? 1 : 0)) found = m;
                    }
                return methodCache[(type, name + (withArg ? "/1" : "/0"))] = found;
            }
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void AddAnimatorMessage(Animator anim, string method, float delay)
        {
            animatorMessages.Add((anim, method, Time.timeAsDouble + delay));
        }

        //---------------------------------------------------------------------------------------------
        internal static void StartRoutine(Coroutine co)
        {
            coroutines.Add(co);
            Step(co);
        }

        private static void ResumeRoutines(Predicate<Coroutine> ready)
        {
            coroutines.RemoveAll(c => c.done);
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && ready(co)) Step(co);
        }

        /// <summary>Runs the routine to its next yield; a yielded IEnumerator is pushed and run at once.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.Stop(); return; }
                IEnumerator e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    co.Stop();
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.resumeFrame = Time.frameCount + 1;
                co.awaited = null;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.resumeTime = Time.timeAsDouble + w.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                        break;
                    case WaitForFixedUpdate _:
                        co.wait = Coroutine.Wait.FixedUpdate;
                        co.resumeFixedStep = fixedStep + 1;
                        break;
                    case Coroutine other:
                        co.wait = Coroutine.Wait.Routine;
                        co.awaited = other;
                        break;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        break;
                }
                return;
            }
        }
    }

    public static class Time
    {
        private static double t, ut, ft;
        private static float delta, unscaledDelta;
        private static bool inFixed;
        private static float scale = 1f;

        public static float time { get { return (float)timeAsDouble; } }
        internal static double timeAsDouble { get { return inFixed ? ft : t; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return scale > 0f ? fixedDeltaTime / scale : fixedDeltaTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Reset()
        {
            t = ut = ft = 0;
            delta = unscaledDelta = 0f;
            inFixed = false;
            scale = 1f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            delta = dt * scale;
            t += delta;
            ut += dt;
        }

        internal static void BeginFixed()
        {
            inFixed = true;
            ft += fixedDeltaTime;
        }

        internal static void EndFixed() { inFixed = false; }
    }

    /// <summary>One finger, set by the host through EngineHost.Touch/Move/Release; button 0 only.</summary>
    public static class Input
    {
        private static bool pendingDown, pendingUp, fingerDown;
        private static bool down, held, up;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Any button other than 0 always reads false here, whereas Unity also reports the right
        /// and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void Touch(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
            pendingDown = true;
            fingerDown = true;
        }

        internal static void Move(float x, float y) { mousePosition = new Vector3(x, y, 0f); }

        internal static void Release()
        {
            pendingUp = true;
            fingerDown = false;
        }

        internal static void Latch()
        {
            down = pendingDown;
            up = pendingUp;
            held = fingerDown || pendingDown;
            pendingDown = pendingUp = false;
        }

        internal static void EndFrame()
        {
            down = up = false;
        }

        internal static void Reset()
        {
            pendingDown = pendingUp = fingerDown = down = held = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here so that the host can choose the screen size. In Unity
        /// they are read-only and follow the window or the device.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
