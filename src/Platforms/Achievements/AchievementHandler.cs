/*
 * Keeps lifetime stat counters together with their thresholds and achievement ids, leaving loading
 * and unlocking to derived platform handlers through the two abstract methods. The Add methods
 * accumulate counters and set m_bStoreStats, while CompareMaxShopTier only ever raises its value.
 * Forge achievements are unlocked from a quality value. GrantReward turns an achievement, given as
 * an enum or a name, into a gem payout through SaveDataManager.
 */
using System;
using UnityEngine;

namespace Platforms.Achievements
{
    public abstract class AchievementHandler : MonoBehaviour
    {
        /// <summary>
        /// Counters are writable by derived classes and read-only from outside through the
        /// properties below.
        /// </summary>
        protected int _killsOrcs;
        protected int _deathsDwarves;
        protected int _lootAcquired;
        protected int _battlesWon;
        protected int _maxShopTier;
        public int KillsOrcs => _killsOrcs;
        public int DeathsDwarves => _deathsDwarves;
        public int LootAcquired => _lootAcquired;
        public int BattlesWon => _battlesWon;
        public int MaxShopTier => _maxShopTier;
        
        /// <summary>
        /// Set by every stat change in this class and never cleared or read here.
        /// </summary>
        protected bool m_bStoreStats;
        
        /// <summary>
        /// Goal arrays are public instance fields with five ascending thresholds each; the static
        /// achievement arrays below list five ids each in the same ascending order.
        /// </summary>
        public int[] OrcKillAchievementGoals = { 10, 100, 500, 1000, 10000 };
        public int[] DeathDwarvesAchievementGoals = { 1, 10, 50, 100, 500 };
        public int[] LootAcquiredAchievementGoals = { 5, 20, 100, 500, 1000 };
        public int[] BattlesWonAchievementGoals = { 10, 50, 100, 500, 1000 };
        public int[] MaxShopTierAchievementGoals = { 2, 5, 10, 15, 20 };

        public static Achievement[] OrcKillAchievements =
        {
            Achievement.ACH_KILLS_ORCS_10,
            Achievement.ACH_KILLS_ORCS_100,
            Achievement.ACH_KILLS_ORCS_500,
            Achievement.ACH_KILLS_ORCS_1000,
            Achievement.ACH_KILLS_ORCS_10000
        };
        
        public static Achievement[] DeathDwarvesAchievements =
        {
            Achievement.ACH_DEATHS_DWARVES_1,
            Achievement.ACH_DEATHS_DWARVES_10,
            Achievement.ACH_DEATHS_DWARVES_50,
            Achievement.ACH_DEATHS_DWARVES_100,
            Achievement.ACH_DEATHS_DWARVES_500
        };
        
        public static Achievement[] LootAcquiredAchievements =
        {
            Achievement.ACH_LOOT_5,
            Achievement.ACH_LOOT_20,
            Achievement.ACH_LOOT_100,
            Achievement.ACH_LOOT_500,
            Achievement.ACH_LOOT_1000
        };
        
        public static Achievement[] BattlesWonAchievements =
        {
            Achievement.ACH_BATTLES_WON_10,
            Achievement.ACH_BATTLES_WON_50,
            Achievement.ACH_BATTLES_WON_100,
            Achievement.ACH_BATTLES_WON_500,
            Achievement.ACH_BATTLES_WON_1000
        };
        
        public static Achievement[] MaxShopTierAchievements =
        {
            Achievement.ACH_SHOP_TIER_2,
            Achievement.ACH_SHOP_TIER_5,
            Achievement.ACH_SHOP_TIER_10,
            Achievement.ACH_SHOP_TIER_15,
            Achievement.ACH_SHOP_TIER_20
        };
        
        public abstract void FetchPersistentStats();

        /// <summary>
        /// CheckSmithAchievements passes its result straight to this, so every forge unlock goes
        /// through the derived implementation.
        /// </summary>
        public abstract void UnlockAchievement(Achievement achievement);
        
        
        /// <summary>
        /// Adds without any bounds check, so a negative argument lowers the counter, and the flag
        /// is set even for zero.
        /// </summary>
        public virtual void AddKillsOrcs(int orcKills)
        {
            _killsOrcs += orcKills;
            m_bStoreStats = true;
        }

        public virtual void AddDeathsDwarves(int dwarfDeaths)
        {
            _deathsDwarves += dwarfDeaths;
            m_bStoreStats = true;
        }

        public virtual void AddLootAcquired(int acquiredLoot)
        {
            _lootAcquired += acquiredLoot;
            m_bStoreStats = true;
        }

        public virtual void AddBattlesWon(int wonBattles)
        {
            _battlesWon += wonBattles;
            m_bStoreStats = true;
        }

        public virtual void CompareMaxShopTier(int maxShopTier)
        {
            // Keeps the maximum: with 5 stored, passing 3 or 5 changes nothing and leaves the flag
            // alone, while passing 7 stores 7 and sets it.
            if (_maxShopTier >= maxShopTier)
                return;
            
            _maxShopTier = maxShopTier;
            m_bStoreStats = true;
        }

        public void CheckSmithAchievements(int value)
        {
            // Values 2 to 5 map to rare through mythic; any other value, including 0, 1 or 6,
            // unlocks the good tier.
            var newAchievement = value switch
            {
                2 => Achievement.ACH_FORGE_RARE,
                3 => Achievement.ACH_FORGE_EPIC,
                4 => Achievement.ACH_FORGE_LEGENDARY,
                5 => Achievement.ACH_FORGE_MYTHIC,
                _ => Achievement.ACH_FORGE_GOOD,
            };
            
            UnlockAchievement(newAchievement);
        }
        
        public void GrantReward(string achievementName)
        {
            // Enum.TryParse is case sensitive here, and a numeric string also parses, even one
            // naming no member, which then reaches the default case below.
            if (Enum.TryParse(achievementName, out Achievement result))
            {
                GrantReward(result);
            }
            else
            {
                Debug.LogWarning($"Couldn't parse {achievementName}");
            }
        }
        
        public void GrantReward(Achievement achievement)
        {
            // Only grants gems; unlocking happens elsewhere. The listed tiers pay 5, 10, 20 and 50
            // gems, and every achievement not listed, such as ACH_KILLS_ORCS_10000 or
            // ACH_FORGE_MYTHIC, falls to the default of 100.
            switch (achievement)
            {
                case Achievement.ACH_KILLS_ORCS_10:
                case Achievement.ACH_FORGE_GOOD:
                case Achievement.ACH_SHOP_TIER_2:
                case Achievement.ACH_BATTLES_WON_10:
                case Achievement.ACH_LOOT_5:
                case Achievement.ACH_DEATHS_DWARVES_1:
                case Achievement.ACH_VICTORIOUS_I:
                case Achievement.ACH_NURSING_HOME:
                case Achievement.ACH_GROWTH:
                case Achievement.ACH_HARD_TRAINING_I:
                    SaveDataManager.Instance.GrantGems(5);
                    break;
                case Achievement.ACH_KILLS_ORCS_100:
                case Achievement.ACH_FORGE_RARE:
                case Achievement.ACH_SHOP_TIER_5:
                case Achievement.ACH_BATTLES_WON_50:
                case Achievement.ACH_LOOT_20:
                case Achievement.ACH_DEATHS_DWARVES_10:
                case Achievement.ACH_VICTORIOUS_II:
                case Achievement.ACH_TROLLS_CLEAR:
                case Achievement.ACH_HARD_TRAINING_II:
                case Achievement.ACH_TREASURE_HUNTER:
                    SaveDataManager.Instance.GrantGems(10);
                    break;
                case Achievement.ACH_KILLS_ORCS_500:
                case Achievement.ACH_FORGE_EPIC:
                case Achievement.ACH_SHOP_TIER_10:
                case Achievement.ACH_BATTLES_WON_100:
                case Achievement.ACH_LOOT_100:
                case Achievement.ACH_DEATHS_DWARVES_50:
                case Achievement.ACH_ONE_TRICK_PONY:
                case Achievement.ACH_VICTORIOUS_III:
                case Achievement.ACH_NO_SHOPPING:
                case Achievement.ACH_JACKPOT:
                case Achievement.ACH_HARD_TRAINING_III:
                case Achievement.ACH_CHAMPION:
                case Achievement.ACH_SPIDERS_CLEAR:
                    SaveDataManager.Instance.GrantGems(20);
                    break;
                case Achievement.ACH_KILLS_ORCS_1000:
                case Achievement.ACH_FORGE_LEGENDARY:
                case Achievement.ACH_SHOP_TIER_15:
                case Achievement.ACH_BATTLES_WON_500:
                case Achievement.ACH_LOOT_500:
                case Achievement.ACH_DEATHS_DWARVES_100:
                case Achievement.ACH_ELITE_DWARVES:
                case Achievement.ACH_WARRIORS_NOT_TRADERS:
                case Achievement.ACH_VICTORIOUS_IV:
                case Achievement.ACH_DRAGONS_CLEAR:
                case Achievement.ACH_PACIFIST:
                case Achievement.ACH_HARD_TRAINING_IV:
                    SaveDataManager.Instance.GrantGems(50);
                    break;
                default:
                    // Covers the top threshold of each counter series, any other unlisted member
                    // and undefined values.
                    SaveDataManager.Instance.GrantGems(100);
                    break;
            }
        }
    }
}
