// Stand-in for DOTween's DG.Tweening tween model (Tween, Ease, callbacks; called members only).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T newValue);
    public delegate void TweenCallback();

    /// <summary>The eases the game uses; InFlash is approximated by an accelerating quad.</summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutQuad,
        OutCubic,
        InFlash,
        OutBounce,
    }

    /// <summary>
    /// One tween: after its delay it reads its start value, then drives a setter from 0 to 1 of eased
    /// progress over its duration on the engine clock (<see cref="Time.deltaTime"/>). Its target (the
    /// object a shortcut was called on, unless <see cref="SetTarget"/> changed it) is what
    /// <see cref="DOTween.Kill"/> matches. A destroyed target or owner kills it silently.
    /// </summary>
    public class Tween
    {
        internal object target;
        internal UnityEngine.Object owner;
        internal int createdFrame;
        private readonly float duration;
        private readonly Action startup;
        private readonly Action<float> apply;
        private float delay, elapsed;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;
        internal bool active = true;
        private bool started, complete;

        internal Tween(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tween SetTarget(object target)
        {
            this.target = target;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Kills this tween; with <paramref name="complete"/> it first jumps to its end.</summary>
        internal void Kill(bool complete)
        {
            if (complete)
            {
                Complete();
            }
            active = false;
        }

        /// <summary>Waits while the tween is alive and not complete.</summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitForTween(this);

        private bool IsTargetGone() =>
            (target is UnityEngine.Object o && o == null) || (!ReferenceEquals(owner, null) && owner == null);

        internal void Advance(float deltaTime)
        {
            if (IsTargetGone())
            {
                active = false;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            Start();
            float played = elapsed - delay;
            if (played >= duration - 1e-4f)
            {
                Complete();
            }
            else
            {
                apply(Evaluate(ease, played / duration));
            }
        }

        /// <summary>Jumps to the end and fires OnComplete (once); a dead target just ends it.</summary>
        private void Complete()
        {
            if (!active)
            {
                return;
            }
            active = false;
            if (IsTargetGone())
            {
                return;
            }
            Start();
            apply(1f);
            complete = true;
            try
            {
                onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void Start()
        {
            if (!started)
            {
                started = true;
                startup?.Invoke();
            }
        }

        /// <summary>Eased progress for linear progress t in [0, 1]; every ease maps 0 to 0 and 1 to 1.</summary>
        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InFlash: return t * t;
                case Ease.OutBounce:
                    // Four falling parabolas, each bounce lower than the last.
                    const float k = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return k * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                    t -= 2.625f / d;
                    return k * t * t + 0.984375f;
                default: return t;
            }
        }

        private sealed class WaitForTween : CustomYieldInstruction
        {
            private readonly Tween tween;

            public WaitForTween(Tween tween) => this.tween = tween;

            public override bool keepWaiting => tween.active && !tween.complete;
        }
    }
}
