/*
 * Picks the best Selectable in a given direction from a list supplied by the caller, and provides
 * a Select delayed by one frame. Both search overloads start from the point on the source's own
 * rect edge that faces the direction. They score each eligible candidate by angle and distance,
 * and fall back to the best candidate behind the source only when wrap-around is allowed and
 * nothing lies ahead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
    public static class SelectableHelper
    {
        /// <summary>
        /// Navigate from a Selectable object toward a direction.
        /// </summary>
        /// <param name="selectable">The "From" Selectable object which you want to navigate from.</param>
        /// <param name="direction">The direction of navigation.</param>
        /// <returns>The next Selectable object from "Up", "Right", "Down" or "Left" direction.</returns>
        public static Selectable FindSelectableOfList<T>(this Selectable selectable,
            Vector3 direction, List<T> selectables, List<Selectable> ignoreSelectables = null, bool forceToWrapAround = false) where T : Selectable
        {
            if (selectables == null)
                return null;

            var trs = selectable.transform;

            var navigation = selectable.navigation;

            // The direction is normalised for the dot products, then turned into local space so
            // GetPointOnRectEdge can find the facing edge point, which TransformPoint returns to
            // world space.
            direction = direction.normalized;
            var localDir = Quaternion.Inverse(trs.rotation) * direction;
            var pos = trs.TransformPoint(GetPointOnRectEdge(trs as RectTransform, localDir));

            var maxScore = Mathf.NegativeInfinity;
            var maxScoreWrapAround = Mathf.NegativeInfinity;

            var score = 0f;

            var ignoreElements = ignoreSelectables != null;

            // Wrap-around depends on the source's own navigation (wrapAround with Vertical or
            // Horizontal mode) or on forceToWrapAround.
            var wrapAround = (navigation.wrapAround &&
                              (navigation.mode == Navigation.Mode.Vertical ||
                               navigation.mode == Navigation.Mode.Horizontal)) || forceToWrapAround;

            Selectable bestPick = null;
            Selectable bestPickWrapAround = null;

            var count = selectables.Count;

            for (var i = 0; i < count; i++)
            {
                var sel = selectables[i];

                if (sel == selectable || sel == null)
                    continue;

                if (sel.IsInteractable() == false)
                    continue;

                if (sel.navigation.mode == Navigation.Mode.None)
                    continue;

                if (ignoreElements && ignoreSelectables.Contains(sel))
                    continue;

                // A candidate without a RectTransform is measured from its transform position.
                var selRect = sel.transform as RectTransform;
                var selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                var myVector = sel.transform.TransformPoint(selCenter) - pos;

                // Normalising makes dot the cosine of the angle away from the direction, between
                // -1 and 1.
                var dot = Vector3.Dot(direction, myVector.normalized);

                if (wrapAround && dot < 0)
                {
                    // The score behind the source grows with distance and with how directly behind
                    // the candidate lies, so wrapping lands on the farthest item at the opposite
                    // end.
                    score = -dot * myVector.sqrMagnitude;

                    if (score > maxScoreWrapAround)
                    {
                        maxScoreWrapAround = score;
                        bestPickWrapAround = sel;
                    }

                    continue;
                }

                if (dot <= 0)
                    continue;

                // Cosine to the fourth power divided by distance strongly favours alignment. A
                // candidate straight ahead at 100 units scores 0.01, while one 45 degrees off at
                // 20 units scores 0.25 / 20 = 0.0125 and wins.
                score = dot * dot * dot * dot / myVector.magnitude;

                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }

            // Any candidate ahead beats every wrap-around candidate.
            if (wrapAround && null == bestPick)
            {
                return bestPickWrapAround;
            }

            return bestPick;
        }

        /// <summary>
        /// Array version without forceToWrapAround, so wrap-around comes only from the source's
        /// navigation settings.
        /// </summary>
        public static Selectable FindSelectableOfList<T>(
            this Selectable selectable,
            Vector3 direction, T[] selectables, List<Selectable> ignoreSelectables = null) where T : Selectable
        {
            if (selectables == null)
                return null; // Return null if list is invalid

            var trs = selectable.transform;

            var navigation = selectable.navigation;

            direction = direction.normalized;
            var localDir = Quaternion.Inverse(trs.rotation) * direction;
            var pos = trs.TransformPoint(GetPointOnRectEdge(trs as RectTransform, localDir));

            var maxScore = Mathf.NegativeInfinity;
            var maxScoreWrapAround = Mathf.NegativeInfinity;

            var score = 0f;

            var ignoreElements = ignoreSelectables != null;

            var wrapAround = navigation.wrapAround &&
                             (navigation.mode == Navigation.Mode.Vertical ||
                              navigation.mode == Navigation.Mode.Horizontal);

            Selectable bestPick = null;
            Selectable bestPickWrapAround = null;
            var count = selectables.Length;
            for (var i = 0; i < count; i++)
            {
                var sel = selectables[i];

                if (sel == selectable || sel == null)
                    continue;

                if (sel.IsInteractable() == false)
                    continue;

                if (sel.navigation.mode == Navigation.Mode.None)
                    continue;

                if (ignoreElements && ignoreSelectables.Contains(sel))
                    continue;

                var selRect = sel.transform as RectTransform;
                var selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                var myVector = sel.transform.TransformPoint(selCenter) - pos;

                // myVector is not normalised here, so dot equals distance times cosine.
                var dot = Vector3.Dot(direction, myVector);

                if (wrapAround && dot < 0)
                {
                    score = -dot * myVector.sqrMagnitude;

                    if (score > maxScoreWrapAround)
                    {
                        maxScoreWrapAround = score;
                        bestPickWrapAround = sel;
                    }

                    continue;
                }

                if (dot <= 0)
                    continue;

                // This works out to cosine divided by distance. A candidate straight ahead at 100
                // units scores 0.01 and one 45 degrees off at 20 units about 0.035, so angle
                // counts for less than in the list overload.
                score = dot / myVector.sqrMagnitude;

                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }

            if (wrapAround && null == bestPick)
            {
                return bestPickWrapAround;
            }

            return bestPick;
        }

        // Internal method to calculate a point on the rect edge in the given direction.
        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            // Without a RectTransform, the search starts from the source's transform position.
            if (rect == null)
                return Vector3.zero;
            // Scales dir so its larger component becomes ±1, which puts it on the unit square's
            // edge. For example, (0.8, 0.4) becomes (1, 0.5), and a 200 by 100 rect centred at the
            // origin then gives (100, 25). A zero dir yields the rect centre.
            if (dir != Vector2.zero)
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
            return dir;
        }

        public static void DelayedSelect(this Selectable selectable)
        {
            // The coroutine runs on the selectable itself, so that object must be active, and the
            // coroutine stops if the object is disabled before the next frame.
            selectable.StartCoroutine(DelayedSelectCoroutine(selectable));
        }

        private static IEnumerator DelayedSelectCoroutine(Selectable sel)
        {
            // Waiting one frame comes before the selection.
            yield return null;
            sel.Select();
        }
    }
}
