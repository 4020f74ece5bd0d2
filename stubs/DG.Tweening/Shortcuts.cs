// Stand-in for DOTween's shortcut extension methods (DOScale, DOLocalMove, DOMoveY, DOLocalRotate, DOFade, DOColor, DOAnchorPos...,
// DOSizeDelta, DOValue, DOSetFloat) and the per-target controls (DOPause, DOPlay, DOKill). Each tween's target is the object the
// shortcut was called on.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
        static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
            => new ValueTweener<T>(getter, setter, endValue, duration, lerp, add) { target = target };
        static Tweener Make(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(target, getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        static Tweener Make(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Make(target, getter, setter, endValue, duration, Lerp, (a, b) => a + b);
        static Tweener Make(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Make(target, getter, setter, endValue, duration, Lerp, (a, b) => a + b);

        // Transform
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.position.y, y => { Vector3 p = target.position; p.y = Snap(y, snapping); target.position = p; }, endValue, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration);

        /// <summary>Fast turns each angle the short way; FastBeyond360 goes the whole way between the angles; the Add modes turn by the
        /// given angles about the local (or world) axes.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion startLocal = Quaternion.identity, startWorld = Quaternion.identity;
            Vector3 startAngles = Vector3.zero;
            // The getter runs once, when the tween starts: it reads the start rotation; the tweened value is the share of the turn.
            DOGetter<float> getStart = () => { startLocal = target.localRotation; startWorld = target.rotation; startAngles = target.localEulerAngles; return 0f; };
            DOSetter<float> turn = p =>
            {
                switch (mode)
                {
                    case RotateMode.LocalAxisAdd: target.localRotation = startLocal * Quaternion.Euler(endValue * p); break;
                    case RotateMode.WorldAxisAdd: target.rotation = Quaternion.Euler(endValue * p) * startWorld; break;
                    case RotateMode.FastBeyond360: target.localEulerAngles = Lerp(startAngles, endValue, p); break;
                    default:
                        target.localEulerAngles = new Vector3(startAngles.x + Mathf.DeltaAngle(startAngles.x, endValue.x) * p,
                            startAngles.y + Mathf.DeltaAngle(startAngles.y, endValue.y) * p, startAngles.z + Mathf.DeltaAngle(startAngles.z, endValue.z) * p);
                        break;
                }
            };
            return Make(target, getStart, turn, 1f, duration);
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Make(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(Snap(x, snapping), target.anchoredPosition.y), endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(y, snapping)), endValue, duration);
        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = Snap(v, snapping), endValue, duration);
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Make(target, () => target.sizeDelta, v => target.sizeDelta = Snap(v, snapping), endValue, duration);

        // UI
        /// <summary>Tweens the alpha of the graphic's colour (Text, Image, TMP_Text...).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Make(target, () => target.color, c => target.color = c, endValue, duration, Lerp, (a, b) => a + b);
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.value, v => target.value = Snap(v, snapping), endValue, duration);

        // Audio
        /// <summary>Tweens an exposed parameter of the mixer.</summary>
        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
            => Make(target, () => { float v; target.GetFloat(floatName, out v); return v; }, v => target.SetFloat(floatName, v), endValue, duration);

        // Controls by target
        /// <summary>Pauses the tweens of this target; returns how many.</summary>
        public static int DOPause(this Component target) => Each(target, t => t.Pause());
        public static int DOPlay(this Component target) => Each(target, t => t.Play());
        public static int DOKill(this Component target, bool complete = false) => Each(target, t => t.Kill(complete));

        /// <summary>
        /// Counts every tween found for the target or id, whatever its state. For DOKill this
        /// matches DOTween. DOPause and DOPlay differ: here they also count tweens that were
        /// already paused or already playing, while DOTween counts only the tweens whose state the
        /// call actually changes.
        /// </summary>
        static int Each(object target, Action<Tween> act)
        {
            var found = DOTween.With(target);
            foreach (Tween t in found) act(t);
            return found.Count;
        }
    }
}
