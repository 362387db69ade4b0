/*
 * Applies the outcome of the last battle once, when the results screen starts. Brawls and battles
 * with zero "exp" only reset the biome. Other victories pay gems, mythril and loot and advance
 * either the endless level or the raid level. A game over pays half the acquired gems unless the
 * black market is free. Start then fills the result texts and grants hall, formation and feature
 * unlocks through popups built from one prefab. Finally it checks the battle stats for
 * consistency, saves progress and, after a game over or an endless or orc win, saves highscores.
 */
using System;
using System.Collections.Generic;
using Common;
using OPS.AntiCheat.Field;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class UIManager : MonoBehaviour
{
    public GameObject lootLayout;
    public GameObject popoutContainer;
    public GameObject unlockedInfoPrefab;
    public HintPanel hintPanel;
    public TMP_Text gameOverText;
    public TMP_Text battlesText;
    public TMP_Text battleTimeText;
    public GemsIndicator gemsIndicator;
    /// <summary>
    /// Set from DeserterCounter(-1) in the non-brawl branches and left at 0 for brawls. When it is
    /// above 0, UpdateUI shows it instead of battles won.
    /// </summary>
    private int desertedBattles;

    /// <summary>
    /// Filled once in Awake, which Unity runs before Start, so that UpdateUI can look up the three
    /// headings by key.
    /// </summary>
    private Dictionary<LocalizedStrings, string> _localizedStrings = new();

    public enum LocalizedStrings
    {
        BATTLES_WON,
        DESERTED_BATTLES,
        BATTLE_TIME
    }

    void Awake()
    {
        _localizedStrings.Add(LocalizedStrings.BATTLES_WON,
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "BATTLES_WON"));
        _localizedStrings.Add(LocalizedStrings.DESERTED_BATTLES,
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "DESERTED_BATTLES"));
        _localizedStrings.Add(LocalizedStrings.BATTLE_TIME,
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "BATTLE_TIME"));
    }

    // Start is called before the first frame update
    void Start()
    {
        if (MainManager.Instance.isFirstRound)
        {
            MainManager.Instance.isFirstRound = false;
        }

        // These flags decide, after saving, whether SaveHighscores runs and which run type it
        // receives.
        bool isGameOver = false;
        bool endlessRun = false;
        
        // Brawls pay no rewards and touch neither the deserter counter nor the retreat charges.
        if (MainManager.Instance.battleType == MainManager.BattleType.Brawl)
        {
            SoundManager.Instance.PlayRetreatTheme();
            MainManager.Instance.ResetBiome();
        }
        else if (!MainManager.Instance.isGameOver())
        {
            desertedBattles = SaveDataManager.Instance.DeserterCounter(-1);
            MainManager.Instance.IncreaseRetreatCharges(1);
            // A battle whose "exp" total is zero is handled like a retreat: no rewards and no
            // level change.
            if (MainManager.Instance.totalBattleStats["exp"] == 0)
            {
                SoundManager.Instance.PlayRetreatTheme();
                MainManager.Instance.ResetBiome();
            }
            else
            {
                MainManager.Instance.RerollCardRandomStates();
                MainManager.Instance.battleRerolls = 0;
                SoundManager.Instance.PlayVictoryTheme();

                // Orc and endless victories advance the level here and post the score as a live
                // highscore; raids go to the branch below.
                if (MainManager.Instance.battleType == MainManager.BattleType.Endless ||
                    MainManager.Instance.battleType == MainManager.BattleType.Orc)
                {
                    // This call also raises the level, so the stat check later in Start has to
                    // work back to the level before the battle.
                    UpdateSteamStatsAndAchievements();
                    isGameOver = true;
                    endlessRun = true;
                }
                else
                {
                    // Raid wins count one battle and raise the raid level before the achievement
                    // and Conquest V checks read it. The regular level rises only on Conquest V
                    // levels.
                    MainManager.PlatformHandler.UpdateOnlineStats("battlesWon", 1);
                    MainManager.Instance.IncreaseRaidLevel();
                    CheckConquestVChallenge(true);
                    CheckRaidSteamAchievements();
                    if (MainManager.Instance.IsConquestVLevel())
                    {
                        MainManager.Instance.IncreaseLevel();
                    }
                }

                SaveDataManager.Instance.GrantGemsAfterBattle();
                
                foreach (var mythrilType in MainManager.Instance.lootMythril)
                {
                    // Adds each looted mythril amount to the stored amount of the same type.
                    MainManager.Instance.mythrilAmount[mythrilType.Key] += mythrilType.Value;
                }
                MainManager.Instance.AddLootToInventory();
            }
        }
        else
        {
            desertedBattles = SaveDataManager.Instance.DeserterCounter(-1);
            MainManager.Instance.IncreaseRetreatCharges(1);
            MainManager.Instance.gameHasStarted = false;
            SoundManager.Instance.PlayRetreatTheme();
            isGameOver = true;
            if (MainManager.Instance.blackMarketMode != MainManager.BlackMarketMode.Free)
            {
                // Half of the total acquired gems, rounded down: 45 gems grant 22.
                int gemAmount = Mathf.FloorToInt(MainManager.Instance.GetTotalAcquiredGems() / 2f);
                SaveDataManager.Instance.GrantGems(gemAmount);
            }
        }

        gemsIndicator.InitializeGemsIndicator();
        
        UpdateUI();
        CheckNewHallUnlocked();
        // When GetAvailableRaid returns a negative value after a demon raid, the game-won popup is
        // added alongside any unlock popups.
        if (MainManager.Instance.GetAvailableRaid() < 0 && MainManager.Instance.battleType == MainManager.BattleType.RaidDemon)
        {
            ShowGameWonInfo();
        }

        // A failed check only reports to CheatDetected; progress is still saved below.
        if (!CheckStatConsistency())
        {
            SaveDataManager.Instance.CheatDetected();
        }
        
        // The cast drops the fraction, so 125.9 seconds are added as 125.
        SaveDataManager.Instance.AddTotalBattleTime((int)MainManager.Instance.lastBattleTime);
        
        // Progress is saved first; highscores follow only when isGameOver was set.
        SaveDataManager.Instance.SaveProgress(true);
        if (isGameOver)
        {
            SaveDataManager.Instance.SaveHighscores(endlessRun);
        }
        
        hintPanel.Init();
    }

    /// <summary>
    /// Checks if the battle stats are consistent to identify cheating.
    /// </summary>
    /// <returns>True if the stats are consistent, false if they are inconsistent.</returns>
    private bool CheckStatConsistency()
    {
        // Only orc and endless battles get the time and health checks; every mode gets the
        // damage check.
        if (MainManager.Instance.battleType is MainManager.BattleType.Endless or MainManager.BattleType.Orc)
        {
            // Each "exp" point needs at least 0.05 seconds of battle. For example, 1000 points
            // need 50 seconds, so a 40-second battle fails.
            if (0.05f * MainManager.Instance.totalBattleStats["exp"] > MainManager.Instance.lastBattleTime)
            {
                Debug.LogWarning("Stat consistency check failed: Total spawn time is greater than battle time.");
                Debug.LogWarning("Total spawn time: " + 0.05f * MainManager.Instance.totalBattleStats["exp"] + ", Battle time: " +
                                 MainManager.Instance.lastBattleTime);
                return false; 
            }

            // Start has already raised the level, so the level before the battle is one less, or
            // less by levelIncreaseFromEndless when that exceeds 1. Level 12 with an increase of 3
            // gives 9.
            int levelBeforeBattle = (int)(MainManager.Instance.level - 1);
            if (MainManager.Instance.levelIncreaseFromEndless > 1)
            {
                levelBeforeBattle = (int)(MainManager.Instance.level - MainManager.Instance.levelIncreaseFromEndless);
            }
            
            // Expected minimum total orc health is exp × 10 × the minimum base stamina at that
            // level; 100 exp at a minimum of 5 expects 5000.
            double minStaminaPerOrc = MainManager.Instance.totalBattleStats["exp"] * 10d *
                                      EnemyDatabase.Instance.GetMinOrcBaseStaminaForLevel(levelBeforeBattle);
            if (MainManager.Instance.totalBattleStats["totalOrcHealth"] < minStaminaPerOrc)
            {
                Debug.LogWarning("Stat consistency check failed: Estimated total orc health is less than expected based on number of orcs defeated.");
                Debug.LogWarning("Estimated total orc health: " + MainManager.Instance.totalBattleStats["totalOrcHealth"] +
                                 ", Expected minimum total orc health: " + minStaminaPerOrc);
                return false; 
            }
        }

        // Damage dealt must reach 95% of the estimated total orc health, so 10000 health needs at
        // least 9500 damage.
        if (MainManager.Instance.totalBattleStats["damageDealt"] < 
            MainManager.Instance.totalBattleStats["totalOrcHealth"] * 0.95)
        {
            Debug.LogWarning("Stat consistency check failed: Total damage dealt is less than estimated total orc health.");
            Debug.LogWarning("Total damage dealt: " + MainManager.Instance.totalBattleStats["damageDealt"] +
                             ", Estimated total orc health: " + MainManager.Instance.totalBattleStats["totalOrcHealth"]);
            return false;
        }
        
        return true;
    }

    private void CheckRaidSteamAchievements()
    {
        // Reads raidLevel after Start's IncreaseRaidLevel, so each check fires for the raid just
        // cleared. Raids 1 to 3 check for a single-profession clan, and raid 1 also requests a
        // store review.
        if (MainManager.Instance.raidLevel == 1 || MainManager.Instance.raidLevel == 2 || MainManager.Instance.raidLevel == 3)
        {
            if (MainManager.Instance.raidLevel == 1)
            {
                MainManager.PlatformHandler.RequestStoreReview();
            }
            
            if (ClanHelpers.HasSingleProfession(MainManager.Instance.playerDwarfs))
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_ONE_TRICK_PONY);
            }

            if (MainManager.Instance.raidLevel == 3)
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_TROLLS_CLEAR);
            }
        }
        if (MainManager.Instance.raidLevel == 6)
        {
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_SPIDERS_CLEAR);
        }
        if (MainManager.Instance.raidLevel == 10)
        {
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_FORGE_DEMON_CLEAR);
        }
        // Raids 7 to 9 reward clearing with no invested rune points, with no advanced profession,
        // or at shop tier 1.
        if (MainManager.Instance.raidLevel == 7 || MainManager.Instance.raidLevel == 8 || MainManager.Instance.raidLevel == 9)
        {
            if (RuneCircleManager.Instance.investedRunePoints == 0)
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_ROGUELIKE);
            }
                
            if (!ClanHelpers.HasAdvancedProfession(MainManager.Instance.playerDwarfs))
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_BASIC_DRAGON_SLAYERS);
            }

            if (MainManager.Instance.shopTier == 1)
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_WARRIORS_NOT_TRADERS);
            }

            if (MainManager.Instance.raidLevel == 9)
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_DRAGONS_CLEAR);
            }
        }
    }

    private void UpdateSteamStatsAndAchievements()
    {
        // Orc-mode achievements compare the level before IncreaseLevel runs. Level 100 also
        // unlocks two achievements whose stored achievement stat is still 0.
        if (MainManager.Instance.battleType == MainManager.BattleType.Orc)
        {
            if(MainManager.Instance.level == 50)
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_VICTORIOUS_I);
            else if (MainManager.Instance.level == 100)
            {
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_VICTORIOUS_II);
                if (SaveDataManager.Instance.GetAchievementStat(Achievement.ACH_ELITE_DWARVES) == 0)
                    MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_ELITE_DWARVES);
                if (SaveDataManager.Instance.GetAchievementStat(Achievement.ACH_NO_SHOPPING) == 0)
                    MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_NO_SHOPPING);
            }
                
            if(MainManager.Instance.level == 150)
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_VICTORIOUS_III);
            if(MainManager.Instance.level == 200)
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_VICTORIOUS_IV);
            if(MainManager.Instance.level == 300)
                MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_VICTORIOUS_V);
        }
        // Reports the actual level gain, which can exceed 1: going from 40 to 43 adds 3 battles
        // won. Orc kills are the "exp" total truncated to an int.
        ProtectedInt32 oldEndlessLevel = MainManager.Instance.level;
        MainManager.Instance.IncreaseLevel();
        ProtectedInt32 levelIncrease = MainManager.Instance.level - oldEndlessLevel;
        MainManager.PlatformHandler.UpdateOnlineStats("battlesWon", levelIncrease);
        MainManager.PlatformHandler.UpdateOnlineStats("killsOrcs", (int)MainManager.Instance.totalBattleStats["exp"]);
    }

    private void CheckIceWyvernChallenge()
    {
        // Posts a seasonal score only for raid 8, with a non-free black market, the current
        // season, death mode, a non-Eternal battle mode and the same user who started the clan.
        if (MainManager.Instance.raidLevel != 8)
        {
            return;
        }
        if(MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
        {
            return;
        }

        if (MainManager.Instance.season != MainManager.SEASON)
        {
            Debug.Log("Wrong season for challenge: " + MainManager.Instance.season);
            return;
        }
        if(SaveDataManager.Instance.GetModeForClan() != "Death")
        {
            Debug.Log("Wrong mode for challenge: " + SaveDataManager.Instance.GetModeForClan());
            return;
        }
        if(MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
        {
            Debug.Log("Wrong battle mode for challenge: " + MainManager.Instance.battleMode);
            return;
        }
        if(MainManager.Instance.steamUserName != MainManager.PlatformHandler.GetUserID())
        {
            Debug.Log("Highscore not recorded: Not the same user who started the clan.");
            return;
        }
        
        Debug.Log("Entering season challenge leaderboard");
        
        // The score is 1000 per won battle plus the whole seconds of the last battle: level 21
        // with 95.7 seconds gives 20095.
        int score = 1000 * (MainManager.Instance.level - 1);
        score += Mathf.FloorToInt(MainManager.Instance.lastBattleTime);

        MainManager.PlatformHandler.UpdateOnlineScore(score, 6, false);
    }
    
    private void CheckConquestVChallenge(bool alive)
    {
        // Applies only to a Conquest V run at raid 10 of season 5, in death mode and conquest
        // battle mode, whose score passes IsHighscoreValid. The alive flag is passed through to
        // the leaderboard call.
        if(!MainManager.Instance.IsConquestVRun())
            return;

        if (MainManager.Instance.raidLevel != 10)
        {
            return;
        }
        if (MainManager.Instance.season != 5)
        {
            return;
        }
        if(SaveDataManager.Instance.GetModeForClan() != "Death")
        {
            return;
        }
        if(MainManager.Instance.battleMode != MainManager.BattleMode.Conquest)
        {
            return;
        }
        
        ProtectedInt32 totalBattles = MainManager.Instance.level - 1;
        if(!SaveDataManager.Instance.IsHighscoreValid(totalBattles))
        {
            Debug.Log("Highscore not recorded: Score did not pass validation checks.");
            return;
        }
        
        Debug.Log("Entering season challenge leaderboard");
        
        // Same formula as above: 30 battles and 12.4 seconds give 30012.
        int score = 1000 * totalBattles;
        score += Mathf.FloorToInt(MainManager.Instance.lastBattleTime);

        MainManager.PlatformHandler.UpdateOnlineScore(score, 6, alive);
    }

    private void CheckNewHallUnlocked()
    {
        List<string> unlockedHalls = SaveDataManager.Instance.globalData.unlockedHalls;
        Dictionary<string, int> availableHalls = new Dictionary<string, int>();

        
        // Each hall becomes available at a battles-won threshold and grants that many gems. For
        // example, 35 battles won make runes, forge and storage available. The "formation" entry
        // appears whenever any formation exists.
        if (CheckNewFormationUnlocked())
            availableHalls.Add("formation", 20);
        int battlesWon = (int)(MainManager.Instance.level - 1);
        if (battlesWon >= 10)
            availableHalls.Add("runes", 10);
        if (battlesWon >= 20)
            availableHalls.Add("forge", 20);
        if (battlesWon >= 30)
            availableHalls.Add("storage", 30);
        if (battlesWon >= 40) 
            availableHalls.Add("tavern", 40);
        if (battlesWon >= 50)
            availableHalls.Add("raid", 50);

        foreach (KeyValuePair<string, int> hallPair in availableHalls)
        {
            // Halls already in unlockedHalls are skipped, so each popup and reward appears once
            // per save.
            if (!unlockedHalls.Contains(hallPair.Key))
            {
                ShowUnlockedHallInfo(hallPair.Key, hallPair.Value);
                SaveDataManager.Instance.globalData.unlockedHalls.Add(hallPair.Key);
            }
        }

        
        // Runs with a free black market still get hall unlocks but neither feature unlock.
        if(MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
            return;
        
        // BLACK_MARKET_FREE needs 150 battles won, and ETERNAL_MODE needs any cleared raid; each
        // pays 100 gems once.
        if (!SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("BLACK_MARKET_FREE") &&
            battlesWon >= 150)
        {
            SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("BLACK_MARKET_FREE");
            ShowUnlockedFunctionalityInfo("BLACK_MARKET_FREE", 100);
        }
        if (MainManager.Instance.raidLevel>=1 &&
            !SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ETERNAL_MODE"))
        {
            SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("ETERNAL_MODE");
            ShowUnlockedFunctionalityInfo("ETERNAL_MODE", 100);
        }
    }

    private bool CheckNewFormationUnlocked()
    {
        List<ClanHelpers.Formation> unlockedFormations = SaveDataManager.Instance.globalData.unlockedFormations;
        Dictionary<ClanHelpers.Formation, int> availableFormations = ClanHelpers.GetFormations();
        // Visits every formation from GetFormations. After a battle with nonzero "exp", it tracks
        // a Strategy quest for each formation, counting the endless level increase when that is
        // above 1. It then unlocks any formation not yet saved, with a 30-gem popup.
        foreach (KeyValuePair<ClanHelpers.Formation, int> formationPair in availableFormations)
        {
            if (MainManager.Instance.totalBattleStats["exp"] > 0)
            {
                int levelIncrease = 1;
                if (MainManager.Instance.levelIncreaseFromEndless > 1)
                {
                    levelIncrease = MainManager.Instance.levelIncreaseFromEndless;
                }

                QuestManager.Instance.TrackQuest(Quest.QuestType.Strategy, formationPair.Key.ToString(), levelIncrease);
            }
            if (!unlockedFormations.Contains(formationPair.Key))
            {
                ShowUnlockedFormationInfo(formationPair.Key, 30);
                SaveDataManager.Instance.globalData.unlockedFormations.Add(formationPair.Key);
            }
        }
        // True whenever the formation list is non-empty, not only when something new was unlocked.
        return availableFormations.Count > 0;
    }

    private void ShowUnlockedFormationInfo(ClanHelpers.Formation formation, int gemReward)
    {
        SaveDataManager.Instance.GrantGems(gemReward);
        var uiPopup = Instantiate(unlockedInfoPrefab);
        uiPopup.transform.SetParent(popoutContainer.transform);
        // SetParent keeps the world transform, so the scale is reset to 1 in the container's
        // space.
        uiPopup.transform.localScale = new Vector3(1, 1, 1);
        var unlockedInfoScript = uiPopup.GetComponentInChildren<UnlockedInfoScript>();
        unlockedInfoScript.ShowFormationUnlockedText(formation, gemReward);
    }
    
    private void ShowUnlockedHallInfo(string hallName, int gemReward)
    {
        SaveDataManager.Instance.GrantGems(gemReward);
        var uiPopup = Instantiate(unlockedInfoPrefab);
        uiPopup.transform.SetParent(popoutContainer.transform);
        uiPopup.transform.localScale = new Vector3(1, 1, 1);
        var unlockedInfoScript = uiPopup.GetComponentInChildren<UnlockedInfoScript>();
        unlockedInfoScript.ShowHallUnlockedText(hallName, gemReward);
    }
    
    private void ShowUnlockedFunctionalityInfo(string functionalityName, int gemReward)
    {
        SaveDataManager.Instance.GrantGems(gemReward);
        var uiPopup = Instantiate(unlockedInfoPrefab);
        uiPopup.transform.SetParent(popoutContainer.transform);
        uiPopup.transform.localScale = new Vector3(1, 1, 1);
        var unlockedInfoScript = uiPopup.GetComponentInChildren<UnlockedInfoScript>();
        unlockedInfoScript.ShowFunctionalityUnlockedText(functionalityName, gemReward);
    }
    
    private void ShowGameWonInfo()
    {
        // Unlike the other popups, this one grants no gems.
        var uiPopup = Instantiate(unlockedInfoPrefab);
        uiPopup.transform.SetParent(popoutContainer.transform);
        uiPopup.transform.localScale = new Vector3(1, 1, 1);
        var unlockedInfoScript = uiPopup.GetComponentInChildren<UnlockedInfoScript>();
        unlockedInfoScript.ShowGameWonText();
    }
    
    public void UpdateUI()
    {
        // Battle time splits into whole minutes and zero-padded seconds, so 125.7 seconds show as
        // 2:05.
        int minutes = Mathf.FloorToInt(MainManager.Instance.lastBattleTime / 60);
        int seconds = Mathf.FloorToInt(MainManager.Instance.lastBattleTime) % 60;

        string timeDisplay = "<size=75%>"
                             + _localizedStrings[LocalizedStrings.BATTLE_TIME] +
                             "</size>"
                             + "\n<color=green>{0}:{1}</color>";
        battleTimeText.text = String.Format(timeDisplay,
            minutes, seconds.ToString("00"));
        
        // On game over the loot layout is hidden and the game-over text is shown.
        if (MainManager.Instance.isGameOver())
        {
            lootLayout.SetActive(false);
            gameOverText.enabled = true;
        }
        else
        {
            gameOverText.enabled = false;
        }
        
        // Deserted battles, shown in red, replace the battles-won count, which is level minus one,
        // shown in green.
        if(desertedBattles > 0)
        {
            string desertedDisplay = "<size=75%>"
                                  + _localizedStrings[LocalizedStrings.DESERTED_BATTLES] +
                                  "</size>"
                                  + "\n<color=red>{0}</color>";
        
            battlesText.text = String.Format(desertedDisplay, desertedBattles);
        }
        else
        {
            int battlesWon = (int)(MainManager.Instance.level - 1);

            string battlesWonDisplay = "<size=75%>"
                                 + _localizedStrings[LocalizedStrings.BATTLES_WON] +
                                 "</size>"
                                 + "\n<color=green>{0}</color>";
            battlesText.text = String.Format(battlesWonDisplay, battlesWon);
        }
    }
}
