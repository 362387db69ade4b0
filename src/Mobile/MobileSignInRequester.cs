/*
 * Connects a button to the mobile platform's sign-in-or-achievements call, and queries
 * authentication again after each successful login and each application focus change. The login
 * and focus subscriptions last from Start until destruction. The button listener exists only while
 * the component is enabled, so a disabled requester ignores presses but still reacts to logins.
 */
using Platforms.Handler;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Mobile
{
    public class MobileSignInRequester : MonoBehaviour
    {
        [SerializeField] private RewiredButton _exposedButton;
        [SerializeField] private CanvasGroup _canvasGroup;

        private void Start()
        {
            MobileHandler.OnLoginSuccess += OnLoginDone;
            Application.focusChanged += ApplicationOnfocusChanged;
        }

        private void OnDestroy()
        {
            MobileHandler.OnLoginSuccess -= OnLoginDone;
            Application.focusChanged -= ApplicationOnfocusChanged;
        }

        private void OnEnable()
        {
            _exposedButton.onClick.AddListener(OnButtonPressed);
        }

        private void OnDisable()
        {
            _exposedButton.onClick.RemoveListener(OnButtonPressed);
        }

        private void OnButtonPressed()
        {
            // If the platform handler is not a MobileHandler, a press has no effect.
            if (MainManager.PlatformHandler is MobileHandler mobileHandler)
            {
                mobileHandler.SignInOrShowAchievements();
            }
        }

        private void UpdateText()
        {
            if (MainManager.PlatformHandler is MobileHandler mobileHandler)
            {
                mobileHandler.IsAuthenticated();
            }
        }

        private void OnLoginDone()
        {
            UpdateText();
        }

        /// <summary>
        /// This runs on both gaining and losing focus, because the flag is ignored.
        /// </summary>
        private void ApplicationOnfocusChanged(bool obj)
        {
            OnLoginDone();
        }

        private void OnSocialStatusChanged(bool obj)
        {
            OnLoginDone();
        }
    }
}
