/*
 * Connects the game to Steam leaderboards and passes stat and achievement calls on to a
 * SteamStatsAndAchievements component on the same object. Awake keeps one instance and prepares
 * seven leaderboard handle slots. Start, when Steam is initialized and the player setting is "on",
 * sends seven asynchronous finds and starts a coroutine that waits for them. Find callbacks fill
 * the handle slots and flags by index, so an index means the same board in every per-board list.
 * Uploads and downloads share static CallResults; a busy flag keeps downloads one at a time, and
 * each finished download advances a counter the threshold coroutine waits on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

public class SteamManagerDwarves : SteamManager
{
    
    // Leaderboard IDs
    public static List<int> leaderboardEntryThresholds = new List<int> { 10, 10, 10, 10, 10, 10, 10 };

    /// <summary>
    /// Starts at the first board and is raised by one after each finished download, up to
    /// NUM_LEADERBOARDS; the threshold coroutine reads it to pick the next board to request.
    /// </summary>
    private static int _leaderboardInitID = 0; // Anchor leaderboard to use for display purposes
    /// <summary>
    /// The position in this list is the leaderboard ID used across the class, and the same index
    /// picks the matching entry in s_currentLeaderboards, s_initialized and
    /// leaderboardEntryThresholds.
    /// </summary>
    private static List<string> s_leaderboardNames = new List<string> { "Easy 1", "Normal 1", "Hard 1", "Eternal Easy 1", "Eternal Normal 1", "Eternal Hard 1", "Challenge 1"}; // Keep in true order
    /// <summary>
    /// With KeepBest, Steam keeps the player's best score, so uploading a worse score leaves the
    /// stored entry unchanged.
    /// </summary>
    private const ELeaderboardUploadScoreMethod s_leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
    private static List<SteamLeaderboard_t> s_currentLeaderboards;
    /// <summary>
    /// One flag per board, set by that board's find callback; until it is true, UpdateScore refuses
    /// to upload and the threshold coroutine keeps waiting.
    /// </summary>
    private static List<bool> s_initialized = new List<bool> {false, false, false, false, false, false, false};
    /// <summary>
    /// Each board gets its own CallResult so the seven finds started together in Init can be
    /// pending at the same time.
    /// </summary>
    private static CallResult<LeaderboardFindResult_t> m_findResult0 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult1 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult2 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult3 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult4 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult5 = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardFindResult_t> m_findResult6 = new CallResult<LeaderboardFindResult_t>();
    /// <summary>
    /// One upload and one download CallResult are shared by all boards.
    /// </summary>
    private static CallResult<LeaderboardScoreUploaded_t> m_uploadResult = new CallResult<LeaderboardScoreUploaded_t>();
    private static CallResult<LeaderboardScoresDownloaded_t> m_downloadResult = new CallResult<LeaderboardScoresDownloaded_t>();

    /// <summary>
    /// Has to match the length of the per-board lists above, which hold seven entries each.
    /// </summary>
    private static int NUM_LEADERBOARDS = 7;
    /// <summary>
    /// True from the moment a download request is sent until its callback has built the dataset.
    /// </summary>
    private static bool _isDownloading = false;

    // Stat ID trackers
    private static SteamStatsAndAchievements _steamStatsAndAchievements;

    /// <summary>
    /// Holds the rows of the most recent download; each download callback assigns a fresh list.
    /// </summary>
    private static List<LeaderboardData> leaderboardDataset;

    protected override void Awake()
    {
        // A second instance destroys itself before base.Awake runs, so the static state set up
        // below comes from the first instance only.
        if (s_instance != null) {
            Destroy(gameObject);
            return;
        }
        base.Awake();
        // Default handles that the find callbacks later replace; UpdateScore relies on
        // s_initialized rather than on these values.
        s_currentLeaderboards = new List<SteamLeaderboard_t> { new SteamLeaderboard_t(), new SteamLeaderboard_t(), new SteamLeaderboard_t(), new SteamLeaderboard_t(), new SteamLeaderboard_t(), new SteamLeaderboard_t(), new SteamLeaderboard_t() };
        _steamStatsAndAchievements = GetComponent<SteamStatsAndAchievements>();
    }

    void Start() {
        if (!Initialized) {
            return;
        }
        DateTimeOffset unixTimestamp = DateTimeOffset.FromUnixTimeSeconds(SteamUtils.GetServerRealTime());
        Debug.Log("DateTime: " + unixTimestamp.DateTime.ToString());

        // Enabling the stats component runs its OnEnable, which registers its Steam callbacks, so
        // stat tracking starts only after the Initialized check above.
        _steamStatsAndAchievements.enabled = true;

        // Leaderboards are set up only when the saved setting is exactly "on"; any other value
        // skips both the finds and the coroutine.
        if (SaveDataManager.Instance.playerSettings.leaderboards == "on") {
            Init(); // Initialize each leaderboard information
                
            StartCoroutine(InitializeLeaderboardThresholds());
        }
        else {
            Debug.Log("Leaderboards disabled by player.");
        }
    }

    private static IEnumerator InitializeLeaderboardThresholds() {
        bool thresholdInitFailed = false;
        // The deadline is ten seconds after the coroutine starts, measured in game time.
        float thresholdTimer = Time.time + 10f; // There is a lag for discovering a new leaderboard (measured at ~7s)

        // Checks once per frame until every board's flag is set or the deadline passes.
        while (s_initialized.Any(entry => !entry))
        {
            if (Time.time > thresholdTimer) {
                thresholdInitFailed = true;
                break;
            }
            yield return null;
        }
        
        // Initialization complete
        if (thresholdInitFailed) {
            Debug.Log("Could not initialize leaderboard thresholds!");
        }
        else {
            Debug.Log("All leaderboards were initialized!");
            // Example: with 10 entries the "local" request covers ranks from 4 above to 5 below
            // the player, ten rows in all.
            GetLeaderBoardData(_leaderboardInitID, "local", 10); // Update the lower bound based on the anchor


            // Get threshold from lowest to highest rank
            for (int i = 1; i < NUM_LEADERBOARDS; i++) {
                // GetLeaderBoardData ignores calls while a download is pending, so the loop waits
                // until the previous download's callback raises the counter to i; the request
                // below then goes to board i.
                while (_leaderboardInitID < i) { 
                    yield return null;
                }
                GetLeaderBoardData(_leaderboardInitID, "local", 10);
            }

            Debug.Log("All leaderboard thresholds were initialized!");
        }
    }

    // Updates a given leaderboard given a new score entry and leaderboard ID. live flag indicates whether an eternal battle is currently in progress
    public static void UpdateScore(int score, int leaderboardID, bool live = false) {
        // Example: with a threshold of 10, a live score of 8 returns here, while a live score of
        // 15 goes on to upload and becomes the new threshold.
        if (live && score < leaderboardEntryThresholds[leaderboardID]) { // No point posting score if below threshold
            return;
        }

        if (!s_initialized[leaderboardID]) {
            Debug.Log("Can't upload to the leaderboard because it isn't loaded yet!");
            return;
        }

        Debug.Log("uploading score (" + score + ") to steam leaderboard (" + s_leaderboardNames[leaderboardID] + ")");
        // The threshold is raised when the upload is sent, before Steam reports the result.
        leaderboardEntryThresholds[leaderboardID] = score;
        
        // Null details with a count of 0 means the entry carries no extra detail data.
        SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(s_currentLeaderboards[leaderboardID], s_leaderboardMethod, score, null, 0);
        m_uploadResult.Set(hSteamAPICall, OnLeaderboardUploadResult);
    }

    public static void Init() {
        // The finds can finish in any order; each callback writes only its own index.
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[0]);
        m_findResult0.Set(hSteamAPICall, OnLeaderboardFindResult0);

        SteamAPICall_t bSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[1]);
        m_findResult1.Set(bSteamAPICall, OnLeaderboardFindResult1);

        SteamAPICall_t cSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[2]);
        m_findResult2.Set(cSteamAPICall, OnLeaderboardFindResult2);

        SteamAPICall_t dSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[3]);
        m_findResult3.Set(dSteamAPICall, OnLeaderboardFindResult3);

        SteamAPICall_t eSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[4]);
        m_findResult4.Set(eSteamAPICall, OnLeaderboardFindResult4);

        SteamAPICall_t fSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[5]);
        m_findResult5.Set(fSteamAPICall, OnLeaderboardFindResult5);

        SteamAPICall_t gSteamAPICall = SteamUserStats.FindLeaderboard(s_leaderboardNames[6]);
        m_findResult6.Set(gSteamAPICall, OnLeaderboardFindResult6);
    }

    /// <summary>
    /// Saves the handle into slot 0 and marks it initialized whatever the found flag or failure
    /// value says; the other six callbacks differ only in the index they write.
    /// </summary>
    private static void OnLeaderboardFindResult0(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[0] = pCallback.m_hSteamLeaderboard;
        s_initialized[0] = true;
    }

    private static void OnLeaderboardFindResult1(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[1] = pCallback.m_hSteamLeaderboard;
        s_initialized[1] = true;
    }

    private static void OnLeaderboardFindResult2(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[2] = pCallback.m_hSteamLeaderboard;
        s_initialized[2] = true;
    }
    private static void OnLeaderboardFindResult3(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[3] = pCallback.m_hSteamLeaderboard;
        s_initialized[3] = true;
    }
    private static void OnLeaderboardFindResult4(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[4] = pCallback.m_hSteamLeaderboard;
        s_initialized[4] = true;
    }
    private static void OnLeaderboardFindResult5(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[5] = pCallback.m_hSteamLeaderboard;
        s_initialized[5] = true;
    }
        private static void OnLeaderboardFindResult6(LeaderboardFindResult_t pCallback, bool failure) {
        Debug.Log("STEAM LEADERBOARDS: Found - " + pCallback.m_bLeaderboardFound + " leaderboardID - " + pCallback.m_hSteamLeaderboard.m_SteamLeaderboard);
        s_currentLeaderboards[6] = pCallback.m_hSteamLeaderboard;
        s_initialized[6] = true;
    }

    // Callback function
    private static void OnLeaderboardUploadResult(LeaderboardScoreUploaded_t pCallback, bool failure) {
            // The result is only logged; no state changes here whether the upload succeeded or
            // not.
            if (!failure) {
                Debug.Log("STEAM LEADERBOARDS: Completed: " + pCallback.m_bSuccess + 
                                                        " - Rank: " + pCallback.m_nGlobalRankNew + 
                                                        " - Score: " + pCallback.m_nScore +
                                                        " - HasChanged: " + pCallback.m_bScoreChanged);
            }
            else {
                Debug.Log("Uploading new score to Steam failed!");
            }
    }

    /// <summary>
    /// One downloaded row, filled in OnLeaderboardDownloadResult.
    /// </summary>
    public struct LeaderboardData{
        public string username;
        public int rank;
        public int score;
    }
    
    public static void GetLeaderBoardData(int leaderboardID, string type="global", int entries=14)
    {
        if (!Initialized) {
            return;
        }

        // Calls made while a download is pending return without being queued, so callers that need
        // the data have to retry, as the threshold coroutine does.
        if (_isDownloading) {
            return;
        }
        _isDownloading = true;

        ELeaderboardDataRequest downloadMode = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
        switch(type) {
            case "global":
                downloadMode = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                // Global mode asks for ranks 1 through entries, for example 1 to 14 with the
                // default.
                SteamAPICall_t hSteamAPICall2 = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], downloadMode, 1, entries);
                m_downloadResult.Set(hSteamAPICall2, OnLeaderboardDownloadResult);
                break;
            case "local":
                downloadMode = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                // The range is relative to the player's rank and uses integer division: with 14
                // entries it is -6 to 7, and with 10 it is -4 to 5, each covering exactly entries
                // rows.
                SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], downloadMode, -entries/2 + 1, entries/2);
                m_downloadResult.Set(hSteamAPICall, OnLeaderboardDownloadResult);
                break;
            case "friends":
                downloadMode = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                // Friends mode passes the same 1 to entries range as global mode.
                SteamAPICall_t hSteamAPICall3 = SteamUserStats.DownloadLeaderboardEntries(s_currentLeaderboards[leaderboardID], downloadMode, 1, entries);
                m_downloadResult.Set(hSteamAPICall3, OnLeaderboardDownloadResult);
                break;
        };
    }
    private static void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        if (failure) {
            Debug.Log(string.Format("Steam Leaderboard Download: Result - {0}", pCallback.m_hSteamLeaderboardEntries));
        }
        
        // A new list is made even after a failure, so the old rows are dropped each time.
        leaderboardDataset = new List<LeaderboardData>();
        for (int i = 0; i < pCallback.m_cEntryCount; i++)
        {
            // Reads row i of the downloaded set, with no detail data requested.
            SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out LeaderboardEntry_t leaderboardEntry, null, 0);
            LeaderboardData leaderboardData;
            // The name comes from the user's Steam persona through SteamFriends.
            leaderboardData.username = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser);
            leaderboardData.rank = leaderboardEntry.m_nGlobalRank;
            leaderboardData.score = leaderboardEntry.m_nScore;

            leaderboardDataset.Add(leaderboardData);
        }

        // Init leaderboard thresholds
        if (_leaderboardInitID < NUM_LEADERBOARDS) {
            _leaderboardInitID++;
        }
        // Cleared last, so a new request is accepted only after the dataset for this one is in
        // place.
        _isDownloading = false;
    }

    public static bool IsDownloading() {
        return _isDownloading;
    }

    /// <summary>
    /// Builds rich-text rows from the given data, giving the first three rows gold, silver and
    /// bronze colors and drawing the rest smaller.
    /// </summary>
    private static string CreateLeaderboardText(List<LeaderboardData> leaderboardData) {
        string leaderboardText = "";
        int count = 0;
        foreach (var data in leaderboardData) {
            if (count == 0) {
                leaderboardText += UIHelpers.goldColorString;
            }
            else if (count == 1) {
                leaderboardText += UIHelpers.silverColorString;
            }
            else if (count == 2) {
                leaderboardText += UIHelpers.bronzeColorString;
            }

            // Each row is the rank, the name indented to 80 and the score indented to 350, ending
            // in a newline.
            leaderboardText += data.rank + ".<indent=80>" + data.username + "<indent=350>" + data.score + "</indent></indent>\n";

            if (count < 3) {
                leaderboardText += "</color>";
            }
            // After the third row a 75% size tag applies to every row that follows.
            if (count == 2) {
                leaderboardText += "<size=75%>\n";
            }
            count++;

            // At most ten rows are written; for example, twelve entries produce only the first
            // ten.
            if (count >= 10) {
                break;
            }
        }
        return leaderboardText;
    }

    public static string GetSteamUserName() {
        if (!Initialized) {
            return null;
        }
        else {
            // Returns the persona name as a new string object, or null above when Steam is not
            // initialized.
            return new string(SteamFriends.GetPersonaName().ToCharArray());
        }
    }

    public static void UpdateSteamStats(string statName, int value) {
        if (!Initialized) return;
        // In the Free black market mode no stats are recorded at all.
        if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free) {
            return;
        }
        switch(statName) {
            case "killsOrcs":
                _steamStatsAndAchievements.AddKillsOrcs(value); 
                break;
            case "deathsDwarves":
                _steamStatsAndAchievements.AddDeathsDwarves(value);
                break;
            case "lootAcquired":
                _steamStatsAndAchievements.AddLootAcquired(value);
                break;
            case "battlesWon":
                _steamStatsAndAchievements.AddBattlesWon(value);
                break;
            case "maxShopTier":
                // Unlike the other stats, which add the value, the max shop tier is passed on for
                // comparison.
                _steamStatsAndAchievements.CompareMaxShopTier(value);
                break;
            default:
                Debug.Log("Stat not found: " + statName);
                break;
        }
    }

    public static void UnlockSteamAchievement(Achievement achievement, int value=0) {
        if (!Initialized) return;
        if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free) {
            return;
        }
        // The value argument is used only for ACH_FORGE_GOOD, where it goes to the smith check;
        // every other achievement is unlocked directly and the value is ignored.
        if (achievement == Achievement.ACH_FORGE_GOOD) {
            _steamStatsAndAchievements.CheckSmithAchievements(value);
        }
        else {
            _steamStatsAndAchievements.UnlockAchievement(achievement);
        }
    }


}
