/*
 * Places a gamepad glyph as the first child of a FixButtonNavigation container and lets a Rewired
 * action toggle a navigation layer. The glyph shows the sprite for the handler's action. It is
 * visible only under the Gamepad scheme while another child of the container is active. Each
 * scheme change refreshes it and relinks navigation, and the subscriptions made in Start are
 * removed in OnDestroy.
 */
using Common;
using Common.Display;
using OPS.AntiCheat;
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace Platforms.UI
{
    public class SimpleQuickAccessNavigation : MonoBehaviour
    {
        [SerializeField] private FixButtonNavigation _fixButtonNavigation;
        [SerializeField] private NavigationLayer _navigationLayer;
        [SerializeField] private GlyphDisplayEntry _glyphPrefab;
        [SerializeField] private RewiredActionHandler _rewiredActionHandler;

        private GlyphDisplayEntry _glyph;

        private void Start()
        {
            _glyph = Instantiate(_glyphPrefab, _fixButtonNavigation.transform);

            _rewiredActionHandler.OnActionTriggered.AddListener(ToggleNavigationLayer);
            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            
            _fixButtonNavigation.RelinkNavigationWithActiveObjects();
            OnControlSchemeChanged(MainManager.CurrentControlScheme);

            _navigationLayer.Interactable = false;
        }

        private void OnDestroy()
        {
            _rewiredActionHandler.OnActionTriggered.RemoveListener(ToggleNavigationLayer);
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        }

        public void ToggleNavigationLayer()
        {
            // The toggle is ignored while the glyph is hidden, which ties it to the same scheme
            // and content rules.
            if (!_glyph.gameObject.activeSelf)
                return;
            
            // Activates the layer when it is not current and deactivates it when it is.
            _navigationLayer.gameObject.SetActive(NavigationLayer.CurrentLayer != _navigationLayer);
        }

        private bool ShouldGlyphBeVisible()
        {
            foreach (Transform child in _fixButtonNavigation.transform)
            {
                // The glyph itself is excluded, so it alone never counts as content.
                if (child.gameObject != _glyph.gameObject && child.gameObject.activeSelf)
                    return true;
            }

            return false;
        }

        private void OnControlSchemeChanged(EControlScheme scheme)
        {
            _glyph.Init(PersistentSingleton<GlyphManager>.Singleton.GetButtonGlyph(_rewiredActionHandler.InputAction));

            _glyph.gameObject.SetActive(scheme == EControlScheme.Gamepad && ShouldGlyphBeVisible());
            
            _fixButtonNavigation.RelinkNavigationWithActiveObjects();
            _glyph.transform.SetAsFirstSibling();
        }
    }
}
