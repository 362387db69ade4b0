/*
 * Deploys the fixed list of enemy orcs from MainManager at battle start, plus optional demon
 * groups on demand. Start shuffles the list, records total health and member count on the enemy
 * team, then starts a coroutine that spawns the orcs one by one. Each next spawn waits until 99 or
 * fewer enemies are alive. SpawnOrc places each orc ahead of the player's frontline on one of 50
 * ground heights and schedules its DPS bar. InitializeDemonOrcGroups builds three fixed groups,
 * which DeployRandomDemonOrcGroup later spawns through the same coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Orcs only for now
/// </summary>
public class DeployOrcs : MonoBehaviour
{
    [Header("Refs")]
    public TeamManager playerManager;
    public TeamManager enemyManager;
    public GameObject OrcPrefab;
    public DPSMeter dpsMeter;

    /// <summary>
    /// Number of orcs in the current deployment; SpawnOrc reads it on every spawn to spread ground
    /// heights.
    /// </summary>
    private int _orcAmount = 1;
    private static int MAX_ENEMY_NUMBER = 99;
    private void Start()
    {
        // DeployTrainingDummies spawns this same list as dummies under exactly this condition, so
        // nothing spawns here.
        if(MainManager.Instance.battleType == MainManager.BattleType.Brawl && SaveDataManager.Instance.playerSettings.brawlTargets > 0)
        {
            return;
        }

        // An empty list leaves _orcAmount at 0 and skips everything, including the health and
        // count setup.
        _orcAmount = MainManager.Instance.enemyOrcs.Count;
        if (_orcAmount == 0)
        {
            return;
        }

        System.Random rng = new System.Random();
        // Fisher-Yates shuffle in place, so MainManager's shared list itself is reordered. Each i
        // swaps with a random j from 0 to i inclusive.
        for (int i = MainManager.Instance.enemyOrcs.Count - 1; i > 0; i--)
        {
            int j = rng.Next(0, i + 1);
            Dwarf tmp = MainManager.Instance.enemyOrcs[i];
            MainManager.Instance.enemyOrcs[i] = MainManager.Instance.enemyOrcs[j];
            MainManager.Instance.enemyOrcs[j] = tmp;
        }

        // Health is summed from the data before any orc exists, so the team totals are set ahead
        // of spawning.
        double totalHealth = 0;
        foreach (var orc in MainManager.Instance.enemyOrcs)
        {
            totalHealth += DwarfHelpers.Instance.GetMaxHP(orc, null);
        }

        enemyManager.SetTotalHealth(totalHealth);
        enemyManager.SetMemberCount(_orcAmount);
        StartCoroutine(SpawnEnemiesCoroutine(MainManager.Instance.enemyOrcs));
    }

    private bool CanSpawnNewEnemy()
    {
        return enemyManager.GetNumMembersAlive() <= MAX_ENEMY_NUMBER;
    }

    private IEnumerator SpawnEnemiesCoroutine(List<Dwarf> orcDataList)
    {
        // A 0.1 s delay before the first spawn. Between spawns it waits 0.05 s, then keeps polling
        // until at most 99 enemies are alive.
        yield return new WaitForSeconds(0.1f);
        int counter = 0;
        foreach (var orcData in orcDataList)
        {
            SpawnOrc(orcData, counter);
            counter++;
            do
            {
                yield return new WaitForSeconds(0.05f);
            } while (!CanSpawnNewEnemy());
        }
    }

    private void SpawnOrc(Dwarf orcData, int counter)
    {
        // A missing frontline does not stop the spawn here; x is then measured from 0.
        DwarfCombat frontliner = playerManager.FindFrontline(false);
        float frontlineX = 0;
        if (frontliner != null)
        {
            frontlineX = frontliner.transform.position.x;
        }

        // Heights spread over min(50, _orcAmount) slots. With 10 orcs, counter 9 gives -0.53 - 0.1
        // * 9 / 10 = -0.62. With 100 orcs, counter 75 wraps to 25 and gives -0.58.
        float maxOrcNumber = Mathf.Min(50, _orcAmount);
        int newCounter = counter % 50;
        float startGround = -0.53f;
        float groundShift = 0.1f;
        float cursedGround = startGround - groundShift * newCounter / maxOrcNumber;

        Vector2 position = new Vector2(10 + UnityEngine.Random.Range(0f, 10f) + frontlineX, cursedGround);
        GameObject orc = Instantiate(OrcPrefab, position, Quaternion.identity); // Spawn the prefab
        orc.transform.parent = transform;

        DwarfStats orcStats = orc.GetComponent<DwarfStats>();
        orcStats.SetFromData(orcData);

        orcStats.setGround(cursedGround);

        DwarfOutfitter orcOutfitter = orc.GetComponent<DwarfOutfitter>();
        // Layers run 1 to 50, matching the wrapped slot.
        orcOutfitter.SetDrawingLayer(newCounter + 1);
        orcOutfitter.CreateDwarfFromData(orcData);

        DwarfCombat dwarfCombat = orc.GetComponent<DwarfCombat>();
        StartCoroutine(CreateDPSBarDelayed(orcStats, orcData, dwarfCombat));
    }

    /// <summary>
    /// Registers the orc's DPS bar 0.1 s after the spawn.
    /// </summary>
    private IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        yield return new WaitForSeconds(0.1f); // Wait for 0.1 seconds before calling the method
        dpsMeter.CreateDPSBarOrc(stats, dwarfData, dwarfCombat); // Call the method here
    }


    /// <summary>
    /// Three prepared demon groups. They are null until InitializeDemonOrcGroups runs, which must
    /// happen before DeployRandomDemonOrcGroup.
    /// </summary>
    private List<Dwarf> _demonOrcGroup1;
    private List<Dwarf> _demonOrcGroup2;
    private List<Dwarf> _demonOrcGroup3;

    /// <summary>
    /// Rebuilds the three groups for a level. Each group gets one champion and three batches of
    /// five, 16 orcs in all, and every entry has its loot item cleared.
    /// </summary>
    public void InitializeDemonOrcGroups(int level)
    {
        _demonOrcGroup1 = new List<Dwarf>();
        _demonOrcGroup2 = new List<Dwarf>();
        _demonOrcGroup3 = new List<Dwarf>();

        var champ = EnemyDatabase.Instance.GetChampionOrcForLevel(level, EnemyDatabase.ChampionOrc.TheScourge);
        champ.lootItem = null;
        _demonOrcGroup1.Add(champ);

        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.Barrier);
            rare.lootItem = null;
            _demonOrcGroup1.Add(rare);
        }

        for (int i = 0; i < 5; i++)
        {
            var elite = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(level);
            elite.lootItem = null;
            _demonOrcGroup1.Add(elite);
        }

        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.CommandCharge);
            rare.lootItem = null;
            _demonOrcGroup1.Add(rare);
        }

        champ = EnemyDatabase.Instance.GetChampionOrcForLevel(level, EnemyDatabase.ChampionOrc.TheDragonkeeper);
        champ.lootItem = null;
        _demonOrcGroup2.Add(champ);
        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.Kugelblitz);
            rare.lootItem = null;
            _demonOrcGroup2.Add(rare);
        }

        for (int i = 0; i < 5; i++)
        {
            var elite = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(level);
            elite.lootItem = null;
            _demonOrcGroup2.Add(elite);
        }

        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.Blizzard);
            rare.lootItem = null;
            _demonOrcGroup2.Add(rare);
        }

        champ = EnemyDatabase.Instance.GetChampionOrcForLevel(level, EnemyDatabase.ChampionOrc.TheTempest);
        champ.lootItem = null;
        _demonOrcGroup3.Add(champ);
        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.Shieldwall);
            rare.lootItem = null;
            _demonOrcGroup3.Add(rare);
        }

        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.ChakramThrow);
            rare.lootItem = null;
            _demonOrcGroup3.Add(rare);
        }

        for (int i = 0; i < 5; i++)
        {
            var rare = EnemyDatabase.Instance.GetRareOrcForLevel(level, EnemyDatabase.RareOrc.ChainHeal);
            rare.lootItem = null;
            _demonOrcGroup3.Add(rare);
        }
    }

    /// <summary>
    /// Picks one of the three groups with equal chance and adds its 16 to the team's member total
    /// rather than replacing it. It spawns the group through the same coroutine. Changing
    /// _orcAmount also changes height spreading for any spawns still pending from an earlier run.
    /// </summary>
    public void DeployRandomDemonOrcGroup()
    {
        int randomGroup = UnityEngine.Random.Range(0, 3);
        if (randomGroup == 0)
        {
            _orcAmount = _demonOrcGroup1.Count;
            enemyManager.IncreaseMemberTotalCount(_orcAmount);
            StartCoroutine(SpawnEnemiesCoroutine(_demonOrcGroup1));
        }
        else if (randomGroup == 1)
        {
            _orcAmount = _demonOrcGroup2.Count;
            enemyManager.IncreaseMemberTotalCount(_orcAmount);
            StartCoroutine(SpawnEnemiesCoroutine(_demonOrcGroup2));
        }
        else if (randomGroup == 2)
        {
            _orcAmount = _demonOrcGroup3.Count;
            enemyManager.IncreaseMemberTotalCount(_orcAmount);
            StartCoroutine(SpawnEnemiesCoroutine(_demonOrcGroup3));
        }
    }
}
