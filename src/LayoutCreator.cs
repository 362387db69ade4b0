/*
 * Builds one result panel per participating dwarf after a battle and applies that battle's outcome
 * to each dwarf. For every dwarf, Awake creates a panel and points it at the dwarf's battle stats.
 * It then handles death, revival and three tracked artifacts, grants exp and level-up gold, and
 * refreshes the panel. Extra entries such as Phoenix Feather, levelUps and the artifact markers
 * are added to the stats before UpdateBattleStats and GetStatIncreaseFromLastBattle read them, so
 * that order must stay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPS.AntiCheat.Field;
using UnityEngine;

public class LayoutCreator : MonoBehaviour
{
    public GameObject dwarfPanelPrefab;
	
    void Awake()
    {
        // Sorts dwarves by Position and keeps the first GetNumParticipatingDwarves; for example,
        // five dwarves with three participating leave the three lowest positions. GetRange throws
        // if that count exceeds the roster size.
        var dwarfsSortedByPosition = MainManager.Instance.playerDwarfs.OrderBy(o => o.Position).ToList().GetRange(0, MainManager.Instance.GetNumParticipatingDwarves());
        bool isGameOver = MainManager.Instance.isGameOver();
        foreach (Dwarf dwarf in dwarfsSortedByPosition)
        {
            var statPanel = Instantiate(dwarfPanelPrefab);
            statPanel.transform.SetParent(transform);
            // SetParent keeps world scale by default, which can change the local scale, so this
            // restores the prefab's own size.
            statPanel.transform.localScale = new Vector3(1, 1, 1);
            var statItem = statPanel.GetComponentInChildren<DwarfItem>();
            statItem.battleStats = MainManager.Instance.battleStats[dwarf.id];

            Item arkenstone = DwarfHelpers.Instance.GetArtifact(dwarf, "Arkenstone");
            Item amuletOfWarding = DwarfHelpers.Instance.GetArtifact(dwarf, "Amulet of Warding");
            Item blackLotusRing = DwarfHelpers.Instance.GetArtifact(dwarf, "Black Lotus Ring");
            if (blackLotusRing != null)
            {
                blackLotusRing.InitChecksum();
            }

            // A fallen dwarf adds one to the online death count, and an equipped Arkenstone loses
            // a tenth of each positive stat it has built up.
            if (dwarf.hasFallen)
            {
                statItem.battleDeath = MainManager.Instance.battleDeaths[dwarf.id];
                MainManager.PlatformHandler.UpdateOnlineStats("deathsDwarves",1);
                //reduce arkenstone effect by 10% (as some stats still get increased by exp from battle)
                if (arkenstone != null)
                {
                    AdjustArkenstoneStatIncrease(arkenstone, .9f);
                }
            }

            // Any exp at all counts as a win here.
            bool wonBattle = MainManager.Instance.totalBattleStats["exp"] > 0;

            // check if phoenix feather has to be removed after battle
            if (!isGameOver)
            {
                // A feather with a remainingUses modifier loses one use per revive and is removed
                // when that reaches 0, so 2 uses last two revives. A feather without that key is
                // removed after one revive.
                if (dwarf.Revive())
                {
                    // Dictionary.Add throws on an existing key, so this and the later Add calls
                    // expect the key to be absent from the stats.
                    statItem.battleStats.Add("Phoenix Feather", 1);
                    Item phoenixFeather = DwarfHelpers.Instance.GetArtifact(dwarf, "Phoenix Feather");

                    if (phoenixFeather.statModifiers.ContainsKey("remainingUses"))
                    {
                        phoenixFeather.statModifiers["remainingUses"]-=1;
                        phoenixFeather.InitChecksum();
                        if (phoenixFeather.statModifiers["remainingUses"] <= 0)
                        {
                            DwarfHelpers.Instance.RemoveItemFromDwarf(dwarf, phoenixFeather);
                        }
                    }
                    else
                    {
                        DwarfHelpers.Instance.RemoveItemFromDwarf(dwarf, phoenixFeather);
                    }
				}

                if (wonBattle)
                {
                    if (blackLotusRing != null)
                    {
                        // The ring is listed only when it gathered essence during this battle.
                        if (blackLotusRing.statModifiers["battleEssence"] > 0)
                        {
                            statItem.battleStats.Add("Black Lotus Ring", 1);
                        }
                    }

                    if (arkenstone != null)
                    {
                        statItem.battleStats.Add("Arkenstone", 1);
                    }
                }
            }

            // Runs after the feather changes and before any exp is granted; a mismatch is logged
            // and reported through CheatDetected.
            if (!dwarf.CompareChecksum())
            {
                Debug.Log("Data manipulation detected for dwarf: " + dwarf.name);
                SaveDataManager.Instance.CheatDetected();
            }
            int numLevelUps = dwarf.GainExpBattle((int)MainManager.Instance.totalBattleStats["exp"]);

            // Handle "Quick Learner" passive and "Beer" ultimate
            if (wonBattle && dwarf.items.ContainsKey("Passive") && dwarf.items["Passive"].title == "Quick Learner")
            {
                // Quick Learner turns each kill into one extra exp for the dwarf and adds the same
                // amount to the beer exp; any level-ups it causes join the battle's count.
                int quickLearnerExp = (int) statItem.battleStats["kills"];
                numLevelUps += dwarf.GainExp(quickLearnerExp);
                MainManager.Instance.AddBeerExp(quickLearnerExp);
            }

            statItem.battleStats.Add("levelUps", numLevelUps);
            GrantGoldFromArtifact(dwarf.items["Artifact1"], dwarf, numLevelUps);
            GrantGoldFromArtifact(dwarf.items["Artifact2"], dwarf, numLevelUps);

            dwarf.UpdateBattleStats(statItem.battleStats);
            // Stat growth is computed from the stats recorded just above, including the levelUps
            // entry.
            dwarf.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarf, statItem.battleStats));

            // Artifact growth applies only to dwarves that won, stayed standing and were not
            // revived.
            if (wonBattle && !dwarf.hasFallen && !dwarf.wasRevived)
            {
                if (arkenstone != null)
                {
                    Dictionary<MainStat, int> statIncrease = GetArkenstoneStatIncrease(dwarf, statItem.battleStats);
                    arkenstone.GrantStatGrowth(statIncrease);
                }

                if (amuletOfWarding != null)
                {
                    Dictionary<string, int> statModifierIncrease =
                        GetWardingStatModifierIncrease(amuletOfWarding, statItem.battleStats);
                    amuletOfWarding.GrantStatModifier(statModifierIncrease);

                    // Dark resistance is derived rather than granted: every other modifier on the
                    // amulet is summed and divided by 20, rounded down, so 25 fire plus 15 ice
                    // gives 2.
                    int sumWardingStats = 0;
                    foreach (KeyValuePair<string, int> kvp in amuletOfWarding.statModifiers)
                    {
                        if (kvp.Key.Contains("resistDark")) continue;
                        sumWardingStats += kvp.Value;
                    }
                    amuletOfWarding.statModifiers["resistDark"] = Mathf.FloorToInt(sumWardingStats/20f);
                }

                if (blackLotusRing != null)
                {
                    // Essence accumulates across battles, and the damage bonus approaches 200 as
                    // it grows: 0 essence gives 0, 1000 gives 100 and 3000 gives 150.
                    blackLotusRing.statModifiers["essence"] += blackLotusRing.statModifiers["battleEssence"];
                    int blackLotusEffectIncrease =
                                    Mathf.CeilToInt(200 * (1 - (1000f / (1000 + blackLotusRing.statModifiers["essence"]))));

                    blackLotusRing.statModifiers["damageIncrease"] = blackLotusEffectIncrease;
                }
            }
            if (blackLotusRing != null)
            {
                // Battle essence is cleared for every ring holder, win or lose, and the checksum
                // is rebuilt after the edits.
                blackLotusRing.statModifiers["battleEssence"] = 0;
                blackLotusRing.InitChecksum();
            }

            statItem.UpdateDwarf(dwarf);
        }
    }

    private Dictionary<string, int> GetWardingStatModifierIncrease(Item amuletOfWarding, Dictionary<string, double> battleStats)
    {
        Dictionary<string, int> wardingStatModifierIncrease = new Dictionary<string, int>();
        if (battleStats.ContainsKey("Amulet of Warding Burning"))
        {
            // Each burning, frozen or shocked counter maps to fire, ice or thunder resistance and
            // is cast to int by truncation; a counter absent from the stats adds no key.
            wardingStatModifierIncrease["resistFire"] = (int)battleStats["Amulet of Warding Burning"];
        }
        if (battleStats.ContainsKey("Amulet of Warding Frozen"))
        {
            wardingStatModifierIncrease["resistIce"] = (int)battleStats["Amulet of Warding Frozen"];
        }
        if (battleStats.ContainsKey("Amulet of Warding Shocked"))
        {
            wardingStatModifierIncrease["resistThunder"] = (int)battleStats["Amulet of Warding Shocked"];
        }
        return wardingStatModifierIncrease;
    }

    private Dictionary<MainStat, int> GetArkenstoneStatIncrease(Dwarf dwarf, Dictionary<string, double> battleStats)
    {
        Dictionary<MainStat, int> statIncrease = new Dictionary<MainStat, int>();
        // if npc at least gave exp
        if (battleStats.Count > 1)
        {
            // When the stats hold more than one entry, a battle without exp or a fallen dwarf gets
            // an empty dictionary, which grants nothing.
            if (MainManager.Instance.totalBattleStats["exp"] == 0 || dwarf.hasFallen)
            {
                return statIncrease;
            }
        }

        // Every attribute starts at 0 so the result covers all of them. Each main attribute of the
        // dwarf then gains 1, or the endless level increase in Endless battles.
        foreach (KeyValuePair<MainStat, string> attributePair in DwarfDatabase.AttributesToShort)
        {
            statIncrease.Add(attributePair.Key, 0);
        }

        foreach (MainStat attribute in dwarf.GetMainAttributes())
        {
            if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                statIncrease[attribute] += (int)MainManager.Instance.levelIncreaseFromEndless;
                continue;
            }

            statIncrease[attribute] += 1;
        }

        return statIncrease;
    }

    private void AdjustArkenstoneStatIncrease(Item arkenstone, float multiplier)
    {
        List<MainStat> statsToAdjust = new List<MainStat>(arkenstone.stats.Keys);
        foreach (MainStat stat in statsToAdjust)
        {
            // Only positive values shrink, rounded up, so 15 with 0.9 becomes 14; zero or negative
            // values stay as they are.
            if (arkenstone.stats[stat] > 0)
            {
                arkenstone.stats[stat] = Mathf.CeilToInt(arkenstone.stats[stat] * multiplier);
            }
        }

        arkenstone.InitChecksum();
    }

    private void GrantGoldFromArtifact(Item item, Dwarf dwarf, int levelUps)
    {
        if (item == null)
        {
            return;
        }
        if (item.specialStats.ContainsKey("lvlUpGoldPerLvl"))
        {
            // Pays once per level gained, using the levels below dwarf.level. If dwarf.level is 7
            // with 2 level-ups and 10 per level, i runs over 5 and 6 for 50 + 60 = 110. With no
            // level-ups, no gold is paid.
            for (var i = dwarf.level - levelUps; i < dwarf.level; i++)
            {
                MainManager.Instance.AddGold(i * item.specialStats["lvlUpGoldPerLvl"]);
            }
        }
    }
}
