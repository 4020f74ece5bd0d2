// Stand-in for DOTween's chained settings and controls (TweenSettingsExtensions, TweenExtensions): ease, loops, delay, update on
// unscaled time, auto-kill, id, relative end value, callbacks; play, pause, kill, complete, restart and rewind.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        /// <summary>The overshoot is how far the back eases go past the ends.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (t != null) { t.SetEase(ease); t.overshoot = overshoot; } return t; }
        /// <summary>-1 loops for ever; Yoyo plays every second loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.startedUp) return t;
            t.loops = loops < 0 ? (t.parent != null ? 1 : -1) : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.startedUp) t.delay = Math.Max(0, delay); return t; }
        /// <summary>true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        /// <summary>The end value is read as a change from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.startedUp) t.isRelative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete, it first jumps to its end (running OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            t.DoKill();
        }

        /// <summary>Jumps to the end (of the first loop, for endless loops).</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || t.killed || t.completed || t.parent != null) return;
            t.elapsed = t.loops < 0 ? t.delay + t.duration : t.FullDuration;
            t.Render(t.elapsed);
            if (t.loops < 0 && !t.killed) { t.completed = true; t.playing = false; Tween.Call(t.onComplete); if (t.autoKill) t.DoKill(); }
        }

        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null && !t.killed && !t.completed) t.playing = true; return t; }

        /// <summary>Back to the start values, playing again.</summary>
        public static void Restart(this Tween t)
        {
            if (t == null || t.killed) return;
            t.Rewind();
            t.playing = true;
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t)
        {
            if (t == null || t.killed) return;
            t.elapsed = 0;
            t.completed = false;
            t.playing = false;
            if (t.startedUp) t.Apply(0, 0);
        }

        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing;
    }
}
