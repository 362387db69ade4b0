/*
 * Builds explicit navigation for the active, interactable Selectables that are direct children of
 * this object, in sibling order. First NavigationHelper chains them along _direction. Wrap-around
 * then links the first and last items, and fixed entries finally point chosen directions of every
 * item at a given target. Later steps overwrite links made by earlier ones. Start links once after
 * a one-frame delay, and the public method can be called again to rebuild after children change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace Platforms.Ui
{
    public class FixButtonNavigation : MonoBehaviour
    {
        [SerializeField]
        private bool _wrapAround;

        /// <summary>
        /// Flags value; if it holds both a vertical and a horizontal flag, both wrap blocks run.
        /// </summary>
        [SerializeField]
        EDirection _direction = EDirection.Down;

        /// <summary>
        /// Each entry sends the flagged directions of every gathered child to one fixed Selectable.
        /// </summary>
        [SerializeField]
        private List<FixedDirectionEntry> _fixedDirectionEntries;

        private IEnumerator Start()
        {
            // Waiting a frame lets children that are enabled, disabled or made non-interactable
            // during other objects' start-up settle before they are gathered.
            yield return null;
            
            RelinkNavigationWithActiveObjects();
        }
        
        public void RelinkNavigationWithActiveObjects()
        {
            List<Selectable> linkedButtons = GatherActiveSelectablesInChildren();
            
            NavigationHelper.SetDirectionalNavigation(linkedButtons, _direction);
            
            // Wrap-around runs after the chain so it can replace the open ends; fixed entries run
            // last so they take precedence.
            ApplyWrapAround(linkedButtons);
            ApplyFixedEntries(linkedButtons);
        }
        
        private void ApplyFixedEntries(List<Selectable> targetList)
        {
            if (_fixedDirectionEntries == null)
            {
                return;
            }

            if (_fixedDirectionEntries.Count <= 0)
            {
                return;
            }
            

            foreach (FixedDirectionEntry entry in _fixedDirectionEntries)
            {
                SetFixedNavigation(targetList, entry.Direction, entry.Selectable);
            }
        }

        private void ApplyWrapAround(List<Selectable> targetList)
        {
            if (!_wrapAround)
            {
                return;
            }

            // With one item, first and last are the same Selectable and would link to itself.
            if (targetList.Count < 2)
            {
                return;
            }
            
            // Check if it's for horizontal or vertical direction
            bool horizontalLayout = _direction.HasFlag(EDirection.Right) || _direction.HasFlag(EDirection.Left);
            bool verticalLayout = _direction.HasFlag(EDirection.Up) || _direction.HasFlag(EDirection.Down);

            if (!horizontalLayout && !verticalLayout)
            {
                return;
            }


            if (verticalLayout)
            {
                bool down = _direction.HasFlag(EDirection.Down);
                
                Selectable first = targetList[0];
                Selectable last = targetList[targetList.Count - 1];

                if (down)
                {
                    // The argument positions follow SetFixedNavigation (up, down, left, right).
                    // For a downward list A,B,C, pressing up on A goes to C and pressing down on C
                    // goes to A.
                    NavigationHelper.SetNavigation(first, last, null, null, null);
                    NavigationHelper.SetNavigation(last, null, first, null, null);
                }
                else
                {
                    NavigationHelper.SetNavigation(first, null, last, null, null);
                    NavigationHelper.SetNavigation(last, first, null, null, null);
                }
            }

            if (horizontalLayout)
            {
                bool right = _direction.HasFlag(EDirection.Right);
                
                Selectable first = targetList[0];
                Selectable last = targetList[targetList.Count - 1];

                if (right)
                {
                    // For a rightward list, left on the first item goes to the last, and right on
                    // the last goes back to the first.
                    NavigationHelper.SetNavigation(first, null, null, last, null);
                    NavigationHelper.SetNavigation(last, null, null, null, first);
                }
                else
                {
                    NavigationHelper.SetNavigation(first, null, null, null, last);
                    NavigationHelper.SetNavigation(last, null, null, first, null);
                }
            }
        }

        private void SetFixedNavigation(List<Selectable> targetList, EDirection direction, Selectable target)
        {
            // Every gathered item is redirected, including the target itself if it is one of the
            // children.
            foreach (Selectable selectable in targetList)
            {
                if (direction.HasFlag(EDirection.Up))
                {
                    NavigationHelper.SetNavigation(selectable, target, null, null, null);
                }
                
                if (direction.HasFlag(EDirection.Down))
                {
                    NavigationHelper.SetNavigation(selectable, null, target, null, null);
                }
                
                if (direction.HasFlag(EDirection.Right))
                {
                    NavigationHelper.SetNavigation(selectable, null, null, null, target);
                }
                
                if (direction.HasFlag(EDirection.Left))
                {
                    NavigationHelper.SetNavigation(selectable, null, null, target, null);
                }
            }
        }

        private List<Selectable> GatherActiveSelectablesInChildren()
        {
            List<Selectable> returnList = new List<Selectable>();
            
            // Enumerating a Transform yields only its direct children; deeper descendants are not
            // gathered.
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                Selectable selectable = child.gameObject.GetComponent<Selectable>();
                // Non-interactable items are skipped so the chain and wrap links never land on
                // them.
                if (selectable == null || !selectable.IsInteractable())
                {
                    continue;
                }
                
                returnList.Add(selectable);
            }

            return returnList;
        }
        
        [System.Serializable]
        private class FixedDirectionEntry
        {
            public EDirection Direction;
            public Selectable Selectable;
        }
    }
}
