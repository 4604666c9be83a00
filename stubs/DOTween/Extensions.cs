// Stand-in for DOTween: the shortcut extension methods (Transform/RectTransform tweens) and tween settings.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position,
                t => target.position = Snap(from + (endValue - from) * t, snapping));
        }

        /// <summary>
        /// DOTween's DOLocalMove, DOAnchorPos, DOAnchorPosX and DOAnchorPosY also take an optional
        /// snapping flag, which this stub leaves out.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                t => target.localPosition = from + (endValue - from) * t);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = from + (endValue - from) * t);
        }

        // Moves linearly to endValue while hopping numJumps times jumpPower high.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = Vector3.zero;
            int jumps = Mathf.Max(1, numJumps);
            return new Tweener(target, duration, () => from = target.position, t =>
            {
                float f = t * jumps - Mathf.Floor(t * jumps);
                Vector3 p = from + (endValue - from) * t;
                p.y += jumpPower * 4f * f * (1f - f);
                target.position = p;
            }, false);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return new Tweener(target, duration, () => from = target.anchoredPosition,
                t => target.anchoredPosition = from + (endValue - from) * t);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.x, t =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = from + (endValue - from) * t;
                target.anchoredPosition = p;
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, t =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = from + (endValue - from) * t;
                target.anchoredPosition = p;
            });
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t.m_Playing = false;
            return t;
        }

        // A killed tween stops where it is (a sequence killed from one of its own callbacks runs nothing further).
        public static void Kill(this Tween t)
        {
            // This stub takes no complete argument, unlike DOTween's Kill(bool complete = false),
            // which can first send the tween to its end.
            t.m_Killed = true;
        }
    }
}
