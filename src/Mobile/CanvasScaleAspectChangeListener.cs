/*
 * Switches a CanvasScaler between width and height matching according to screen shape, and reports
 * which layout is active through two complementary events. This happens on Start, on every enable
 * and on each resolution or orientation change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Mobile
{
    public class CanvasScaleAspectChangeListener : MonoBehaviour
    {
        [SerializeField] private CanvasScaler _canvasScaler;

        public UnityEvent<bool> TabletAspectRatioActive;
        public UnityEvent<bool> PhoneAspectRatioActive;

        private void Start()
        {
            OnScreenSizeChanged();
        }

        private void OnEnable()
        {
            CanvasHelper.OnResolutionOrOrientationChanged += OnScreenSizeChanged;
            OnScreenSizeChanged();
        }
        
        private void OnDisable()
        {
            CanvasHelper.OnResolutionOrOrientationChanged -= OnScreenSizeChanged;
        }

        private void OnScreenSizeChanged()
        {
            // 1.7 is the dividing line: 16:9 (about 1.78) counts as phone and 4:3 (about 1.33) as
            // tablet.
            var usePhoneAspect = CanvasHelper.AspectRatio >= 1.7f;

            // Phone ratios match height (1) and tablet ratios match width (0).
            _canvasScaler.matchWidthOrHeight = usePhoneAspect ? 1 : 0;

            TabletAspectRatioActive?.Invoke(!usePhoneAspect);
            PhoneAspectRatioActive?.Invoke(usePhoneAspect);
        }
    }
}
