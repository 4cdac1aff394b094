// Stand-in for DOTween's DG.Tweening.DOTween (To, Shake, Kill; called members only) and its updater.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly System.Random shakeRandom = new System.Random(90);
        private static DOTweenUpdater updater;

        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tween To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tween To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tween To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tween To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(getter, setter, endValue, duration, (a, b, t) =>
                new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));

        /// <summary>
        /// Shakes the value around where it was when the shake began and puts it back there at the end:
        /// about <paramref name="vibrato"/> swings per second, each turned by roughly half a circle give
        /// or take <paramref name="randomness"/> degrees, <paramref name="strength"/> far (shrinking to
        /// nothing with <paramref name="fadeOut"/>), in the x/y plane.
        /// </summary>
        public static Tween Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration,
            float strength, int vibrato, float randomness, bool fadeOut = true)
        {
            Vector3 start = default;
            Vector3[] points = null;
            var tween = new Tween(duration,
                () =>
                {
                    start = getter();
                    points = ShakePoints(strength, Math.Max(2, (int)(vibrato * duration)), randomness, fadeOut);
                },
                e =>
                {
                    int last = points.Length - 1;
                    float s = e * last;
                    int i = Math.Min((int)s, last - 1);
                    Vector3 a = points[i], b = points[i + 1];
                    setter(start + a + (b - a) * (s - i));
                });
            return Add(tween.SetEase(Ease.Linear));
        }

        /// <summary>
        /// Kills every live tween whose target is <paramref name="targetOrId"/>; with
        /// <paramref name="complete"/> each first jumps to its end and fires its OnComplete.
        /// </summary>
        public static void Kill(object targetOrId, bool complete)
        {
            DropIfReset();
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, targetOrId))
                {
                    tween.Kill(complete);
                }
            }
        }

        internal static Tween Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return Add(new Tween(duration, () => start = getter(), e => setter(lerp(start, endValue, e))));
        }

        /// <summary>Registers a tween; it starts moving on the frame after this one.</summary>
        internal static Tween Add(Tween tween)
        {
            DropIfReset();
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            tween.createdFrame = Time.frameCount;
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            int frame = Time.frameCount;
            // Callbacks may add or kill tweens; new ones are appended and skipped for this frame.
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween tween = tweens[i];
                if (tween.active && tween.createdFrame != frame)
                {
                    tween.Advance(deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>The updater is gone when the engine was reset: its tweens are dropped with it.</summary>
        private static void DropIfReset()
        {
            if (updater == null && tweens.Count > 0)
            {
                foreach (Tween tween in tweens)
                {
                    tween.active = false;
                }
                tweens.Clear();
            }
        }

        private static Vector3[] ShakePoints(float strength, int swings, float randomness, bool fadeOut)
        {
            var points = new Vector3[swings + 1];
            float angle = (float)(shakeRandom.NextDouble() * 360.0);
            for (int i = 1; i < swings; i++)
            {
                float size = fadeOut ? strength * (swings - i) / (swings - 1) : strength;
                float rad = angle * MathF.PI / 180f;
                points[i] = new Vector3(MathF.Cos(rad) * size, MathF.Sin(rad) * size, 0f);
                angle += 180f + (float)(shakeRandom.NextDouble() * 2.0 - 1.0) * randomness;
            }
            return points;
        }
    }

    /// <summary>The hidden object whose Update drives every tween.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }
}
