/*
 * Asks the MobileHandler to read and push remote save data after each successful login. It also
 * does this immediately on enable if the handler is already authenticated, so a login that
 * finished before this component was enabled still triggers a sync.
 */
using Platforms.Handler;
using UnityEngine;

namespace Mobile
{
    public class MobileHandlerGamesSaveSync : MonoBehaviour
    {
        private void OnEnable()
        {
            MobileHandler.OnLoginSuccess += SyncSaves;
            MobileHandler.OnSaveGameChanged += OnSaveGameChanged;

            if (MainManager.PlatformHandler is MobileHandler mobileHandler && mobileHandler.IsAuthenticated())
            {
                SyncSaves();
            }
        }

        private void OnDisable()
        {
            MobileHandler.OnLoginSuccess -= SyncSaves;
            MobileHandler.OnSaveGameChanged -= OnSaveGameChanged;
        }

        private void SyncSaves()
        {
            // With any platform handler other than MobileHandler, this does nothing.
            if (MainManager.PlatformHandler is MobileHandler mobileHandler)
            {
                mobileHandler.ReadPushRemoteData();
            }
        }

        private void OnSaveGameChanged()
        {
        }
    }
}
