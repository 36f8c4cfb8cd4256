// Stand-in for Unity's player loop (Unity engine): Engine.Step runs one frame of 1/60 s in Unity's order
// (pending Start calls, FixedUpdate, Update, Invoke and coroutines, LateUpdate, the main-thread
// SynchronizationContext, end-of-frame Destroy and scene loads), sends the messages by name whatever their
// access, and runs [RuntimeInitializeOnLoadMethod] methods once at Init. Time keeps the frame clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameLength = 1.0 / 60.0;
        internal const float FixedLength = 0.02f;
        internal static double s_Time;
        internal static double s_Unscaled;
        internal static bool s_InFixedUpdate;
        static float s_TimeScale = 1f;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = Math.Max(0f, value);
        }

        /// <summary>
        /// Every frame reports the same 1/60 s scaled by timeScale, whereas Unity reports the
        /// measured length of each frame.
        /// </summary>
        public static float deltaTime => s_InFixedUpdate ? FixedLength : (float)(FrameLength * s_TimeScale);

        /// <summary>
        /// This is always 1/60 s, unlike Unity, which reports the real time the last frame took.
        /// </summary>
        public static float unscaledDeltaTime => (float)FrameLength;

        /// <summary>
        /// Inside FixedUpdate this still gives the frame's scaled time, whereas Unity gives
        /// Time.fixedTime there.
        /// </summary>
        public static float time => (float)s_Time;

        public static float unscaledTime => (float)s_Unscaled;

        public static int frameCount { get; internal set; }

        // Whether scaled time has reached due (within float precision of the seconds the caller gave).
        internal static bool Reached(double due) => s_Time + 1e-6 >= due;
    }

    public static class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        // Awoken behaviours in the order they woke; the frame's messages go through them in this order.
        static readonly List<Behaviour> s_Live = new List<Behaviour>();
        static readonly Queue<Behaviour> s_StartQueue = new Queue<Behaviour>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext s_Context = new MainThreadContext();
        static bool s_Initialized;
        static bool s_InFrame;
        static Action s_PendingScene;
        static double s_FixedTime;

        // The first use of the engine installs its context on that thread.
        static Engine()
        {
            Init();
        }

        public static event Action frameEnded;

        public static int frameCount => Time.frameCount;

        public static IEnumerable<GameObject> rootObjects => s_Roots.ToArray();

        // Installs the main-thread context on the calling thread; the first call runs the
        // [RuntimeInitializeOnLoadMethod] methods of the game's assemblies.
        public static void Init()
        {
            if (SynchronizationContext.Current != s_Context)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
            s_Context.m_Thread = Thread.CurrentThread;
            if (s_Initialized)
            {
                return;
            }
            s_Initialized = true;
            var methods = new List<(MethodInfo, RuntimeInitializeOnLoadMethodAttribute)>();
            foreach (Assembly a in GameAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && m.GetParameters().Length == 0)
                        {
                            methods.Add((m, attr));
                        }
                    }
                }
            }
            // Unity's order: SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad, AfterSceneLoad.
            int[] rank = { 4, 3, 1, 2, 0 };
            // All of these, AfterSceneLoad included, run here at the first Init before any scene
            // is built, whereas Unity runs AfterSceneLoad methods only once the first scene has
            // loaded.
            foreach (var (m, _) in methods.OrderBy(p => rank[(int)p.Item2.loadType]))
            {
                try
                {
                    m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The loaded assemblies that are not the runtime's or the test framework's, with the ones they
        // reference (so the game's assembly counts before its types are first used).
        static IEnumerable<Assembly> GameAssemblies()
        {
            var seen = new Dictionary<string, Assembly>();
            var todo = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (todo.Count > 0)
            {
                Assembly a = todo.Pop();
                string n = a.GetName().Name;
                if (a.IsDynamic || IsFramework(n) || seen.ContainsKey(n))
                {
                    continue;
                }
                seen[n] = a;
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                {
                    if (!IsFramework(r.Name) && !seen.ContainsKey(r.Name))
                    {
                        try
                        {
                            todo.Push(Assembly.Load(r));
                        }
                        catch (Exception)
                        {
                            // A reference that is not shipped (an analyzer or optional dependency): nothing to run.
                        }
                    }
                }
            }
            return seen.Values;
        }

        static bool IsFramework(string n) => n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit")
            || n == "mscorlib" || n == "netstandard" || n.StartsWith("testhost") || n.StartsWith("Clipper2");

        public static void Step()
        {
            Init();
            s_InFrame = true;
            Time.frameCount++;
            Time.s_Unscaled += Time.FrameLength;
            Time.s_Time += Time.FrameLength * Time.timeScale;

            while (s_StartQueue.Count > 0)
            {
                Behaviour b = s_StartQueue.Dequeue();
                b.m_StartQueued = false;
                if (!b.m_Destroyed && !b.m_Started && b.m_OnEnabled)
                {
                    b.m_Started = true;
                    SendMessage(b, "Start");
                }
            }

            // This catch-up loop has no upper bound, unlike Unity, which limits the fixed steps of
            // one frame through Time.maximumDeltaTime.
            while (Time.Reached(s_FixedTime + Time.FixedLength))
            {
                s_FixedTime += Time.FixedLength;
                Time.s_InFixedUpdate = true;
                CallStarted("FixedUpdate");
                Time.s_InFixedUpdate = false;
            }

            CallStarted("Update");

            foreach (Behaviour b in s_Live.ToArray())
            {
                if (b is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    RunInvokes(mb);
                    foreach (Coroutine co in mb.m_Coroutines.ToArray())
                    {
                        if (!co.m_Done && co.IsReady())
                        {
                            co.Resume();
                        }
                    }
                }
            }

            CallStarted("LateUpdate");

            s_Context.Pump();

            ProcessDestroys();
            if (s_PendingScene != null)
            {
                Action build = s_PendingScene;
                s_PendingScene = null;
                LoadSceneNow(build);
            }
            s_InFrame = false;

            if (frameEnded != null)
            {
                foreach (Action a in frameEnded.GetInvocationList())
                {
                    try
                    {
                        a();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        static void CallStarted(string message)
        {
            foreach (Behaviour b in s_Live.ToArray())
            {
                if (b.m_Started && b.m_OnEnabled && !b.m_Destroyed)
                {
                    SendMessage(b, message);
                }
            }
        }

        internal sealed class Invocation
        {
            internal readonly string m_Method;
            internal double m_Due;
            internal readonly float m_Rate;

            internal Invocation(string method, double due, float rate)
            {
                m_Method = method;
                m_Due = due;
                m_Rate = rate;
            }
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            foreach (Invocation inv in mb.m_Invokes.ToArray())
            {
                if (!Time.Reached(inv.m_Due))
                {
                    continue;
                }
                if (inv.m_Rate > 0f)
                {
                    inv.m_Due += inv.m_Rate;
                }
                else
                {
                    mb.m_Invokes.Remove(inv);
                }
                if (FindMethod(mb.GetType(), inv.m_Method) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.m_Method + " couldn't be called.");
                    continue;
                }
                SendMessage(mb, inv.m_Method);
            }
        }

        // The most derived parameterless instance method of that name, whatever its access.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        // Calls the message if the object has it; an exception is logged, as Unity does, and the frame goes on.
        internal static void SendMessage(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is System.Collections.IEnumerator routine && message == "Start" && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }

        // A behaviour that can run: Awake the first time its object is active, OnEnable when it is also
        // enabled, and Start queued for the next frame.
        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b.m_Destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Live.Add(b);
                SendMessage(b, "Awake");
                if (b.m_Destroyed || !b.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (b.m_Enabled && !b.m_OnEnabled)
            {
                b.m_OnEnabled = true;
                SendMessage(b, "OnEnable");
                if (!b.m_Started && !b.m_StartQueued)
                {
                    b.m_StartQueued = true;
                    s_StartQueue.Enqueue(b);
                }
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.m_OnEnabled)
            {
                b.m_OnEnabled = false;
                SendMessage(b, "OnDisable");
            }
        }

        // After an object's active flag or parent changed: OnEnable or OnDisable down its hierarchy.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive)
            {
                SetTreeActive(go, now);
            }
        }

        static void SetTreeActive(GameObject go, bool active)
        {
            if (active && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                    (c as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    SetTreeActive(child.gameObject, active);
                }
            }
        }

        internal static void AddRoot(GameObject go) => s_Roots.Add(go);

        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);

        internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);

        static void ProcessDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        // OnDisable (if it was running) then OnDestroy (if it woke), children too; then the object is null.
        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    SetTreeActive(go, false);
                }
                SendOnDestroy(go);
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.m_Children.Remove(go.transform);
                }
                else
                {
                    s_Roots.Remove(go);
                }
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.m_Destroyed)
                {
                    return;
                }
                Deactivate(c);
                if (c is Behaviour b && b.m_Awoken)
                {
                    SendMessage(b, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                MarkDestroyed(c);
            }
            else
            {
                SendMessage(obj, "OnDisable");
                SendMessage(obj, "OnDestroy");
                obj.m_Destroyed = true;
            }
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_Awoken)
                {
                    SendMessage(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                SendOnDestroy(child.gameObject);
            }
        }

        static void MarkDestroyed(Object obj)
        {
            obj.m_Destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Component c in go.m_Components)
                {
                    MarkDestroyed(c);
                }
                foreach (Transform child in go.transform.m_Children)
                {
                    MarkDestroyed(child.gameObject);
                }
            }
            else if (obj is Behaviour b)
            {
                s_Live.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.m_Invokes.Clear();
                }
            }
        }

        // SceneManager.LoadScene: at the end of the frame when asked during one, else at once.
        internal static void LoadScene(Action build)
        {
            if (s_InFrame)
            {
                s_PendingScene = build;
            }
            else
            {
                // Outside a frame the scene is torn down and rebuilt at once, whereas Unity's
                // SceneManager.LoadScene always finishes loading in the next frame.
                LoadSceneNow(build);
            }
        }

        static void LoadSceneNow(Action build)
        {
            Init();
            foreach (GameObject go in s_Roots.ToArray())
            {
                if (!go.m_DontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            ProcessDestroys();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Unity's main-thread context: continuations posted to it (from await, Task.Yield, or other threads)
        // run on the frame loop, each frame running those posted before it began.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly List<(SendOrPostCallback, object)> m_Queue = new List<(SendOrPostCallback, object)>();
            internal Thread m_Thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_Queue)
                {
                    m_Queue.Add((d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == m_Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Pump()
            {
                (SendOrPostCallback, object)[] batch;
                lock (m_Queue)
                {
                    batch = m_Queue.ToArray();
                    m_Queue.Clear();
                }
                foreach (var (d, state) in batch)
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
