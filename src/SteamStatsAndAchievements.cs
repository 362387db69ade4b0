using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Steamworks;
using Platforms.Achievements;
using UnityEngine.EventSystems;

//-----------------------------------------------------------------------------
// Purpose: Handles interactions with the Steam stats, achievements, and leaderboards
//-----------------------------------------------------------------------------
public class SteamStatsAndAchievements : AchievementHandler {

    // Our GameID
    private CGameID m_GameID;

    // Did we get the stats from Steam?
    private bool m_bRequestedStats;
    private bool m_bStatsValid;

    // Array of achievements
    private Achievement_t[] m_Achievements = new Achievement_t[System.Enum.GetNames(typeof(Achievement)).Length];

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    /// <summary>
    /// Local copy of one achievement; name and description stay empty until RetryGetAchievements
    /// reads them from Steam.
    /// </summary>
    private class Achievement_t { 
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an Achievement. You must also mirror the data provided here in steam itself.
        /// </summary>
        /// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
        /// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
        /// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
        public Achievement_t(Achievement achievementID, string name, string desc) {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Create an entry for each achievement and register the Steam callbacks
    //-----------------------------------------------------------------------------
    void OnEnable() {
        Debug.Log("SteamStats enabled");

        int count = 0;
        foreach(var achievement in System.Enum.GetValues(typeof(Achievement))) {
            // Display strings are left empty here and are only read from Steam after stats arrive.
            m_Achievements[count] = new Achievement_t((Achievement)achievement, "", "");
            count++;
        }

        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        
        m_bRequestedStats = false;
        m_bStatsValid = false;

        Debug.Log("SteamStats requested");

    }

    //-----------------------------------------------------------------------------
    // Purpose: Update stats/achievements
    //-----------------------------------------------------------------------------
    void Update() {
        if (!MainManager.PlatformHandler.Initialized) return;

        // Get info from Steam
        if (!m_bRequestedStats) {
            // Retried every frame until Steam accepts the request; the stats-received callback
            // then sets m_bStatsValid.
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            Debug.Log("Requesting current stats: " + bSuccess);

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        }

        // Nothing is written before Steam's values have been loaded, so local zeros never
        // overwrite the stored stats.
        if (!m_bStatsValid) return;


        // Store stats in the Steam database if necessary
        if (m_bStoreStats) {

            // Already set any achievements in UnlockAchievement

            // Set stats
            SteamUserStats.SetStat("killsOrcs", _killsOrcs);
            SteamUserStats.SetStat("deathsDwarves", _deathsDwarves);
            SteamUserStats.SetStat("lootAcquired", _lootAcquired);
            SteamUserStats.SetStat("battlesWon", _battlesWon);
            SteamUserStats.SetStat("maxShopTier", _maxShopTier);



            bool bSuccess = SteamUserStats.StoreStats();
            // If this failed, we never sent anything to the server, try
            // again later.
            m_bStoreStats = !bSuccess;
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Nothing to fetch here; Steam stats arrive through the callbacks
    //-----------------------------------------------------------------------------
    public override void FetchPersistentStats() {
    }

    //-----------------------------------------------------------------------------
    // Purpose: Unlock an achievement
    //-----------------------------------------------------------------------------
    public override void UnlockAchievement(Achievement achievement) {
        Achievement_t achieveItem = m_Achievements[(int)achievement];

        // Enum slots are all filled in OnEnable, so this only sees null before OnEnable has run.
        if (achieveItem != null) {
            UnlockAchievementAndUpload(achieveItem);
        }
        else {
            Debug.LogWarning("UnlockAchievement called with an unknown achievement: " + achievement.ToString());
        }

    }

    private void UnlockAchievementAndUpload(Achievement_t achievement) {
        // Already-achieved entries are skipped, so repeated unlocks cause no extra store.
        if (achievement.m_bAchieved) return;

        // Mark it down; Steam refuses this until the stats have been received
        if (!SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString())) return;

        achievement.m_bAchieved = true;

        // Store stats end of frame
        m_bStoreStats = true;
    }

        //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived( UserStatsReceived_t pCallback ) {
        if ( !SteamManager.Initialized ) {
            return;
        }

        // we may get callbacks for other games' stats arriving, ignore them
        if ( (ulong)m_GameID == pCallback.m_nGameID) {
            if ( EResult.k_EResultOK == pCallback.m_eResult )
            {
                Debug.Log("Received stats from Steam\n");

                // Debug achievement reporting
                Debug.Log("Game ID: " + pCallback.m_nGameID + ", User ID: " + pCallback.m_steamIDUser);

                Debug.Log("Number of achievements: " + SteamUserStats.GetNumAchievements());
                
                // Stats become valid before the values below are read; they are all read in this
                // same call, before the next Update stores them.
                m_bStatsValid = true;

                // Process data when it returns async with updated timeout
                StartCoroutine(RetryGetAchievements());

                // Get info from Steam
                SteamUserStats.GetStat("killsOrcs", out _killsOrcs);
                SteamUserStats.GetStat("deathsDwarves", out _deathsDwarves);
                SteamUserStats.GetStat("lootAcquired", out _lootAcquired);
                SteamUserStats.GetStat("battlesWon", out _battlesWon);
                SteamUserStats.GetStat("maxShopTier", out _maxShopTier);
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private System.Collections.IEnumerator RetryGetAchievements() {
        float waitTime = 15f;

        // Give smooth change between scenes
        yield return new WaitForSeconds(3f);

        // Load achievements
        foreach (Achievement_t ach in m_Achievements) {
            // Retries with waits of 30, 60, 120 s and so on, doubling without limit; the failure
            // notice is only shown before the first wait.
            while(!SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved)) {
                // On the first failure, display the failed message
                if (waitTime == 15f) {
                    DisplayInfoText displayText = UnityEngine.Object.FindAnyObjectByType<DisplayInfoText>();
                    if (displayText != null) 
                        displayText.DisplayText("STEAM_ACHIEVEMENT_INIT_FAILED");
                }
            
                Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID.ToString() + "\nIs it registered in the Steam Partner site?");
                
                // Wait loading loop, multiply timeout and try to get achievement again until success
                waitTime *= 2f;
                yield return new WaitForSeconds(waitTime);
            }

            ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
            ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
        }

        // Show message
        DisplayInfoText displayText2 = UnityEngine.Object.FindAnyObjectByType<DisplayInfoText>();
        if (displayText2 != null) 
            displayText2.DisplayText("STEAM_ACHIEVEMENT_INIT_SUCCESS");
        Debug.Log("Received all achievements from Steam!");
    }

    //-----------------------------------------------------------------------------
    // Purpose: Our stats data was stored!
    //-----------------------------------------------------------------------------
    private void OnUserStatsStored( UserStatsStored_t pCallback ) {
        // we may get callbacks for other games' stats arriving, ignore them
        if ( (ulong)m_GameID == pCallback.m_nGameID ) {
            if ( EResult.k_EResultOK == pCallback.m_eResult ) {
            }
            else if ( EResult.k_EResultInvalidParam == pCallback.m_eResult ) {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // Reuses the received handler so the reverted values are read back from Steam;
                // this also starts RetryGetAchievements again.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: An achievement was stored
    //-----------------------------------------------------------------------------
    private void OnAchievementStored(UserAchievementStored_t pCallback) {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID) {
            // Max progress 0 marks a full unlock rather than a progress update, and only that
            // grants the reward.
            if (pCallback.m_nMaxProgress == 0) {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                GrantReward(pCallback.m_rgchAchievementName);
            }
            else{
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
