/*
 * Extension methods that set explicit Unity UI navigation links between Selectables: single links,
 * row-major grids, linear chains, many-to-one targets and clearing. Each method copies the
 * Navigation struct, switches it to Explicit mode and assigns it back. The list helpers set one
 * side per SetNavigation call and leave the other sides as they were.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace Utility
{
    public static class NavigationHelper
    {
        public static void SetNavigation(this Selectable target, Selectable up = null, Selectable down = null,
            Selectable left = null, Selectable right = null, bool setNull = false)
        {
            // Navigation is a struct, so changes stay in this copy until it is assigned back at
            // the end.
            var navigation = target.navigation;
            navigation.mode = Navigation.Mode.Explicit;

            // A null argument keeps the existing link unless setNull is true, in which case all
            // four sides are written, nulls included.
            if (up != null || setNull)
                navigation.selectOnUp = up;

            if (down != null || setNull)
                navigation.selectOnDown = down;

            if (left != null || setNull)
                navigation.selectOnLeft = left;

            if (right != null || setNull)
                navigation.selectOnRight = right;

            target.navigation = navigation;
        }

        public static void SetGridNavigation<T>(this List<T> selectables, int rowEntries, bool wrapAround = true)
            where T : Selectable
        {
            T previous = null;
            var count = selectables.Count;

            for (var i = 0; i < count; i++)
            {
                var current = selectables[i];

                // The list is read as rows of rowEntries items, which must be at least 1 because i
                // % 0 throws. The first item of each row gets no left link; with rowEntries 3,
                // item 3 is not linked to item 2.
                if (previous != null && i % rowEntries != 0)
                {
                    current.SetNavigation(left: previous);
                    previous.SetNavigation(right: current);
                }

                // A down link is set only when an item exists one row below; with 7 items and
                // rowEntries 3, item 4 keeps its old down link.
                if (count > i + rowEntries)
                {
                    var lower = selectables[i + rowEntries];
                    current.SetNavigation(down: lower);
                    lower.SetNavigation(up: current);
                }

                previous = current;
            }

            if (wrapAround == false)
                return;

            // Visits the last index of each full row and links it with that row's first item. With
            // 7 items and rowEntries 3, this pairs 0 with 2 and 3 with 5, and the partial row
            // holding item 6 gets no wrap.
            for (var i = rowEntries - 1; i < count; i += rowEntries)
            {
                var first = selectables[i - (rowEntries - 1)];
                var last = selectables[i];

                first.SetNavigation(left: last);
                last.SetNavigation(right: first);
            }
        }

        /// <summary>
        /// Chains consecutive items, with each flag in direction giving the way the list runs. For
        /// example, Right points each item's right link at the next item and that item's left link
        /// back. The first and last items keep their outer links.
        /// </summary>
        public static void SetDirectionalNavigation<T>(this List<T> selectables, EDirection direction)
            where T : Selectable
        {
            T previous = null;

            for (var i = 0; i < selectables.Count; i++)
            {
                var current = selectables[i];

                if (previous != null)
                {
                    if (direction.HasFlag(EDirection.Right))
                    {
                        previous.SetNavigation(right: current);
                        current.SetNavigation(left: previous);
                    }

                    if (direction.HasFlag(EDirection.Left))
                    {
                        previous.SetNavigation(left: current);
                        current.SetNavigation(right: previous);
                    }

                    if (direction.HasFlag(EDirection.Up))
                    {
                        previous.SetNavigation(up: current);
                        current.SetNavigation(down: previous);
                    }

                    if (direction.HasFlag(EDirection.Down))
                    {
                        previous.SetNavigation(down: current);
                        current.SetNavigation(up: previous);
                    }
                }

                previous = current;
            }
        }

        /// <summary>
        /// Clears only the sides passed as true, but switches the mode to Explicit even when every
        /// flag is false.
        /// </summary>
        public static void ClearNavigation(this Selectable target, bool up = false, bool down = false,
            bool left = false,
            bool right = false)
        {
            var navigation = target.navigation;
            navigation.mode = Navigation.Mode.Explicit;

            if (up)
                navigation.selectOnUp = null;

            if (down)
                navigation.selectOnDown = null;

            if (left)
                navigation.selectOnLeft = null;

            if (right)
                navigation.selectOnRight = null;

            target.navigation = navigation;
        }

        /// <summary>
        /// Points the chosen sides of every member at one target and gives the target no links
        /// back. A null target changes nothing, because SetNavigation skips null links.
        /// </summary>
        public static void SetNavigationTargetOfGroup<T>(this List<T> selectables, Selectable target,
            EDirection direction) where T : Selectable
        {
            foreach (var so in selectables)
            {
                var current = (Selectable)so;

                if (direction.HasFlag(EDirection.Right))
                    current.SetNavigation(right: target);

                if (direction.HasFlag(EDirection.Left))
                    current.SetNavigation(left: target);

                if (direction.HasFlag(EDirection.Up))
                    current.SetNavigation(up: target);

                if (direction.HasFlag(EDirection.Down))
                    current.SetNavigation(down: target);
            }
        }
    }
}
