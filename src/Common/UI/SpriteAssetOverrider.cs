/*
 * Swaps a TextMeshPro text's sprite asset to GlyphManager's glyph set while the gamepad scheme is
 * active, and back to the asset it had at Awake otherwise, so inline sprites match the controller.
 */
using OPS.AntiCheat;
using Rewired;
using TMPro;
using UnityEngine;

namespace Common.UI {
    public class SpriteAssetOverrider : MonoBehaviour {
        private TMP_Text _text;
        private TMP_SpriteAsset _defaultSpriteAsset;
        
        private void Awake() {
            if (!TryGetComponent(out _text)) {
                // Without a TMP_Text the component turns itself off; the other methods assume
                // _text is set.
                enabled = false;
                return;
            }
            _defaultSpriteAsset = _text.spriteAsset;
        }

        private void OnEnable() {
            MainManager.OnControllerChanged += OnControllerChanged;
            
            if (MainManager.CurrentControlScheme == EControlScheme.Gamepad) {
                SetGlyphSet();
            }
        }

        private void OnDisable() {
            MainManager.OnControllerChanged -= OnControllerChanged;
        }

        private void SetGlyphSet() {
            // With no GlyphManager the current sprite asset stays in place.
            if (!PersistentSingleton<GlyphManager>.Exists) {
                return;
            }
            _text.spriteAsset = PersistentSingleton<GlyphManager>.Singleton.GetGlyphSpriteAsset();
        }
        
        private void OnControllerChanged(Controller controller) {
            if (MainManager.CurrentControlScheme != EControlScheme.Gamepad) {
                // Any non-gamepad scheme restores the asset cached in Awake.
                _text.spriteAsset = _defaultSpriteAsset;
                return;
            }

            SetGlyphSet();
        }
    }
}
