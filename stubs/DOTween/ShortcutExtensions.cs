// Stand-in for DOTween's shortcut extension methods (DG.Tweening; the ones the game calls).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcuts: each tween's target (and owner: destroying it kills the tween) is the object the
    /// shortcut was called on.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            Own(DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration), target);

        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            Own(DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration), target);

        public static Tween DOColor(this Graphic target, Color endValue, float duration) =>
            Own(DOTween.To(() => target.color, c => target.color = c, endValue, duration), target);

        public static Tween DOColor(this Camera target, Color endValue, float duration) =>
            Own(DOTween.To(() => target.backgroundColor, c => target.backgroundColor = c, endValue, duration), target);

        public static Tween DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = Snap(x, snapping);
                target.position = p;
            }, endValue, duration), target);

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = Snap(x, snapping);
                target.localPosition = p;
            }, endValue, duration), target);

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = Snap(y, snapping);
                target.localPosition = p;
            }, endValue, duration), target);

        /// <summary>Moves to <paramref name="endValue"/> while hopping up by <paramref name="jumpPower"/> <paramref name="numJumps"/> times.</summary>
        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            Vector3 start = default;
            return Own(DOTween.Add(new Tween(duration, () => start = target.localPosition, e =>
            {
                Vector3 p = start + (endValue - start) * e;
                p.y += Hop(e, jumpPower, numJumps);
                target.localPosition = new Vector3(Snap(p.x, snapping), Snap(p.y, snapping), Snap(p.z, snapping));
            })), target);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            Own(DOTween.To(() => target.localScale, s => target.localScale = s, endValue, duration), target);

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = Snap(x, snapping);
                target.anchoredPosition = p;
            }, endValue, duration), target);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = Snap(y, snapping);
                target.anchoredPosition = p;
            }, endValue, duration), target);

        /// <summary>Moves the anchored position to <paramref name="endValue"/> while hopping up <paramref name="numJumps"/> times.</summary>
        public static Tween DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            Vector2 start = default;
            return Own(DOTween.Add(new Tween(duration, () => start = target.anchoredPosition, e =>
            {
                Vector2 p = start + (endValue - start) * e;
                target.anchoredPosition = new Vector2(Snap(p.x, snapping), Snap(p.y + Hop(e, jumpPower, numJumps), snapping));
            })), target);
        }

        public static Tween DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Own(DOTween.Shake(() =>
            {
                Vector2 p = target.anchoredPosition;
                return new Vector3(p.x, p.y, 0f);
            }, v => target.anchoredPosition = new Vector2(Snap(v.x, snapping), Snap(v.y, snapping)),
                duration, strength, vibrato, randomness, true, fadeOut), target);

        public static Tween DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false) =>
            Own(DOTween.To(() => target.normalizedPosition,
                p => target.normalizedPosition = new Vector2(Snap(p.x, snapping), Snap(p.y, snapping)), endValue, duration), target);

        /// <summary>Kills the tweens whose target is <paramref name="target"/> (see <see cref="DOTween.Kill"/>).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        private static Tween Own(Tween tween, Component target)
        {
            tween.owner = target;
            return tween.SetTarget(target);
        }

        private static float Snap(float value, bool snapping) => snapping ? MathF.Round(value) : value;

        /// <summary>Height of a hop: one parabola per jump, peaking at jumpPower, over eased progress e.</summary>
        private static float Hop(float e, float jumpPower, int numJumps)
        {
            float s = e * Math.Max(1, numJumps);
            float p = s - MathF.Floor(s);
            return 4f * jumpPower * p * (1f - p);
        }
    }
}
