// Stand-in for DOTween (namespace DG.Tweening): Tween, Tweener, Sequence, DOTween, Ease, LoopType, RotateMode and TweenCallback.
// A tween really moves its target over the frames of its duration: a hidden runner object (made on demand, kept across scene loads,
// made again after EngineLoop.Reset) advances every playing tween each frame by Time.deltaTime, or by Time.unscaledDeltaTime after
// SetUpdate(true). The start value is read when the tween starts (after its delay); the ease shapes the way; loops restart or go
// back and forth; OnComplete runs at the end, after which the tween is killed. A tween whose target object is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public object target;
        public object id;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal bool unscaled, autoKill = true, isRelative;
        internal bool playing = true, startedUp, completed, killed;
        internal Sequence parent;
        internal float elapsed;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        internal Tween() { DOTween.Add(this); }

        public bool active => !killed;
        /// <summary>Delay plus every loop; infinite for endless loops.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>Reads the start values (the first time the tween plays past its delay).</summary>
        internal virtual void Startup() { }
        /// <summary>Shows the tween at this place within one loop (0..duration).</summary>
        internal abstract void Apply(float position, int loop);

        internal void Advance(float dt)
        {
            if (killed || !playing || completed) return;
            elapsed += dt;
            Render(elapsed);
        }

        /// <summary>Shows the tween at this time since it began (delay included), running its callbacks on the way.</summary>
        internal void Render(float time)
        {
            if (killed || time < delay) return;
            if (target is UnityEngine.Object o && o == null) { DoKill(); return; }
            if (!startedUp)
            {
                startedUp = true;
                Startup();
                Call(onStart);
                if (killed) return;
            }
            float t = time - delay;
            bool done = loops >= 0 && t >= duration * loops;
            int loop = 0;
            float pos = duration;
            if (done) loop = loops - 1;
            else if (duration > 0) { loop = (int)(t / duration); pos = t - loop * duration; }
            else done = true;
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            try { Apply(backwards ? duration - pos : pos, loop); }
            catch (Exception e) { EngineLoop.ReportException(e); DoKill(); return; }
            Call(onUpdate);
            if (done && !completed && !killed)
            {
                completed = true;
                playing = false;
                Call(onComplete);
                if (autoKill && parent == null) DoKill();
            }
        }

        /// <summary>Eased share of the way (0..1, beyond for the back eases) at this place within a loop.</summary>
        internal float Eased(float position) => Evaluate(ease, duration > 0 ? Mathf.Clamp01(position / duration) : 1f, overshoot);

        internal static void Call(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { EngineLoop.ReportException(e); }
        }

        internal void DoKill()
        {
            if (killed) return;
            killed = true;
            playing = false;
            DOTween.Remove(this);
            if (this is Sequence s) foreach (Tween child in s.Children) child.DoKill();
            Call(onKill);
        }

        internal static float Evaluate(Ease ease, float t, float s)
        {
            const float pi = (float)Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * pi / 2);
                case Ease.OutSine: return (float)Math.Sin(t * pi / 2);
                case Ease.InOutSine: return -((float)Math.Cos(pi * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t == 0 || t == 1) return t;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (t - 1) * (t - 1);
                case Ease.InOutBack:
                    float s2 = s * 1.525f;
                    return t < 0.5f ? (2 * t) * (2 * t) * ((s2 + 1) * 2 * t - s2) / 2
                                    : ((2 * t - 2) * (2 * t - 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    /// <summary>A tween of one value of its target.</summary>
    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly T endValue;
        T from, to;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = Math.Max(0, duration);
            this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            from = getter();
            to = isRelative && add != null ? add(from, endValue) : endValue;
        }

        internal override void Apply(float position, int loop) => setter(lerp(from, to, Eased(position)));
    }

    /// <summary>A timeline of tweens and callbacks, played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastStart;
        float lastPos = -1;
        int lastLoop = -1;

        internal Sequence() { ease = Ease.Linear; }
        internal IEnumerable<Tween> Children => items.Where(i => i.tween != null).Select(i => i.tween).ToList();

        /// <summary>A sequence can only be built before it starts; a tween it refuses plays on its own.</summary>
        bool Locked()
        {
            bool locked = killed || startedUp || elapsed > 0;
            if (locked) Debug.LogWarning("DOTween: a sequence cannot be changed once it has started");
            return locked;
        }

        public Sequence Insert(float at, Tween t)
        {
            if (Locked()) return this;
            if (t == null || t.killed || t.parent != null || t == this) { Debug.LogWarning("DOTween: this tween cannot be added to a sequence"); return this; }
            DOTween.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
            lastStart = at;
            return this;
        }
        public Sequence Append(Tween t) => Insert(duration, t);
        /// <summary>Starts the tween with the one added last.</summary>
        public Sequence Join(Tween t) => Insert(lastStart, t);
        public Sequence AppendInterval(float interval)
        {
            if (!Locked()) duration += Math.Max(0, interval);
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence InsertCallback(float at, TweenCallback callback)
        {
            if (Locked()) return this;
            items.Add(new Item { at = at, callback = callback });
            duration = Math.Max(duration, at);
            return this;
        }

        internal override void Apply(float position, int loop)
        {
            if (loop != lastLoop)
            {
                lastLoop = loop;
                lastPos = -1;
                foreach (Tween c in Children) { c.completed = false; c.playing = true; }
            }
            foreach (Item i in items.ToList())
            {
                if (killed) return;
                if (i.callback != null) { if (lastPos < i.at && position >= i.at) Call(i.callback); }
                else if (position >= i.at) i.tween.Render(position - i.at);
            }
            lastPos = position;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                // None yet, or the engine was reset: the tweens of before are gone with their objects.
                tweens.Clear();
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            tweens.Add(t);
        }
        internal static void Remove(Tween t) => tweens.Remove(t);

        /// <summary>Advances every playing tween by one frame.</summary>
        internal static void Update()
        {
            foreach (Tween t in tweens.ToList())
                if (tweens.Contains(t)) t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        internal static List<Tween> With(object targetOrId) => tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToList();

        public static Sequence Sequence() => new Sequence();

        /// <summary>Tweens any value through a getter and a setter.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new ValueTweener<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = With(targetOrId);
            foreach (Tween t in found) t.Kill(complete);
            return found.Count;
        }

        public static int KillAll(bool complete = false)
        {
            List<Tween> all = tweens.ToList();
            foreach (Tween t in all) t.Kill(complete);
            return all.Count;
        }

        /// <summary>Kills every tween without running its callbacks; with destroy, the runner goes too.</summary>
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens.ToList()) { t.onKill = null; t.DoKill(); }
            tweens.Clear();
            if (destroy && runner != null) { UnityEngine.Object.Destroy(runner.gameObject); runner = null; }
        }
    }

    /// <summary>The hidden object that advances the tweens each frame.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }
}
