// Stand-in for DOTween's shortcut extensions on engine types (Transform, RectTransform, Material,
// SpriteRenderer, Component): each makes a tween of one property with the object as its target.
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static System.Random s_Random = new System.Random(1);   // shakes; reset with the world

        internal static TweenerCore<float> Float(object target, Func<float> get, Action<float> set, float end, float duration)
            => DOTween.Add(new TweenerCore<float>(target, get, set, end, duration, Lerps.Float, Lerps.AddFloat));
        internal static TweenerCore<Vector2> Vec2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration)
            => DOTween.Add(new TweenerCore<Vector2>(target, get, set, end, duration, Lerps.Vec2, Lerps.AddVec2));
        internal static TweenerCore<Vector3> Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
            => DOTween.Add(new TweenerCore<Vector3>(target, get, set, end, duration, Lerps.Vec3, Lerps.AddVec3));
        internal static TweenerCore<Color> Col(object target, Func<Color> get, Action<Color> set, Color end, float duration)
            => DOTween.Add(new TweenerCore<Color>(target, get, set, end, duration, Lerps.Col, Lerps.AddCol));
        internal static TweenerCore<float> Alpha(object target, Func<Color> get, Action<Color> set, float end, float duration)
            => Float(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration);

        // ---- Transform ----
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
            => Vec3(target, () => target.position, v => target.position = v, endValue, duration);
        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration)
            => Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);
        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration)
            => Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        /// <summary>Turns to the rotation of these euler angles the short way.</summary>
        public static TweenerCore<Quaternion> DORotate(this Transform target, Vector3 endValue, float duration)
            => DOTween.Add(new TweenerCore<Quaternion>(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Lerps.Rot, Lerps.AddRot));

        /// <summary>Swings the scale out by punch and back, vibrato times, each swing back reaching a smaller way; ends where it began.</summary>
        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            int swings = Math.Max(1, vibrato);
            var tween = new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, punch, duration,
                (start, p, t) => start + p * ((1f - t) * Mathf.Sin(Mathf.Clamp01(t) * swings * Mathf.PI)), Lerps.AddVec3);
            tween.m_Ease = Ease.Linear;
            return DOTween.Add(tween);
        }

        /// <summary>Jolts the local position in the plane to random points up to strength away, about vibrato per second, fading out; ends where it began.</summary>
        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, float strength, int vibrato)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            var knots = new Vector3[n + 1];                 // knots[0] and knots[n] stay at the start
            for (int i = 1; i < n; i++)
            {
                double angle = s_Random.NextDouble() * 2 * Math.PI;
                float r = strength * (1f - (i - 1f) / (n - 1));
                knots[i] = new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, 0f);
            }
            Vector3 Shake(Vector3 start, Vector3 _, float t)
            {
                float x = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)x, n - 1);
                return start + Vector3.LerpUnclamped(knots[i], knots[i + 1], x - i);
            }
            var tween = new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, Shake, Lerps.AddVec3);
            tween.m_Ease = Ease.Linear;
            return DOTween.Add(tween);
        }

        // ---- RectTransform ----
        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        public static TweenerCore<Vector2> DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
            => Vec2(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration);
        public static TweenerCore<Vector2> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
            => Vec2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration);
        public static TweenerCore<float> DOPivotY(this RectTransform target, float endValue, float duration)
            => Float(target, () => target.pivot.y, y => { var p = target.pivot; p.y = y; target.pivot = p; }, endValue, duration);

        // ---- Material, SpriteRenderer ----
        public static TweenerCore<Color> DOColor(this Material target, Color endValue, string property, float duration)
            => Col(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);
        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
            => Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        // ---- any component ----
        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);
        public static bool IsTweening(this Component target) => DOTween.IsTweening(target);
    }
}
