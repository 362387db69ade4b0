/*
 * While enabled under the touch control scheme, this hands its tutorial panel and close button to
 * the inventory tutorial manager, and it clears them again on disable.
 */
namespace Platforms.Mobile
{
    using UnityEngine;
    using TMPro;
    using Common;

    public class TutorialPanelSwapper : MonoBehaviour
    {
        [SerializeField] private TutorialPanel _tutorialPanel;
        [SerializeField] private Transform _detailsCloseButton;



        private void OnEnable()
        {
            if (MainManager.CurrentControlScheme != EControlScheme.Touch)
            {
                return;
            }

            if (TutorialManagerInventory.Instance == null)
            {
                return;
            }

            TutorialManagerInventory.Instance.ChangeTutorialPanelAndButton(_tutorialPanel, _detailsCloseButton);
        }

        /// <summary>
        /// Clearing with nulls runs under the same touch-scheme and manager checks as OnEnable, so
        /// a panel set there is released here.
        /// </summary>
        private void OnDisable()
        {
            if (MainManager.CurrentControlScheme != EControlScheme.Touch)
            {
                return;
            }

            if (TutorialManagerInventory.Instance == null)
            {
                return;
            }

            TutorialManagerInventory.Instance.ChangeTutorialPanelAndButton(null, null);
        }
    }
}
