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
        /// <summary>
        /// Every shortcut here returns a plain Tween, whereas DOTween returns a typed TweenerCore,
        /// or a Sequence for DOLocalJump and DOJumpAnchorPos.
        /// </summary>
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            Own(DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration), target);

        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            Own(DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration), target);

        public static Tween DOColor(this Camera target, Color endValue, float duration) =>
            Own(DOTween.To(() => target.backgroundColor, c => target.backgroundColor = c, endValue, duration), target);

        public static Tween DOMoveX(this Transform target, float endValue, float duration) =>
            Own(DOTween.To(() => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, duration), target);

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Own(DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration), target);

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Own(DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration), target);

        /// <summary>Moves to <paramref name="endValue"/> while hopping up by <paramref name="jumpPower"/> <paramref name="numJumps"/> times.</summary>
        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = default;
            return Own(DOTween.Add(new Tween(duration, () => start = target.localPosition, e =>
            {
                Vector3 p = start + (endValue - start) * e;
                p.y += Hop(e, jumpPower, numJumps);
                target.localPosition = p;
            })), target);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            Own(DOTween.To(() => target.localScale, s => target.localScale = s, endValue, duration), target);

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            Own(DOTween.To(() => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            }, endValue, duration), target);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Own(DOTween.To(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration), target);

        /// <summary>Moves the anchored position to <paramref name="endValue"/> while hopping up <paramref name="numJumps"/> times.</summary>
        public static Tween DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector2 start = default;
            return Own(DOTween.Add(new Tween(duration, () => start = target.anchoredPosition, e =>
            {
                Vector2 p = start + (endValue - start) * e;
                target.anchoredPosition = new Vector2(p.x, p.y + Hop(e, jumpPower, numJumps));
            })), target);
        }

        /// <summary>
        /// Unlike DOTween, whose DOShakeAnchorPos takes a snapping flag before fadeOut and gives
        /// every argument after duration a default, this stub has no snapping parameter and no
        /// defaults.
        /// </summary>
        public static Tween DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato,
            float randomness, bool fadeOut) =>
            Own(DOTween.Shake(() => target.anchoredPosition, v => target.anchoredPosition = v,
                duration, strength, vibrato, randomness, fadeOut), target);

        public static Tween DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration) =>
            Own(DOTween.To(() => target.normalizedPosition, p => target.normalizedPosition = p, endValue, duration), target);

        /// <summary>Kills the tweens whose target is <paramref name="target"/> (see <see cref="DOTween.Kill"/>).</summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        private static Tween Own(Tween tween, Component target)
        {
            tween.owner = target;
            return tween.SetTarget(target);
        }

        /// <summary>Height of a hop: one parabola per jump, peaking at jumpPower, over eased progress e.</summary>
        private static float Hop(float e, float jumpPower, int numJumps)
        {
            float s = e * Math.Max(1, numJumps);
            float p = s - MathF.Floor(s);
            return 4f * jumpPower * p * (1f - p);
        }
    }
}
