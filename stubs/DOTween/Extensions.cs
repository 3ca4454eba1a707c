// Stand-in for DOTween's static API, shortcut extensions (Transform move/rotate/scale/shake, CanvasGroup, Graphic, Outline) and
// tween settings/controls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweens.Float(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Tweens.Alpha(null, () => getter(), c => setter(c), endValue, duration);
        }

        /// <summary>Completes the tweens whose target or id is the given object (each runs its OnComplete); returns how many.</summary>
        public static int Complete(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in TweenManager.All())
                if (t.active && !t.completed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Complete(); n++; }
            return n;
        }

        /// <summary>Kills the tweens whose target or id is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.All())
                if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }
    }

    // Builders shared by the shortcuts.
    internal static class Tweens
    {
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return new TweenerCore<float>(target, get, set, end, duration, (a, b, p) => a + (b - a) * p, (s, e, rel) => rel ? s + e : e);
        }

        internal static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            return Float(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration);
        }

        // axis: -1 all three components, else only x (0), y (1) or z (2) moves.
        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, int axis, bool snapping)
        {
            return new TweenerCore<Vector3>(target, get, set, end, duration,
                (a, b, p) => Snap(Vector3.LerpUnclamped(a, b, p), snapping),
                (s, e, rel) =>
                {
                    Vector3 r = rel ? s + e : e;
                    if (axis == 0) r = new Vector3(r.x, s.y, s.z);
                    else if (axis == 1) r = new Vector3(s.x, r.y, s.z);
                    else if (axis == 2) r = new Vector3(s.x, s.y, r.z);
                    return r;
                });
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class ShortcutExtensions
    {
        /// <summary>Rotates the local Euler angles to endValue: Fast takes the shorter way round on each axis, FastBeyond360
        /// goes the whole way to the value as given (more than a full turn if it says so).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, p) => Vector3.LerpUnclamped(a, b, p),
                (s, e, rel) =>
                {
                    Vector3 r = rel ? s + e : e;
                    // WorldAxisAdd and LocalAxisAdd are taken like Fast in this stub, heading for
                    // endValue by the shorter way; DOTween adds the rotation to the current one
                    // about world or local axes.
                    if (mode == RotateMode.FastBeyond360) return r;
                    return new Vector3(Shortest(s.x, r.x), Shortest(s.y, r.y), Shortest(s.z, r.z));
                });
        }

        static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return from + d;
        }

        /// <summary>Shakes the local position in random directions, vibrato changes per duration, the swing fading out;
        /// it ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            int n = Math.Max(1, vibrato);
            Vector3[] offsets = new Vector3[n];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < n; i++)
            {
                // Each swing turns away from the last by about half a turn, give or take the randomness.
                if (i > 0) angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float len = strength * (1f - (float)i / n);
                offsets[i] = new Vector3(len * Mathf.Cos(angle * Mathf.Deg2Rad), len * Mathf.Sin(angle * Mathf.Deg2Rad), 0f);
            }
            Tweener t = new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration,
                (s, e, p) =>
                {
                    Vector3 v = p >= 1f ? s : s + offsets[Math.Min(n - 1, (int)(p * n))];
                    return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
                },
                (s, e, rel) => s);
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.position, v => target.position = v, endValue, duration, -1, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, -1, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, 1, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, 1, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, -1, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, 0f, 0f), duration, 0, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(0f, endValue, 0f), duration, 1, false);
        }

        /// <summary>Shakes the local position by a strength per axis (see the float overload).</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            return Shake(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, snapping);
        }

        /// <summary>Shakes the local scale by a strength per axis, the swing fading out; it ends where it started.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            return Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, randomness, false);
        }

        static Tweener Shake(Transform target, Func<Vector3> get, Action<Vector3> set, float duration, Vector3 strength, int vibrato, float randomness, bool snapping)
        {
            int n = Math.Max(1, vibrato);
            Vector3[] offsets = new Vector3[n];
            float sign = 1f;
            for (int i = 0; i < n; i++)
            {
                // Each swing goes the other way, scaled by a random share of the randomness, and fades out.
                float len = (1f - (float)i / n) * (1f - UnityEngine.Random.Range(0f, Mathf.Clamp01(randomness / 180f)) * 0.5f);
                offsets[i] = new Vector3(strength.x * len * sign, strength.y * len * sign, strength.z * len * sign);
                sign = -sign;
            }
            Tweener t = new TweenerCore<Vector3>(target, get, set, Vector3.zero, duration,
                (s, e, p) =>
                {
                    Vector3 v = p >= 1f ? s : s + offsets[Math.Min(n - 1, (int)(p * n))];
                    return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
                },
                (s, e, rel) => s);
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>Turns the local Euler angles by punch and back, vibrato swings that die out; it ends where it started.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new TweenerCore<Vector3>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration,
                (s, e, p) =>
                {
                    float swing = (float)Math.Sin(p * Math.PI * vibrato) * (1f - p);
                    if (swing < 0f) swing *= Mathf.Clamp01(elasticity);
                    return s + (e - s) * swing;
                },
                (s, e, rel) => s + e);
        }

        /// <summary>Shakes the position by punch and back, vibrato swings that die out over the duration; it ends where it started.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v, punch, duration,
                (s, e, p) =>
                {
                    float swing = (float)Math.Sin(p * Math.PI * vibrato) * (1f - p);
                    if (swing < 0f) swing *= Mathf.Clamp01(elasticity);
                    Vector3 v = s + (e - s) * swing;
                    return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
                },
                (s, e, rel) => s + e);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweens.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Outline target, float endValue, float duration)
        {
            return Tweens.Alpha(target, () => target.effectColor, c => target.effectColor = c, endValue, duration);
        }

        /// <summary>Types endValue into the text, letter by letter over the duration (a typewriter).</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string text = endValue ?? string.Empty;
            float shown = 0f;
            return Tweens.Float(target, () => shown, v => { shown = v; target.text = text.Substring(0, Math.Min(text.Length, (int)Math.Round(v))); }, text.Length, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }

        public static T SetAutoKill<T>(this T t) where T : Tween { return t.SetAutoKill(true); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { if (!t.started) t.relative = isRelative; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>An id that DOTween.Kill and DOTween.Complete can find the tween by.</summary>
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        /// <summary>Sets the value the tween starts from (instead of the target's value at startup) and rewinds to it.</summary>
        public static T ChangeStartValue<T>(this T t, object newStartValue, float newDuration = -1f) where T : Tweener
        {
            // Only Vector3 and float tweens take a new start in this stub; any other type logs an
            // error and is left unchanged, unlike DOTween, which takes any start value of the
            // tween's own type.
            if (t is TweenerCore<Vector3> v && newStartValue is Vector3 sv) v.ChangeStart(sv);
            else if (t is TweenerCore<float> f && newStartValue is float sf) f.ChangeStart(sf);
            else { Debug.LogError("ChangeStartValue: the start value's type doesn't match the tween's."); return t; }
            if (newDuration > 0f) t.duration = newDuration;
            if (t.started) t.Startup();
            t.Restart();
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) { t.Complete(); }

        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }

        public static T Pause<T>(this T t) where T : Tween { if (t.active) t.playing = false; return t; }

        public static T Play<T>(this T t) where T : Tween { if (t.active && !t.completed) t.playing = true; return t; }

        public static bool IsPlaying(this Tween t) { return t.active && t.playing && !t.completed; }
    }
}
