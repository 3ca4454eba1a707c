// Stand-in for DOTween's tweens: a tween moves its target from the start to the end value over its duration in the engine's
// frame loop (EngineHost.OnFrame, scaled time), with delay, loops, easing, relative ends, Kill and Complete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// DOTween's Ease also has Flash, InFlash, OutFlash, InOutFlash and internal members, which
    /// this stub leaves out.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, autoKill = true;
        internal TweenCallback onComplete;

        internal bool active = true, playing = true, started, completed, backwards;
        float delayElapsed, elapsed;

        internal Tween() { TweenManager.Add(this); }

        internal abstract void Startup();

        internal abstract void SetAt(float easedPosition);

        internal void Update(float dt)
        {
            if (!active || !playing || completed) return;
            if (target is UnityEngine.Object o && o == null) { Kill(false); return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!started) { started = true; Startup(); }
            if (backwards)
            {
                // Played backwards it runs to the start and stops there, paused.
                elapsed = Math.Max(0f, elapsed - dt);
                Goto(elapsed);
                if (elapsed <= 0f) playing = false;
                return;
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops) Complete();
            else Goto(elapsed);
        }

        internal void PlayBackwards()
        {
            if (!active || !started || elapsed <= 0f) return;
            backwards = true;
            completed = false;
            playing = true;
        }

        internal void PlayForward()
        {
            if (!active) return;
            backwards = false;
            if (!completed) playing = true;
        }

        // A Yoyo loop with an odd index runs backwards, easing included.
        void Goto(float time)
        {
            int loop = duration > 0f ? (int)(time / duration) : 0;
            float p = duration > 0f ? (time - loop * duration) / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            SetAt(Easing.Evaluate(ease, p));
        }

        internal void Complete()
        {
            if (!active || completed || loops < 0) return;
            if (!started) { started = true; Startup(); }
            elapsed = duration * loops;
            SetAt(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
            completed = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill) Kill(false);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
            TweenManager.Remove(this);
        }

        // Back to the start, paused (DOTween's Rewind).
        internal void Rewind()
        {
            if (!active) return;
            elapsed = delayElapsed = 0f;
            completed = backwards = false;
            playing = false;
            if (started) SetAt(0f);
        }

        internal void Restart()
        {
            if (!active) return;
            elapsed = delayElapsed = 0f;
            completed = backwards = false;
            playing = true;
            if (started) SetAt(0f);
        }
    }

    public abstract class Tweener : Tween { }

    // One value of type T between a start (read at startup, after the delay, unless given) and an end.
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, bool, T> resolveEnd;   // (start, end as given, relative) -> end value
        readonly T endValue;
        T start, end;
        internal bool startSet;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, bool, T> resolveEnd)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.resolveEnd = resolveEnd;
        }

        internal void ChangeStart(T value) { start = value; startSet = true; }

        internal override void Startup()
        {
            if (!startSet) start = getter();
            end = resolveEnd(start, endValue, relative);
        }

        internal override void SetAt(float p) { setter(lerp(start, end, p)); }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.OnFrame += Update;
            EngineHost.OnReset += tweens.Clear;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static Tween[] All() { return tweens.ToArray(); }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Update(Time.deltaTime); }
                catch (Exception e) { t.Kill(false); EngineHost.Exceptions.Add(e); Console.Error.WriteLine(e); }
            }
        }
    }

    // Robert Penner's easing equations, position 0..1 to eased 0..1 (Back and Elastic overshoot).
    internal static class Easing
    {
        /// <summary>
        /// The Back overshoot is a fixed constant here, and Elastic has no amplitude or period to
        /// set; DOTween lets SetEase pass an overshoot or an amplitude and period.
        /// </summary>
        const float Back = 1.70158f, Pi = (float)Math.PI;

        internal static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Pi / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * Pi / 2f);
                case Ease.InOutSine: return -((float)Math.Cos(Pi * t) - 1f) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - (-2 * t + 2) * (-2 * t + 2)) + 1f) / 2f;
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return t < 0.5f ? (1f - OutElastic(1f - 2 * t)) / 2f : (1f + OutElastic(2 * t - 1)) / 2f;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1f + (Back + 1) * (t - 1) * (t - 1) * (t - 1) + Back * (t - 1) * (t - 1);
                case Ease.InOutBack:
                    float c = Back * 1.525f;
                    return t < 0.5f ? (2 * t) * (2 * t) * ((c + 1) * 2 * t - c) / 2f : ((2 * t - 2) * (2 * t - 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2 * t)) / 2f : (1f + OutBounce(2 * t - 1)) / 2f;
                default: return Out(t, 2);   // OutQuad, DOTween's default
            }
        }

        static float In(float t, int n) { return (float)Math.Pow(t, n); }

        static float Out(float t, int n) { return 1f - (float)Math.Pow(1 - t, n); }

        static float InOut(float t, int n) { return t < 0.5f ? (float)Math.Pow(2, n - 1) * (float)Math.Pow(t, n) : 1f - (float)Math.Pow(-2 * t + 2, n) / 2f; }

        static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3))) + 1f;
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
