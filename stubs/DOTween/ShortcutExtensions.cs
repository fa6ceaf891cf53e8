// Stands in for DOTween's shortcut extensions (DG.Tweening) on Transform and UI Image. Single-axis
// moves and fades change only their own component, so tweens on other axes run alongside.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        /// <summary>
        /// DOTween's move shortcuts also take an optional snapping flag that rounds to whole
        /// numbers; these have none.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition.x, x =>
            {
                var p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Turns the world rotation to the given Euler angles, each axis the short way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DORotate also takes a RotateMode; this stub has none.
            return Tweener.Create(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v),
                endValue, duration, (a, b, t) => a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)) * t);
        }

        /// <summary>Moves to endValue in a straight line while hopping numJumps times, each jumpPower high.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Mathf.Max(1, numJumps);
            // Returns a Tweener with linear ease and a parabolic hop; DOTween's DOJump returns a
            // Sequence and has an optional snapping argument.
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, (a, b, t) =>
            {
                float f = t * jumps - Mathf.Floor(t * jumps);
                return Lerp(a, b, t) + new Vector3(0f, jumpPower * 4f * f * (1f - f), 0f);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Lerp);
        }
    }
}
