// Stand-in for the Steamworks.NET SteamManager script: the one persistent object that starts Steam.
// Steam is not here, so it stays uninitialised and Initialized is false.
using UnityEngine;
using Steamworks;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    protected static SteamManager s_instance;
    protected bool m_bInitialized;

    public static bool Initialized => s_instance != null && s_instance.m_bInitialized;

    protected virtual void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized) Debug.Log("[Steamworks] Steam is not running: Steam features are off.");
    }

    void OnDestroy()
    {
        if (s_instance == this) s_instance = null;
    }
}
