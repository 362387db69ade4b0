using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace Platforms.Handler
{
    /// <summary>
    /// Desktop handler: saves and backups are files (PcHandler); Steam adds the player's id,
    /// achievements and stats, leaderboards, the store overlay and DLC ownership. When Steam is not
    /// running the handler carries on offline: files still save, achievements, stats and scores are
    /// dropped, and no DLC counts as owned.
    /// </summary>
    public class SteamHandler : PcHandler
    {
        public override void Init()
        {
            base.Init();

            // The Steam manager needs its own root object to persist across scenes. The stats
            // component beside it starts disabled: SteamManagerDwarves.Start enables it once Steam
            // is up.
            var steamObject = new GameObject("SteamManager");
            steamObject.SetActive(false);
            var steamStats = steamObject.AddComponent<SteamStatsAndAchievements>();
            steamStats.enabled = false;
            steamObject.AddComponent<SteamManagerDwarves>();
            steamObject.SetActive(true);

            if (SteamManager.Initialized)
            {
                // Achievements and stats go through the base class to the Steam stats component.
                _achievementHandler = steamStats;
            }
            else
            {
                Debug.Log("Steam is not running: saves stay local; achievements, stats and leaderboards are off.");
            }
        }

        public override string GetUserID()
        {
            return SteamManager.Initialized ? SteamUser.GetSteamID().ToString() : string.Empty;
        }

        public override bool RunsOnSteamdeck()
        {
            return SteamManager.Initialized && SteamUtils.IsSteamRunningOnSteamDeck();
        }

        /// <summary>
        /// A purchase check: only Steam can say a DLC is owned. The DLC is found by its store name
        /// (the enum name without spaces, e.g. "Supporter Pack").
        /// </summary>
        public override bool IsDlcInstalled(EDlcType dlc)
        {
            if (!SteamManager.Initialized)
            {
                return false;
            }

            string wanted = dlc.ToString().ToLowerInvariant();
            int count = SteamApps.GetDLCCount();

            for (int i = 0; i < count; i++)
            {
                if (SteamApps.BGetDLCDataByIndex(i, out AppId_t appId, out _, out string name, 128)
                    && name != null && name.Replace(" ", "").ToLowerInvariant().Contains(wanted))
                {
                    return SteamApps.BIsDlcInstalled(appId);
                }
            }

            return false;
        }

        public override void RequestStoreReview()
        {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Steam is not running: no store page to open for a review.");
                return;
            }

            SteamFriends.ActivateGameOverlayToStore(SteamUtils.GetAppID(), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }

        /// <summary>
        /// Scores go to SteamManagerDwarves, which uploads only to boards it found on Steam; offline
        /// none is found and the score is dropped.
        /// </summary>
        public override void UpdateOnlineScore(int score, int leaderboardID, bool live = false)
        {
            SteamManagerDwarves.UpdateScore(score, leaderboardID, live);
        }

        public override void GetLeaderBoardData(int leaderboardID, string type = "global", int entries = 14)
        {
            if (SteamManager.Initialized)
            {
                SteamManagerDwarves.GetLeaderBoardData(leaderboardID, type, entries);
                return;
            }

            // Offline there are no rows: the open table gets an empty list and shows its
            // no-entries text instead of waiting.
            HighscoreTable table = FindAnyObjectByType<HighscoreTable>();

            if (table != null)
            {
                table.FillLeaderboard(new List<LeaderboardData>());
            }
        }

        public override bool IsDownloading()
        {
            return SteamManagerDwarves.IsDownloading();
        }
    }
}
