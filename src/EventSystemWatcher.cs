/*
 * Turns a Rewired UI event system's navigation events off at start when the saved
 * controller-detection setting is "off", then follows MainManager's change event.
 */
using Rewired.Integration.UnityUI;
using UnityEngine;

public class EventSystemWatcher : MonoBehaviour
{
    public RewiredEventSystem rewiredEventSystem;

    void Start()
    {
        if (SaveDataManager.Instance.playerSettings.detectController == "off")
        {
            rewiredEventSystem.sendNavigationEvents = false;
        }

        MainManager.OnControllerDetectionChanged += SetSendNavigationEvents;
    }

    public void SetSendNavigationEvents(bool enable)
    {
        rewiredEventSystem.sendNavigationEvents = enable;
    }

    void OnDestroy()
    {
        // Unsubscribing stops the static event from calling into a destroyed component.
        MainManager.OnControllerDetectionChanged -= SetSendNavigationEvents;
    }
}
