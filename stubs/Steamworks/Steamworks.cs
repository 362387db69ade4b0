// Stand-in for Steamworks.NET: Steam is a host service that is not here, so the API reports it not
// running: calls answer "not available" (false, empty, invalid handles) and no callback or call result
// ever arrives.
using System;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }
    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestGlobalAroundUser = 1, k_ELeaderboardDataRequestFriends = 2 }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() => m_AppId.ToString();
    }

    public struct CGameID
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) => id.m_GameID;
        public override string ToString() => m_GameID.ToString();
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t { m_SteamAPICall = 0 };
        public override string ToString() => m_SteamAPICall.ToString();
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
        public override string ToString() => m_SteamLeaderboard.ToString();
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public override string ToString() => m_SteamLeaderboardEntries.ToString();
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    /// <summary>The handler for one asynchronous call's result; without Steam no result comes, so the handler is never called and not kept.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func) { }
    }

    /// <summary>A handler for a broadcast Steam event; without Steam none is broadcast, so the handler is never called and not kept.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        Callback() { }
        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();
    }

    public static class SteamAPI
    {
        /// <summary>Steam is not running here, so it cannot be initialised.</summary>
        public static bool Init() => false;
    }

    /// <summary>
    /// Each call here returns a fixed "not available" answer without checking that Steam was
    /// initialised, unlike Steamworks.NET, which throws InvalidOperationException when its API is
    /// called before SteamAPI.Init has succeeded.
    /// </summary>
    public static class SteamUserStats
    {
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) => SteamAPICall_t.Invalid;
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            return false;
        }
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static bool SetStat(string pchName, int nData) => false;
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool SetAchievement(string pchName) => false;
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) => "";
        public static uint GetNumAchievements() => 0;
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "";
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => "";
        /// <summary>There is no Steam overlay to open without Steam.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL) { }
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) { }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => default;
    }

    /// <summary>Without Steam no DLC is listed or owned.</summary>
    public static class SteamApps
    {
        public static int GetDLCCount() => 0;
        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = default; pbAvailable = false; pchName = "";
            return false;
        }
        public static bool BIsDlcInstalled(AppId_t appID) => false;
    }

    public static class SteamUtils
    {
        /// <summary>
        /// Both give 0 here, unlike Steamworks.NET with Steam running, which gives the current Unix
        /// time from Steam's servers and the running game's app id.
        /// </summary>
        public static uint GetServerRealTime() => 0;
        public static AppId_t GetAppID() => new AppId_t(0);
        public static bool IsSteamRunningOnSteamDeck() => false;
    }
}
