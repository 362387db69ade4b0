using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using TMPro;
using System.Text.RegularExpressions;

namespace Platforms.Handler
{
    public abstract class PlatformHandler : MonoBehaviour
    {
        protected bool _initialized = false;
        /// <summary>
        /// If this is true a splashscreen is currently active
        /// </summary>
        protected bool _inSplashscreen = false;
        protected Platforms.Achievements.AchievementHandler _achievementHandler;

        protected const string BACKUP_DIRECTORY = "backup";
        /// <summary>
        /// Matches names like globalData_20250829_155537.save, which TryParseBackupDate reads back.
        /// </summary>
        protected const string BACKUP_PATTERN = "globalData_*.save";

        public bool Initialized { get { return _initialized; } }

        public bool InSplashscreen { get { return _inSplashscreen; } }

        public Platforms.Achievements.AchievementHandler AchievementHandler { get { return _achievementHandler; } }

        public virtual void Init()
        {
            _initialized = true;
        }

        public virtual void Release()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void SetCpuBoost(bool boostEnabled)
        {
        }

        public virtual void NotifySplashScreenStart()
        {
            _inSplashscreen = true;
        }

        public virtual void NotifySplashscreenEnd()
        {
            _inSplashscreen = false;
        }

        public virtual void Save<T>(string identifier, T obj)
        {
        }

        public virtual T Load<T>(string identifier, T defaultValue)
        {
            return defaultValue;
        }

        /// <summary>
        /// An empty identifier lists from the save root.
        /// </summary>
        public PlatformFile[] GetFiles()
        {
            return GetFiles(string.Empty);
        }

        /// <summary>
        /// Parses the date of a backup name like globalData_20250829_155537.save
        /// </summary>
        public bool TryParseBackupDate(string backupName, out DateTime date)
        {
            date = default;

            // Both anchors mean extra text or a different extension fails, and exactly 8 plus 6
            // digits are required.
            string pattern = @"^globalData_(\d{8})_(\d{6})\.save$";
            Match match = Regex.Match(backupName, pattern);

            if (!match.Success)
            {
                return false;
            }

            string datePart = match.Groups[1].Value;  // "yyyyMMdd"
            string timePart = match.Groups[2].Value;  // "HHmmss"

            try
            {
                return DateTime.TryParseExact(datePart + timePart, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out date);
            }
            catch
            {
                return false;
            }
        }

        public PlatformFile[] GetBackupFiles()
        {
            return GetFiles(BACKUP_DIRECTORY, BACKUP_PATTERN);
        }

        /// <summary>
        /// Goes into the backup folder and returns the date of the newest backup file
        /// </summary>
        public virtual DateTime GetBackUpTimeAndCheckFiles()
        {
            // Dates come from the file names, not file times, so a name that does not match is
            // skipped.
            List<DateTime> possibleBackups = new List<DateTime>();

            foreach (PlatformFile file in GetBackupFiles())
            {
                DateTime backupDate;

                if (TryParseBackupDate(file.Name, out backupDate))
                {
                    possibleBackups.Add(backupDate);
                }
            }

            if (!possibleBackups.Any())
            {
                // Same fallback as on PC: 25 hours back so a backup counts as due.
                return DateTime.Now.AddHours(-25);
            }

            // Sorting and reversing leaves the newest date first; 29 and 30 August give 30 August.
            possibleBackups.Sort(); // Sorting them old to new
            possibleBackups.Reverse(); // Reversed it to get the newest file

            return possibleBackups.First();
        }

        /// <summary>
        /// Gets all PlatformFiles matching a certain identifier and searchPattern (like *.save)
        /// </summary>
        /// <param name="identifier">loads from the given identifier folder if left empty then gets only furthest down one. For example "/game1" vs "/game1/backups"</param>
        public virtual PlatformFile[] GetFiles(string identifier, string searchPattern = null)
        {
            return null;
        }

        public virtual void Delete(string identifier)
        {
        }

        public virtual bool Exists(string identifier)
        {
            return false;
        }

        public virtual void GetLeaderBoardData(int leaderboardID, string type = "global", int entries = 14)
        {
            Debug.Log("PlatformHandler build does not support: GetLeaderBoardData");
        }

        /// <summary>
        /// This method updates online Achievements
        /// Types currently accepted: killsOrcs, deathsDwarves, lootAcquired, battlesWon and maxShopTier
        /// </summary>
        public virtual void UpdateOnlineStats(string statName, int value)
        {
            // Stats are ignored before Init, so early calls are lost rather than queued.
            if(!Initialized)
            {
                return;
            }

            if(_achievementHandler == null)
            {
                Debug.Log("PlatformHandler build does not support: UpdateOnlineStats, no achievement Handler found");
                return;
            }

            //don't update anything if player is active in Blackmarket
            //if player started in Free Mode they are locked into it until complete restart
            if(MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
            {
                return;
            }

            // Stat names are matched case-sensitively; maxShopTier is compared with the stored
            // value, the others are added to it.
            switch(statName)
            {
                case "killsOrcs":
                    _achievementHandler.AddKillsOrcs(value);
                    break;
                case "deathsDwarves":
                    _achievementHandler.AddDeathsDwarves(value);
                    break;
                case "lootAcquired":
                    _achievementHandler.AddLootAcquired(value);
                    break;
                case "battlesWon":
                    _achievementHandler.AddBattlesWon(value);
                    break;
                case "maxShopTier":
                    _achievementHandler.CompareMaxShopTier(value);
                    break;
                default:
                    Debug.Log("Stat not found: " + statName);
                    break;
            }
        }

        public virtual void UpdateOnlineScore(int score, int leaderboardID, bool live = false)
        {
            Debug.Log("PlatformHandler build does not support: UpdateOnlineScore");
        }

        /// <summary>
        /// The value is only used by ACH_FORGE_GOOD, which checks the smith achievements instead of
        /// unlocking directly.
        /// </summary>
        public virtual void UnlockAchievement(Achievement achievement, int value = 0)
        {
            if(!Initialized)
            {
                return;
            }

            if(_achievementHandler == null)
            {
                Debug.Log("PlatformHandler build does not support: Unlock Achievement, no achievement Handler found");
                return;
            }

            //don't unlock achievements if player is active in Blackmarket
            if(MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
            {
                return;
            }

            if(achievement == Achievement.ACH_FORGE_GOOD)
            {
                _achievementHandler.CheckSmithAchievements(value);
                return;
            }

            _achievementHandler.UnlockAchievement(achievement);
        }

        /// <summary>
        /// Returns true if the game is being run on a steamdeck
        /// </summary>
        public virtual bool RunsOnSteamdeck() { return false; }

        /// <summary>
        /// Returns true while a new build is being downloaded via steam
        /// </summary>
        public virtual bool IsDownloading() { return false; }

        public virtual string GetUserName() { return string.Empty; }

        public virtual string GetUserID() { return string.Empty; }

        public virtual bool IsDlcInstalled(EDlcType dlc) { return false; }

        public virtual void RequestStoreReview()
        {
            Debug.Log("PlatformHandler build does not support: RequestStoreReview");
        }

        public virtual bool IsGamepadTextInputOpen() { return false; }

        /// <summary>
        /// Shows a gamepad / steamDeck text input field to fill in the given TMP input field
        /// Returns true if the platform supports keyboard input via gamepads / steamDeck
        /// </summary>
        public virtual bool ShowGamepadTextInput(TMP_InputField inputField, string description, bool clearTextInField = true) { return false; }

    }
}
