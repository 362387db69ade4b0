/*
 * Test component that drives the current platform handler. Its public methods open the mobile
 * achievement and leaderboard screens, unlock a random achievement, or add one dwarf death. Update
 * shows the dwarf death count each frame while an achievement handler exists.
 */
using System;
using System.Collections.Generic;
using Common;
using Platforms.Handler;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Mobile
{
    public class ServicesTests : MonoBehaviour
    {
        [SerializeField] private TMP_Text _killsText;
        
        private List<Achievement> unlockableList = new List<Achievement>
        {
            Achievement.ACH_ARKENSTONE,
            Achievement.ACH_JACKPOT,
            Achievement.ACH_NO_SHOPPING,
            Achievement.ACH_PACIFIST,
            Achievement.ACH_WARRIORS_NOT_TRADERS
        };

        private void Update()
        {
            if (MainManager.PlatformHandler.AchievementHandler == null)
            {
                return;
            }

            _killsText.text = MainManager.PlatformHandler.AchievementHandler.DeathsDwarves.ToString();
        }

        /// <summary>
        /// The as cast yields null on non-mobile handlers, so the call is then skipped.
        /// </summary>
        public void ShowAchievements()
        {
            (MainManager.PlatformHandler as MobileHandler)?.SignInOrShowAchievements();
        }

        public void ShowLeaderboard()
        {
            (MainManager.PlatformHandler as MobileHandler)?.ShowLeaderboard();
        }

        public void UnlockRandomAchievement()
        {
            // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
            // Count minus 1 and picks one of the five entries.
            MainManager.PlatformHandler.UnlockAchievement(unlockableList[UnityEngine.Random.Range(0, unlockableList.Count)]);
        }

        public void KillDwarf()
        {
            // This goes through the base checks: nothing is added before Init, without an
            // achievement handler, or in Free black-market mode.
            MainManager.PlatformHandler.UpdateOnlineStats("deathsDwarves", 1);
        }
    }
}
