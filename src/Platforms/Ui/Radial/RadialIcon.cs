/*
 * Displays a navigation option's sprite and marks it with an indicator object when the main
 * manager reports an event matching that option. When a UISymbol is assigned, it also gets a green
 * outline. The check runs on enable, after SetImage and on UpdateHighlight, so callers call
 * UpdateHighlight when the event state changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui.Radial
{
    public class RadialIcon : MonoBehaviour
    {
        [SerializeField] private UISymbol _uiSymbol;
        [SerializeField] private GameObject _indicator;
        [SerializeField] private Image _image;
    
        public RectTransform RectTransform => _image.rectTransform;
        protected NavigationOption _navigationOption;
        public NavigationOption NavigationOption => _navigationOption;

        /// <summary>
        /// Necessary for moving the icons as the parent changes
        /// </summary>
        protected virtual void OnEnable()
        {
            CheckIfHighlightShouldBeActive();
        }

        public void SetImage(Sprite sprite, NavigationOption navigationOption)
        {
            // The option is stored before the check so the highlight reflects the new option, not
            // the previous one.
            _navigationOption = navigationOption;
            _image.sprite = sprite;
            CheckIfHighlightShouldBeActive();
        }

        public void UpdateHighlight()
        {
            CheckIfHighlightShouldBeActive();
        }

        protected void CheckIfHighlightShouldBeActive()
        {
            bool hasHighlight = false;
            // Only item cards and recruit cards can be highlighted; every other option leaves
            // hasHighlight false.
            switch (_navigationOption)
            {
                case NavigationOption.ItemCards:
                    hasHighlight = MainManager.Instance.IsArtifactEvent();
                    break;
                case NavigationOption.RecruitCards:
                    hasHighlight = MainManager.Instance.IsChampionSelectionEvent();
                    break;
            }

            //Null is a possible state in Forge UI Menu
            if (_uiSymbol != null)
            {
                if (hasHighlight)
                {
                    _uiSymbol.SetOutlineColor(Color.green);
                    _uiSymbol.SetOutlineActive();
                }
                else
                {
                    _uiSymbol.SetOutlineColor(Color.white);
                    _uiSymbol.SetOutlineInactive();
                }
            }

            // Unlike _uiSymbol, the indicator is toggled without a null check.
            _indicator.SetActive(hasHighlight);
        }
    }
}
