/*
 * Turns Rewired button polling into press-and-release results for menus. Callers poll every frame
 * and keep a pressed flag in their own fields, passed by ref; the timed overload also needs a
 * stored press start time. This lets the helper tell the release of a press it saw begin from one
 * whose press began earlier.
 */
using System;
using Common.UI;
using Rewired;
using UnityEngine;

namespace Utility
{
    public static class RewiredHelper
    {
        /// <summary>
        /// Rewired action ids of the rune screens; the values are the ids in RewiredConsts.Action.
        /// MenuLeft and MenuRight are the shoulder buttons, so they never clash with navigation or
        /// Confirm.
        /// </summary>
        public enum EAction
        {
            Confirm = RewiredConsts.Action.UiSubmit,
            Back = RewiredConsts.Action.UiCancel,
            MenuLeft = RewiredConsts.Action.PreviousTab,
            MenuRight = RewiredConsts.Action.NextTab
        }

        /// <summary>
        /// Returns true only on the frame of a release that follows a down seen by an earlier call.
        /// A release with pressedButton false, such as a button already held when polling began,
        /// returns false. Up is checked before down, so on a frame reporting both, only the up is
        /// handled.
        /// </summary>
        public static bool CheckActionUp(this Player player, int action, ref bool pressedButton,
            Action onDownCallback = null)
        {
            if (player.GetButtonUp(action))
            {
                if (pressedButton)
                {
                    pressedButton = false;
                    return true;
                }
                else
                {
                    pressedButton = false;
                    return false;
                }
            }

            if (player.GetButtonDown(action))
            {
                pressedButton = true;
                onDownCallback?.Invoke();
            }

            return false;
        }

        public static bool CheckActionUp(this Player player, int action, ref bool pressedButton,
            PressBehaviour pressBehaviour, ref float pressedTime, float shortPressThreshold = 0.2f,
            float longPressThreshold = 0.8f,
            Action onDown = null,
            Action onUp = null)
        {
            // Helper method to determine press type
            PressBehaviour DeterminePressType(float startTime)
            {
                // Unscaled time keeps a zero timeScale from changing press lengths. With the
                // defaults, 0.1 s is Short, 1 s is Long and 0.5 s falls between them as None.
                var pressDuration = Time.unscaledTime - startTime;

                if (pressDuration <= shortPressThreshold)
                    return PressBehaviour.Short;
                if (pressDuration >= longPressThreshold)
                    return PressBehaviour.Long;

                return PressBehaviour.None; // Ambiguous press duration
            }

            // Tap returns true on the down frame and never touches pressedButton or pressedTime.
            // Any delegates to the first overload, which neither records pressedTime nor invokes
            // onUp.
            if (pressBehaviour == PressBehaviour.Tap)
                return player.GetButtonDown(action);

            if (pressBehaviour == PressBehaviour.Any)
                return player.CheckActionUp(action, ref pressedButton, onDown);

            if (player.GetButtonUp(action))
            {
                // This runs on every release, including releases whose press was not recorded.
                onUp?.Invoke();
                if (pressedButton)
                {
                    var detectedPressBehaviour = DeterminePressType(pressedTime);
                    pressedButton = false;

                    // Check if detected press type matches the desired pressBehaviour
                    return pressBehaviour.HasFlag(detectedPressBehaviour);
                }
                else
                {
                    pressedButton = false;
                    return false;
                }
            }

            if (player.GetButtonDown(action))
            {
                pressedButton = true;
                pressedTime = Time.unscaledTime; // Record the time the button is pressed
                onDown?.Invoke();
            }

            return false;
        }
    }
}
