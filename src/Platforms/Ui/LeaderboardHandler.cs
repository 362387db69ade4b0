/*
 * Disables its own GameObject in Awake when the player's leaderboards setting is "off". Otherwise
 * OpenLeaderboard defers to the mobile handler's leaderboard, or shows the high-score panel and
 * hides the clan banner.
 */
using Common;
using Platforms.Handler;
using UnityEngine;

namespace Platforms.Ui
{
    public class LeaderboardHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject _highScorePanel, _clanBannerPanel;

        private void Awake()
        {
            if (SaveDataManager.Instance.playerSettings.leaderboards == "off")
            {
                gameObject.SetActive(false);
                return;
            }
        }
        

        public void OpenLeaderboard()
        {
            if(MainManager.PlatformHandler is MobileHandler mobileHandler)
            {
                mobileHandler.ShowLeaderboard();
                return;
            }

            _highScorePanel.SetActive(true);
            _clanBannerPanel.SetActive(false);
        }
    }
}
