/*
 * Chooses a camera size and offset preset for the current screen aspect ratio and writes it into a
 * SetCameraSize component. Start looks up that component, destroying this object if the scene has
 * none, and then makes the first selection. While enabled, the selection runs again whenever
 * CanvasHelper reports a resolution or orientation change. The chosen offset is combined with
 * canvas padding and an iOS-only correction before it is applied.
 */
using System;
using UI;
using UnityEngine;
using Utils;

namespace Mobile
{
    public class CameraZoomStager : MonoBehaviour
    {
        [Serializable]
        public class CameraZoomSetting
        {
            /// <summary>
            /// Threshold that the screen ratio (width / height) is tested against with
            /// ComparisonType; for example, 1.7 with GreaterThan matches a 16:9 screen (about
            /// 1.78).
            /// </summary>
            public float AspectRatio;
            public global::Utils.EComparisonType ComparisonType;
            public CamSetting UiZoomSetting;
        }

        [Serializable]
        public class CamSetting
        {
            public float CamSize = 11f;
            public Vector2 Offset = Vector2.zero;
        }

        /// <summary>
        /// Entries are checked in order and the last match wins, so later entries should hold the
        /// narrower conditions.
        /// </summary>
        [SerializeField] private CameraZoomSetting[] _aspectRatioStageSettings = Array.Empty<CameraZoomSetting>();

        private CameraZoomSetting _currentCameraZoomSetting;
        [SerializeField] private SetCameraSize _setCameraSize;

        private void Start()
        {
            if (_setCameraSize == null)
            {
                // Inactive objects are included, so a camera controller that starts disabled is
                // still found.
                _setCameraSize = FindAnyObjectByType<SetCameraSize>(FindObjectsInactive.Include);
                
                if (_setCameraSize == null)
                {
                    //is an non-important stage
                    Destroy(gameObject);
                    return;
                }
            }

            FindSettingsBasedOnCurrentAspectRatio();
        }

        private void OnEnable()
        {
            CanvasHelper.OnResolutionOrOrientationChanged += OnScreenSizeChanged;
        }
        
        private void OnDisable()
        {
            CanvasHelper.OnResolutionOrOrientationChanged -= OnScreenSizeChanged;
        }

        private void FindSettingsBasedOnCurrentAspectRatio()
        {
            var aspectRatio = (float)Screen.width / Screen.height;
            CameraZoomSetting newSetting = null;

            foreach (var setting in _aspectRatioStageSettings)
                if (aspectRatio.Compare(setting.AspectRatio, setting.ComparisonType))
                    newSetting = setting;

            // True only when a preset was already applied, so the forced refresh below runs just
            // on the first match, or on the first match after a period with none.
            var firstCheck = _currentCameraZoomSetting != null;
            // This is set to null when nothing matches, which leaves the camera values as they
            // were and makes the next match count as a first match.
            _currentCameraZoomSetting = newSetting;

            if (_currentCameraZoomSetting != null)
            {
                ApplySettings(_currentCameraZoomSetting.UiZoomSetting);
                
                if (firstCheck == false)
                    _setCameraSize.ForceCameraSizePositionUpdate();
            }
        }

        private void ApplySettings(CamSetting setting)
        {
            if (_setCameraSize == null)
                return;
            
            _setCameraSize.BaseSize = setting.CamSize;
            // Example: offset x 2, HorizontalPaddingOffset 8 and no iOS correction give 2 + 2 + 0
            // = 4.
            _setCameraSize.XOffset = setting.Offset.x + CanvasHelper.HorizontalPaddingOffset * 0.25f + GetIphoneSaveAreaFix();
            _setCameraSize.YOffset = setting.Offset.y;
        }

        private float GetIphoneSaveAreaFix()
        {
            if (MainManager.CurrentPlatform != EPlatform.Ios)
                return 0;
            
            if (CanvasHelper.AspectRatio < 2f)
                return 0;
            
            // The result is nonzero only on iOS, with CanvasHelper.AspectRatio of at least 2, in
            // LandscapeRight orientation.
            return Screen.orientation == ScreenOrientation.LandscapeRight ? 40 : 0;
        }

        private void OnScreenSizeChanged()
        {
            FindSettingsBasedOnCurrentAspectRatio();
        }
    }
}
