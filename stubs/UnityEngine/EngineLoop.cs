// Stand-in for the engine's player loop, its Time and its coroutines (UnityEngine.Time, Coroutine, YieldInstruction and the yield
// instructions, AsyncOperation, MonoBehaviour.Invoke). Time is virtual: a frame is 0.02 s (scaled by Time.timeScale), and nothing moves
// between frames: the host or a test runs them with EngineLoop.Step/Run. Each frame runs Start, FixedUpdate (with the physics step),
// Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys and scene loads, in that order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Seconds of one frame, before Time.timeScale.</summary>
        public const float FrameSeconds = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> timedDestroy = new List<KeyValuePair<double, Object>>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static int deferDepth;
        static double fixedAccumulator;
        internal static bool InFrame;
        internal static bool EndOfFramePhase;
        internal static bool BuildingAsset;
        internal static int CurrentSceneHandle;

        /// <summary>Exceptions the game's messages threw; each is also logged, and the frame goes on, as in the engine.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Called at the start of Reset, so that stand-ins keeping static state (network, master server) forget it too.</summary>
        internal static event Action Resetting;
        /// <summary>Called after each frame (the host uses it to print, tests to watch).</summary>
        public static event Action FrameEnded;

        public static void Step()
        {
            if (InFrame) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            InFrame = true;
            try
            {
                Time.BeginFrame(FrameSeconds);
                Input.BeginFrame();
                RunStarts();
                fixedAccumulator += FrameSeconds * Time.timeScale;
                while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    Time.fixedTimeValue += Time.fixedDeltaTime;
                    try
                    {
                        RunStarts();
                        Each("FixedUpdate");
                        Physics.Simulate(Time.fixedDeltaTime);
                        Coroutines.Resume(WaitPhase.FixedUpdate);
                    }
                    finally { Time.inFixed = false; }
                }
                RunStarts();
                Each("Update");
                Invoker.Run();
                Coroutines.Resume(WaitPhase.Frame);
                Each("LateUpdate");
                EndOfFramePhase = true;
                Coroutines.Resume(WaitPhase.EndOfFrame);
                EndOfFramePhase = false;
                ProcessDestroys();
                SceneManager.ProcessLoads();
            }
            finally { InFrame = false; EndOfFramePhase = false; }
            FrameEnded?.Invoke();
        }

        /// <summary>Runs frames for the given virtual seconds (unscaled).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until the condition holds; false when it still fails after maxSeconds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            int frames = (int)(maxSeconds / FrameSeconds);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Forgets every object, scene, coroutine, timer and input, as a fresh start of the engine.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in objects.ToList()) { foreach (Component c in go.components) c.destroyed = true; go.destroyed = true; }
            objects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); timedDestroy.Clear(); deferred.Clear();
            deferDepth = 0; fixedAccumulator = 0; InFrame = false; BuildingAsset = false; Exceptions.Clear();
            Coroutines.Clear(); Invoker.Clear(); Time.Reset(); Input.Reset(); Application.ResetState(); Physics.Reset(); SceneManager.Reset(); Resources.Reset();
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed).ToList();
        internal static int RootIndex(GameObject go) => objects.Where(o => o.transform.parent == null).ToList().IndexOf(go);
        internal static string SceneNameOf(GameObject go) => go.keptOnLoad ? "DontDestroyOnLoad" : SceneManager.GetActiveScene().name;
        internal static int SceneIndexOf(GameObject go) => go.keptOnLoad ? -1 : SceneManager.GetActiveScene().buildIndex;
        internal static List<GameObject> Roots() => objects.Where(o => !o.destroyed && o.transform.parent == null).ToList();

        public static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (deferDepth > 0) deferred.Add(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (deferDepth == 0) Sync(c);
        }

        /// <summary>Holds back Awake/OnEnable of the objects made until the matching EndDefer, as the engine does while it loads a
        /// scene or copies a prefab, so that every reference is set before the first message. A copy (onlyMade) wakes only its own
        /// objects: an object whose parent is being enabled waits for its turn, as in the engine.</summary>
        internal static void BeginDefer() { deferDepth++; }
        internal static List<GameObject> EndDefer(bool onlyMade = false)
        {
            if (--deferDepth > 0) return new List<GameObject>();
            List<GameObject> made = deferred.ToList();
            deferred.Clear();
            foreach (GameObject go in onlyMade ? made : objects.ToList()) SyncObject(go);
            return made;
        }
        internal static List<GameObject> Deferred => deferred;

        internal static void SyncHierarchy(GameObject go)
        {
            if (go.isAsset || deferDepth > 0) return;
            foreach (Transform t in go.transform.SelfAndDescendants().ToList()) SyncObject(t.gameObject);
        }
        static void SyncObject(GameObject go)
        {
            if (go.destroyed || go.isAsset) return;
            foreach (Component c in go.components.ToList()) Sync(c);
        }

        /// <summary>Brings the messages in line with the state: Awake the first time the object is active, OnEnable/OnDisable as the
        /// component becomes active and enabled or stops being so.</summary>
        internal static void Sync(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed || b.gameObject.isAsset || deferDepth > 0) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Call(b, "Awake");
                if (b.destroyed) return;
                active = b.gameObject.activeInHierarchy;
            }
            bool want = active && b.enabled;
            if (want && !b.onEnabled)
            {
                b.onEnabled = true;
                Messages.Call(b, "OnEnable");
            }
            else if (!want && b.onEnabled)
            {
                b.onEnabled = false;
                Messages.Call(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour m) Coroutines.Stop(m, x => true);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started || !b.onEnabled || b.destroyed) continue;
                b.started = true;
                object r = Messages.Call(b, "Start");
                if (r is IEnumerator e && !b.destroyed) b.StartCoroutine(e);
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.onEnabled && b.started && !b.destroyed && Messages.Has(b, message)) Messages.Call(b, message);
        }

        /// <summary>Sends a message with its arguments to every active, enabled behaviour (e.g. OnLevelWasLoaded).</summary>
        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.onEnabled || b.destroyed) continue;
                if (Messages.Has(b, message, 1)) Messages.Call(b, message, arg);
                else if (Messages.Has(b, message, 0)) Messages.Call(b, message);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
            else timedDestroy.Add(new KeyValuePair<double, Object>(Time.timeValue + t, obj));
        }

        static void ProcessDestroys()
        {
            foreach (var kv in timedDestroy.ToList())
                if (kv.Key <= Time.timeValue + 1e-6) { timedDestroy.Remove(kv); pendingDestroy.Add(kv.Value); }
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            if (go.isAsset) { go.destroyed = true; return; }
            List<GameObject> all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            DisableAll(all);
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToList())
                {
                    if (c.destroyed) continue;
                    if (c is MonoBehaviour mb) { Coroutines.Stop(mb, x => true); Invoker.Cancel(mb, null); behaviours.Remove(mb); }
                    if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
                    c.destroyed = true;
                }
            go.transform.parentTransform?.children.Remove(go.transform);
            foreach (GameObject g in all) { g.destroyed = true; objects.Remove(g); }
        }

        static void DisableAll(List<GameObject> all)
        {
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToList())
                    if (c is Behaviour b && b.onEnabled && !b.destroyed) { b.onEnabled = false; Messages.Call(b, "OnDisable"); }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Messages.Call(b, "OnDisable"); }
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, x => true); Invoker.Cancel(mb, null); behaviours.Remove(mb); }
            if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        /// <summary>Destroys at once every root object not kept with DontDestroyOnLoad (a single-mode scene load).</summary>
        internal static void UnloadScene()
        {
            // As the engine unloads a scene: every object of it is disabled before any is destroyed.
            List<GameObject> roots = Roots().Where(r => !r.keptOnLoad).ToList();
            DisableAll(roots.SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject).ToList());
            foreach (GameObject root in roots) DestroyGameObject(root);
        }
    }

    public static class Time
    {
        internal static double timeValue, unscaledValue, fixedTimeValue, levelLoadTime;
        internal static int frames;
        internal static bool inFixed;
        static float frameDelta = EngineLoop.FrameSeconds;
        static float scale = 1f;

        internal static void BeginFrame(float seconds)
        {
            frames++;
            frameDelta = seconds;
            unscaledValue += seconds;
            timeValue += seconds * scale;
        }
        internal static void Reset()
        {
            timeValue = unscaledValue = fixedTimeValue = levelLoadTime = 0; frames = 0; inFixed = false; scale = 1f; fixedDeltaTime = 0.02f;
        }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta * scale;
        public static float unscaledDeltaTime => frameDelta;
        /// <summary>
        /// No smoothing here: it equals deltaTime, while Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// Stored but read by nothing here, so it caps no frame; in Unity it is the upper bound of
        /// deltaTime.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time => inFixed ? (float)fixedTimeValue : (float)timeValue;
        public static float fixedTime => (float)fixedTimeValue;
        public static float unscaledTime => (float)unscaledValue;
        /// <summary>
        /// Virtual unscaled time, advanced only by whole frames, not the wall clock that Unity
        /// reports.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledValue;
        public static float timeSinceLevelLoad => (float)(timeValue - levelLoadTime);
        public static int frameCount => frames;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A wait the coroutine checks each frame: it goes on once keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledValue + time - 1e-6; }
        public override bool keepWaiting => Time.unscaledValue < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone => done;
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete has run is never called here; this includes any
        /// ResourceRequest, which completes in its constructor. Unity calls a handler added to an
        /// already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        /// <summary>Marks the operation done and raises completed.</summary>
        protected internal void Complete()
        {
            if (done) return;
            done = true; progress = 1f;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string methodName;
        internal bool done;
        internal WaitPhase phase;
        internal int readyFrame;
        internal double until = double.NegativeInfinity;
        internal object waitOn;
    }

    internal enum WaitPhase { Frame, FixedUpdate, EndOfFrame }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        public static void Clear() { running.Clear(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, Root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            owner.coroutines.Add(c);
            Advance(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in owner.coroutines.Where(which).ToList()) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            c.owner.coroutines.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineLoop.ReportException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { c.stack.Push(nested); continue; }
                SetWait(c, y);
                return;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c.phase = WaitPhase.Frame;
            c.until = double.NegativeInfinity;
            c.waitOn = null;
            c.readyFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.until = Time.timeValue + w.seconds - 1e-6;
            else if (y is WaitForFixedUpdate) c.phase = WaitPhase.FixedUpdate;
            else if (y is WaitForEndOfFrame)
            {
                c.phase = WaitPhase.EndOfFrame;
                c.readyFrame = EngineLoop.InFrame && !EngineLoop.EndOfFramePhase ? Time.frameCount : Time.frameCount + 1;
            }
            else if (y is Coroutine || y is AsyncOperation) c.waitOn = y;
        }

        static bool Ready(Coroutine c, WaitPhase phase)
        {
            if (c.phase != phase) return false;
            if (phase != WaitPhase.FixedUpdate && Time.frameCount < c.readyFrame) return false;
            if (Time.timeValue < c.until) return false;
            if (c.waitOn is Coroutine other && !other.done) return false;
            if (c.waitOn is AsyncOperation op && !op.isDone) return false;
            return true;
        }

        public static void Resume(WaitPhase phase)
        {
            foreach (Coroutine c in running.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }

    internal static class Invoker
    {
        sealed class Entry { public MonoBehaviour target; public string method; public double due; public float repeat; public int frame; }
        static readonly List<Entry> entries = new List<Entry>();

        public static void Clear() { entries.Clear(); }
        public static void Add(MonoBehaviour target, string method, float delay, float repeat)
            => entries.Add(new Entry { target = target, method = method, due = Time.timeValue + delay - 1e-6, repeat = repeat, frame = Time.frameCount });
        public static void Cancel(MonoBehaviour target, string method) => entries.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        public static bool IsInvoking(MonoBehaviour target, string method) => entries.Any(e => e.target == (object)target && (method == null || e.method == method));

        public static void Run()
        {
            foreach (Entry e in entries.ToList())
            {
                if (!entries.Contains(e)) continue;
                if (e.target.destroyed) { entries.Remove(e); continue; }
                if (Time.timeValue < e.due || Time.frameCount <= e.frame) continue;
                if (e.repeat > 0) e.due += e.repeat; else entries.Remove(e);
                Messages.Call(e.target, e.method);
            }
        }
    }
}
