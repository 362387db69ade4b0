/*
 * Runs the endless battle mode. It spawns a steady stream of enemies near the player's frontline
 * and raises a level counter as the enemy team manager records experience. Awake sets the level
 * threshold and the rune-scaled rare chances. Each Update then checks whether experience since the
 * last level passes that threshold, and either levels up or signals the battle manager, before
 * calling UpdateEnemySpawn. CalculateSpawnAmounts counts special spawns (trolls, assassins,
 * reapers, warlocks) into fields, and SpawnEnemy drains them one per spawn before drawing ordinary
 * or rare orcs. SpawnOrc and SpawnTroll place the instance, load its data and register a DPS bar
 * after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeployEternal : MonoBehaviour
{
    /// <summary>
    /// Spawning is allowed while at most this many enemies are alive, so up to 100 can be on the
    /// field. It also caps _minEnemiesAlive at 100, and the coroutine's regular squad size at 99.
    /// </summary>
    private static int MAX_ENEMY_NUMBER = 99;
    /// <summary>
    /// Base champion chance per regular spawn, 0.1%; Awake scales it by a rune stat.
    /// </summary>
    private static float CHAMPION_SPAWN_CHANCE_BASE = 0.001f;
    /// <summary>
    /// Base rare chance per regular spawn, 2%. A roll under it yields a rare orc, or a champion if
    /// the roll is also under the champion chance.
    /// </summary>
    private static float CHIEFTAIN_SPAWN_CHANCE_BASE = 0.02f;

    /// <summary>
    /// These three shape the stat multiplier for orcs spawned beyond x = 1000: scale = 1 + 30 *
    /// (distance beyond 1000 / 30000)^1.5, worked through in SpawnOrc.
    /// </summary>
    private const float PIVOT_DISTANCE = 30000f;
    private const float PIVOT_MULTIPLIER = 30f;
    private const float SCALING_EXPONENT = 1.5f;

    /// <summary>
    /// While more than this many enemies are alive, the pause between waves is honoured; at or
    /// below it, spawning resumes early. It is recomputed on every level.
    /// </summary>
    private int _minEnemiesAlive = 1;
    public GameObject orcPrefab; // Assign prefab through the Inspector
    public GameObject trollPrefab; // Assign prefab through the Inspector
    public TeamManager playerManager;
    public TeamManager enemyManager;
    public DPSMeter dpsMeter;

    /// <summary>
    /// Arms the level-up test in Update. It is cleared once the test fires and set again by
    /// CheckLevelUp, so each threshold crossing is handled once.
    /// </summary>
    private bool _checkLevelUp = true;

    /// <summary>
    /// Time.time until which a new wave is held back after the previous wave finished.
    /// </summary>
    private float _deployTimer;
    /// <summary>
    /// _enemyCounter counts every placed orc or troll and cycles ground height and drawing layer
    /// through 50 slots.
    /// </summary>
    private int _enemyCounter, _currentLevel;

    private int _startOrcExpCounter;
    /// <summary>
    /// _orcsForNextBattle is both the experience threshold and the wave size. _lastTrollLevel and
    /// _lastEliteLevel stop troll and elite groups from being granted twice for the same level.
    /// </summary>
    private int _orcsForNextBattle, _lastEliteLevel, _lastTrollLevel;
    private bool _isFirstSpawn = true;

    // Enemy totals
    private int _expCounter;

    /// <summary>
    /// Final per-spawn chances after rune scaling; SpawnEnemy compares both against one shared
    /// random roll.
    /// </summary>
    private float _championSpawnChance;
    private float _chieftainSpawnChance;
    private float _enemySpawnTimer;
    /// <summary>
    /// Pending special spawns. CalculateSpawnAmounts fills them and SpawnEnemy decrements them one
    /// at a time, in the order trolls, assassins, reapers, warlocks.
    /// </summary>
    private int _trollAmount, _assassinAmount, _warlockAmount, _reaperAmount;
    /// <summary>
    /// Spawns since the last two-second break; reaching 100 starts a break.
    /// </summary>
    private int _enemiesSpawned;
    /// <summary>
    /// Spawns in the current wave; the wave ends when this reaches _orcsForNextBattle.
    /// </summary>
    private int _enemiesSpawnedInWave;
    /// <summary>
    /// Number of breaks taken. Every 100 breaks (10,000 spawns) triggers an asset unload.
    /// </summary>
    private int _breakCounter;

    private void Awake()
    {
        // Outside endless battles the component disables itself before any setup, so Unity never
        // calls its Update.
        if (MainManager.Instance.battleType != MainManager.BattleType.Endless)
        {
            enabled = false;
            return;
        }
        _deployTimer = 0;
        _enemyCounter = 0;
        _currentLevel = (int)MainManager.Instance.level;
        _startOrcExpCounter = GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        // Cumulative(L) minus cumulative(L - 1) reduces to GetEstimatedNumOrcs(L), the orc
        // estimate for the current level; level 0 gives 0.
        _orcsForNextBattle = GetEstimatedNumOrcsCumulative(_currentLevel) -
                             GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        // Must follow the line above, because the minimum is derived from _orcsForNextBattle.
        CalculateMinEnemiesAlive();
        // Both chances scale by the same rune stat, read as a percentage. For example, a stat of
        // 50 turns 0.02 into 0.03 and 0.001 into 0.0015.
        _chieftainSpawnChance = CHIEFTAIN_SPAWN_CHANCE_BASE *
                                (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        _championSpawnChance = CHAMPION_SPAWN_CHANCE_BASE *
                               (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        // Fills the special-spawn counters for the starting level. Since _lastTrollLevel is still
        // 0, a starting level that is a multiple of 50 qualifies for trolls.
        CalculateSpawnAmounts();
    }

    public int GetCurrentLevel()
    {
        return _currentLevel;
    }

    public int GetOrcsForNextBattle()
    {
        // Plus one because Update levels up only when experience strictly exceeds
        // _orcsForNextBattle; with a threshold of 20, the 21st point triggers it.
        return _orcsForNextBattle + 1;
    }

    public int GetExpSinceLastLevel()
    {
        // The team's total experience, truncated to int, minus the snapshot that IncreaseLevel
        // stores.
        return (int)enemyManager.totalExp - _expCounter;
    }

    private void Update()
    {
        int expDefeated = GetExpSinceLastLevel();
        if (_checkLevelUp && expDefeated > _orcsForNextBattle)
        {
            // Counted for _currentLevel as it stands before any increase below, and it overwrites
            // any special spawns still pending.
            CalculateSpawnAmounts();

            // Disarmed here so the test does not repeat every frame; IncreaseLevel or an outside
            // CheckLevelUp call re-arms it.
            _checkLevelUp = false;
            if (BattleManager.Instance.IsAutoprogressionOn())
            {
                IncreaseLevel();
            }
            else
            {
                // Without autoprogression the level stays put until something calls IncreaseLevel.
                BattleManager.Instance.IndicateBattleCanIncrease();
            }
        }

        // Spawning runs every frame, whether or not a level-up happened.
        UpdateEnemySpawn();
    }

    /// <summary>
    /// Refills the pending special-spawn counters for _currentLevel. All four are zeroed first,
    /// discarding leftovers, and the troll and elite branches exclude each other.
    /// </summary>
    private void CalculateSpawnAmounts()
    {
        int eliteLevel = MainManager.Instance.GetEliteLevel(_currentLevel);

        _trollAmount = 0;
        _assassinAmount = 0;
        _warlockAmount = 0;
        _reaperAmount = 0;

        // Troll
        if (MainManager.Instance.GetAvailableRaid() < 0 && _currentLevel % 50 == 0 && _currentLevel > _lastTrollLevel)
        {
            // Trolls need GetAvailableRaid below 0, a level divisible by 50, and a level above the
            // last troll level. That gives one troll, or from level 350 ceil((level - 349) / 100)
            // trolls: 1 at 350, 2 at 450, 3 at 550.
            _lastTrollLevel = _currentLevel;
            _trollAmount = 1;
            if (_currentLevel >= 350)
            {
                _trollAmount = Mathf.CeilToInt((_currentLevel - 349) / 100f);
            }
        }
        // Assassin
        else if (eliteLevel > 0)
        {
            (int highestDenominator, int uniqueAssassinCount) =
                EnemyDatabase.Instance.GetMaxSquadNum(_currentLevel, eliteLevel, 100);

            // The assassin count is the first value GetMaxSquadNum returns with 100 as its third
            // argument.
            int numAssassin = highestDenominator;

            _assassinAmount = numAssassin;

            // From level 100, a second lookup with 101 sets reapers on levels divisible by 20 (for
            // example 120) or warlocks on levels 10 past such a level (for example 130). Levels
            // such as 125 get neither.
            if (_currentLevel >= 100)
            {
                (int highestDenominator2, _) =
                    EnemyDatabase.Instance.GetMaxSquadNum(_currentLevel, eliteLevel, 101);

                int numEliteWarlock = highestDenominator2;
                if (_currentLevel % 20 == 0)
                {
                    _reaperAmount = numEliteWarlock;
                }
                else if ((_currentLevel + 10) % 20 == 0)
                {
                    _warlockAmount = numEliteWarlock;
                }
            }
        }
    }

    private void UpdateEnemySpawn()
    {
        // During the post-wave pause this returns, unless the alive count has fallen to
        // _minEnemiesAlive or below, which ends the pause early.
        if (_deployTimer > Time.time && enemyManager.GetNumMembersAlive() > _minEnemiesAlive)
            return;
        // A hard hold while alive enemies exceed twice the wave size, for example more than 40 for
        // a wave of 20.
        if (enemyManager.GetNumMembersAlive() > 2 * _orcsForNextBattle)
            return;
        // Wave complete: reset the count and set a pause of 8 seconds plus half a second per
        // level, with the extra capped at 52. Level 20 gives 18 s; level 104 and above gives 60 s.
        // The pause applies from the next call, and this call carries on.
        if (_enemiesSpawnedInWave >= _orcsForNextBattle)
        {
            _enemiesSpawnedInWave = 0;
            _deployTimer = Time.time + 8f + Mathf.Min(_currentLevel * 0.5f, 52f);
            if (_isFirstSpawn)
            {
                // Only the first wave's pause gets an extra 4 seconds.
                _deployTimer += 4f;
                _isFirstSpawn = false;
            }
        }

        _enemySpawnTimer += Time.deltaTime;

        // After 100 spawns, a negative timer forces about 2 seconds before the next spawn attempt.
        if (_enemiesSpawned >= 100)
        {
            _enemiesSpawned = 0;
            _enemySpawnTimer = -2f; // Cooldown before next batch
            _breakCounter++;
        }
        // Every 100 breaks, unused assets are released and the cursor is reset.
        if (_breakCounter >= 100)
        {
            _breakCounter = 0;
            Resources.UnloadUnusedAssets();
            CursorManager.Instance.SetNormalCursor();

        }

        // At most one spawn attempt per call, so about one every 0.05 s, and fewer at frame rates
        // under 20. Any time above 0.05 carries over.
        if (_enemySpawnTimer >= 0.05f)
        {
            _enemySpawnTimer -= 0.05f;

            if (CanSpawnNewEnemy())
            {
                SpawnEnemy();
                // Both counters advance even if SpawnOrc or SpawnTroll returned early because no
                // frontline unit was found.
                _enemiesSpawned++;
                _enemiesSpawnedInWave++;
            }
        }
    }

    /// <summary>
    /// Re-arms the level-up test in Update.
    /// </summary>
    public void CheckLevelUp()
    {
        _checkLevelUp = true;
    }

    public void IncreaseLevel()
    {
        // A Conquest V level is a stop: no increase happens from it.
        if (MainManager.Instance.IsConquestVLevel(_currentLevel))
            return;
        _currentLevel++;
        // Per-battle player effects and items reset on each level.
        playerManager.ResetPerBattleEffectsAndItems();
        // Recomputed as in Awake; CalculateMinEnemiesAlive must come after this line.
        _orcsForNextBattle = GetEstimatedNumOrcsCumulative(_currentLevel) -
                             GetEstimatedNumOrcsCumulative(_currentLevel - 1);
        CalculateMinEnemiesAlive();
        // Snapshot of the experience total, so GetExpSinceLastLevel restarts at 0 for the new
        // level.
        _expCounter = (int)enemyManager.totalExp;
        CheckLevelUp();
        // Reaching a Conquest V level triggers a retreat, and later calls return at the guard
        // above.
        if (MainManager.Instance.IsConquestVLevel(_currentLevel))
        {
            BattleManager.Instance.RetreatButton();
        }
    }

    private void CalculateMinEnemiesAlive()
    {
        // Uses integer divisions: a wave of 20 at level 35 gives 5 + 3 + 2 = 10. The result is
        // capped at 100.
        int v = _orcsForNextBattle / 4 + _currentLevel / 10 + 2;
        _minEnemiesAlive = Mathf.Min(MAX_ENEMY_NUMBER + 1, v);
    }

    /// <summary>
    /// Sums GetEstimatedNumOrcs over levels 1 to lvl, so lvl of 0 or below gives 0. Each level
    /// costs two database lookups, about 1,000 lookups at level 500.
    /// </summary>
    private int GetEstimatedNumOrcsCumulative(int lvl)
    {
        int v = 0;

        for (int i = 0; i < lvl; i++)
            v += GetEstimatedNumOrcs(i + 1);

        return v;
    }

    /// <summary>
    /// The estimate is the second value of GetNumUniqueEnemies times the second value of
    /// GetMaxSquadNum, both with elite level 0.
    /// </summary>
    private int GetEstimatedNumOrcs(int lvl)
    {
        var (_, uniqueNumbers) = EnemyDatabase.Instance.GetNumUniqueEnemies(lvl, 0);
        var (_, divisor) = EnemyDatabase.Instance.GetMaxSquadNum(lvl, 0, 0);


        return uniqueNumbers * divisor;
    }

    /// <summary>
    /// True while at most 99 enemies are alive, so one more spawn can bring the count to 100.
    /// </summary>
    private bool CanSpawnNewEnemy()
    {
        return enemyManager.GetNumMembersAlive() <= MAX_ENEMY_NUMBER;
    }

    /// <summary>
    /// Places at most one enemy per call. It takes the first pending kind in the order trolls,
    /// assassins, reapers, warlocks, and draws a regular or rare orc only when none are pending.
    /// </summary>
    private void SpawnEnemy()
    {
        // Troll
        if (_trollAmount > 0)
        {
            // Trolls use level 100 below level 350 and the level minus 100 from there on, for
            // example 350 at level 450.
            int scaleLevel = 100;
            if (_currentLevel >= 350)
            {
                scaleLevel = _currentLevel - 100;
            }

            Dwarf spawnTroll;
            // Integer Random.Range excludes the top, so 0, 1 and 2 each come up a third of the
            // time; 0 gives a cave troll.
            int troll = Random.Range(0, 3);
            switch (troll)
            {
                case 2:
                    spawnTroll = EnemyDatabase.Instance.GetForestTroll(scaleLevel);
                    break;
                case 1:
                    spawnTroll = EnemyDatabase.Instance.GetMountainTroll(scaleLevel);
                    break;
                default:
                    spawnTroll = EnemyDatabase.Instance.GetCaveTroll(scaleLevel);
                    break;
            }

            SpawnTroll(spawnTroll);
            _trollAmount--;

            return;
        }

        Dwarf spawnDwarf;
        if (_assassinAmount > 0)
        {
            spawnDwarf = EnemyDatabase.Instance.GetEliteOrcForLevel(_currentLevel);
            SpawnOrc(spawnDwarf);
            _assassinAmount--;
            return;
        }

        if (_reaperAmount > 0)
        {
            spawnDwarf = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(_currentLevel);
            SpawnOrc(spawnDwarf);
            _reaperAmount--;
            return;
        }

        if (_warlockAmount > 0)
        {
            spawnDwarf = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(_currentLevel);
            SpawnOrc(spawnDwarf);
            _warlockAmount--;
            return;
        }
        
        // One roll decides both rare and champion. With base chances, 0.0008 gives a champion if
        // one is chosen, 0.01 a rare, and 0.5 a regular orc; rares need a level above 15.
        float chance = Random.Range(0f, 1f);
        // spawn rare
        if (chance < _chieftainSpawnChance && _currentLevel > 15)
        {
            // A champion needs the roll to also fall under the smaller champion chance; otherwise
            // a biome rare is used.
            if (MainManager.Instance.championChosen && chance < _championSpawnChance)
            {
                // Picks uniformly among all ChampionOrc values.
                var values = System.Enum.GetValues(typeof(EnemyDatabase.ChampionOrc));
                int index = Random.Range(0, values.Length);
                var champOrcName = (EnemyDatabase.ChampionOrc)values.GetValue(index);
                spawnDwarf = EnemyDatabase.Instance.GetChampionOrcForLevel(_currentLevel, champOrcName);
            }
            else
                spawnDwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(_currentLevel, MainManager.Instance.GetBiome());
        }
        else
        {
            spawnDwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(_currentLevel, MainManager.Instance.GetBiome(), new List<int>(), new List<int>());
        }

        SpawnOrc(spawnDwarf);
    }

    /// <summary>
    /// Spawns a whole level's worth in one run: the troll or elite groups, then min(99, estimated
    /// orcs) regular or rare orcs. After each spawn it waits 0.05 s, then waits until
    /// CanSpawnNewEnemy allows another. The level is captured at the start, so later level changes
    /// do not affect a run in progress.
    /// </summary>
    private IEnumerator SpawnEnemiesCoroutine()
    {
        int lvl = _currentLevel;
        int eliteLevel = MainManager.Instance.GetEliteLevel(lvl);

        // Troll
        if (MainManager.Instance.GetAvailableRaid() < 0 && lvl % 50 == 0 && lvl > _lastTrollLevel)
        {
            // Below level 350 trollAmount stays 0, so the level is marked but no troll spawns.
            _lastTrollLevel = lvl;
            int trollAmount = 0;
            int scaleLevel = 100;
            if (lvl >= 350)
            {
                trollAmount = Mathf.CeilToInt((lvl - 349) / 100f);
                scaleLevel = lvl - 100;
            }

            for (int i = 0; i < trollAmount; i++)
            {
                Dwarf spawnTroll;
                int troll = Random.Range(0, 3);
                switch (troll)
                {
                    case 2:
                        spawnTroll = EnemyDatabase.Instance.GetForestTroll(scaleLevel);
                        break;
                    case 1:
                        spawnTroll = EnemyDatabase.Instance.GetMountainTroll(scaleLevel);
                        break;
                    default:
                        spawnTroll = EnemyDatabase.Instance.GetCaveTroll(scaleLevel);
                        break;
                }

                SpawnTroll(spawnTroll);
                // Polls every 0.05 s until 99 or fewer enemies are alive.
                do
                {
                    yield return new WaitForSeconds(0.05f);
                } while (!CanSpawnNewEnemy());
            }
        }
        else if (eliteLevel > 0 && lvl > _lastEliteLevel)
        {
            // Marks the level, so a later run for the same level skips the elite groups.
            _lastEliteLevel = lvl;
            // Assasin
            (int highestDenominator, int uniqueAssassinCount) =
                EnemyDatabase.Instance.GetMaxSquadNum(lvl, eliteLevel, 100);

            int numAssassin = highestDenominator;
            for (int i = 0; i < numAssassin; i++)
            {
                Dwarf spawnAssassin = EnemyDatabase.Instance.GetEliteOrcForLevel(lvl);
                SpawnOrc(spawnAssassin);
                do
                {
                    yield return new WaitForSeconds(0.05f);
                } while (!CanSpawnNewEnemy());
            }

            if (lvl >= 100)
            {
                (int highestDenominator2, _ ) =
                    EnemyDatabase.Instance.GetMaxSquadNum(lvl, eliteLevel, 101);

                int numEliteWarlock = highestDenominator2;
                if (lvl % 20 == 0)
                {
                    for (int i = 0; i < numEliteWarlock; i++)
                    {
                        Dwarf spawnOrc = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(lvl);
                        SpawnOrc(spawnOrc);
                        do
                        {
                            yield return new WaitForSeconds(0.05f);
                        } while (!CanSpawnNewEnemy());
                    }
                }
                else if ((lvl + 10) % 20 == 0)
                {
                    for (int i = 0; i < numEliteWarlock; i++)
                    {
                        Dwarf spawnOrc = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(lvl);
                        SpawnOrc(spawnOrc);
                        do
                        {
                            yield return new WaitForSeconds(0.05f);
                        } while (!CanSpawnNewEnemy());
                    }
                }
            }
        }

        // The same rare and champion roll as in SpawnEnemy, repeated for each orc.
        int orcSquadNum = Mathf.Min(MAX_ENEMY_NUMBER, GetEstimatedNumOrcs(lvl));
        for (int i = 0; i < orcSquadNum; i++)
        {
            Dwarf spawnDwarf;
            float chance = Random.Range(0f, 1f);
            // spawn rare
            if (chance < _chieftainSpawnChance && lvl > 15)
            {
                if (MainManager.Instance.championChosen && chance < _championSpawnChance)
                {
                    var values = System.Enum.GetValues(typeof(EnemyDatabase.ChampionOrc));
                    int index = Random.Range(0, values.Length);
                    var champOrcName = (EnemyDatabase.ChampionOrc)values.GetValue(index);
                    spawnDwarf =
                        EnemyDatabase.Instance.GetChampionOrcForLevel(lvl, champOrcName);
                }
                else
                    spawnDwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(lvl,
                        MainManager.Instance.GetBiome());
            }
            else
            {
                spawnDwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(lvl, MainManager.Instance.GetBiome(),
                    new List<int>(), new List<int>());
            }

            SpawnOrc(spawnDwarf);
            do
            {
                yield return new WaitForSeconds(0.05f);
            } while (!CanSpawnNewEnemy());
        }
    }

    /// <summary>
    /// Nothing is placed without a frontline unit, and _enemyCounter then stays unchanged.
    /// </summary>
    private void SpawnOrc(Dwarf orcData)
    {
        DwarfCombat frontliner = playerManager.FindFrontline(false);
        if (frontliner == null)
        {
            return;
        }

        // Slot 1 to 50 from the running counter. Ground runs from -0.532 at slot 1 to -0.63 at
        // slot 50, and the same slot sets the drawing layer.
        int counter = _enemyCounter % 50 + 1;
        float startGround = -0.53f;
        float groundShift = 0.1f;
        float cursedGround = startGround - groundShift * counter / 50f;

        // The orc appears 10 to 20 units ahead of the frontline.
        Vector2 position =
            new Vector2(10 + Random.Range(0f, 10f) + frontliner.transform.position.x, cursedGround);
        GameObject orc = Instantiate(orcPrefab, position, Quaternion.identity); // Spawn the prefab
        orc.transform.parent = transform;


        // Past x = 1000, Weight and Stamina grow with distance. At x = 8500, t = 0.25, t^1.5 =
        // 0.125 and scale = 1 + 30 * 0.125 = 4.75; at 31000 the scale is 31. The results are
        // truncated to int and written into orcData itself before SetFromData reads it.
        if (position.x > 1000)
        {
            float distBeyondEnd = position.x - 1000;

            float t = distBeyondEnd / PIVOT_DISTANCE;              // normalize
            float scale = 1f + PIVOT_MULTIPLIER * Mathf.Pow(t, SCALING_EXPONENT);

            orcData.stats[MainStat.Weight] = (int)(orcData.stats[MainStat.Weight] * scale);
            orcData.stats[MainStat.Stamina] = (int)(orcData.stats[MainStat.Stamina] * scale);

        }

        DwarfStats orcStats = orc.GetComponent<DwarfStats>();
        orcStats.SetFromData(orcData);

        orcStats.setGround(cursedGround);

        DwarfOutfitter orcOutfitter = orc.GetComponent<DwarfOutfitter>();
        orcOutfitter.SetDrawingLayer(counter);
        orcOutfitter.CreateDwarfFromData(orcData);
        // Incremented only after a placement, moving the next enemy to the next slot.
        _enemyCounter++;
        DwarfCombat dwarfCombat = orc.GetComponent<DwarfCombat>();

        // The DPS bar is created 0.1 s later by a coroutine on this component.
        StartCoroutine(CreateDPSBarDelayed(orcStats, orcData, dwarfCombat));
    }

    /// <summary>
    /// Same flow as SpawnOrc but without distance scaling, placing the troll 20 to 30 units ahead
    /// of the frontline.
    /// </summary>
    private void SpawnTroll(Dwarf trollData)
    {
        DwarfCombat frontliner = playerManager.FindFrontline(false);
        if (frontliner == null)
        {
            return;
        }

        int counter = _enemyCounter % 50 + 1;
        float startGround = -0.2f;
        // The shift grows with the troll's Position value: Position 2 at slot 25 gives -0.2 - 0.2
        // * 25 / 50 = -0.3.
        float groundShift = 0.1f * trollData.Position;
        float cursedGround = startGround - groundShift * counter / 50f;

        Vector2 position =
            new Vector2(20 + Random.Range(0f, 10f) + frontliner.transform.position.x, cursedGround);
        GameObject troll = Instantiate(trollPrefab, position, Quaternion.identity); // Spawn the prefab
        troll.transform.parent = transform;

        DwarfStats trollStats = troll.GetComponent<DwarfStats>();
        trollStats.SetFromData(trollData);
        trollStats.setGround(cursedGround);

        TrollOutfitter trollOutfitter = troll.GetComponent<TrollOutfitter>();
        trollOutfitter.SetDrawingLayer(counter);
        trollOutfitter.CreateTrollFromData(trollData);
        // Trolls share _enemyCounter with orcs, so both cycle through the same 50 slots.
        _enemyCounter++;
        DwarfCombat trollCombat = troll.GetComponent<DwarfCombat>();
        StartCoroutine(CreateDPSBarDelayed(trollStats, trollData, trollCombat));
    }

    /// <summary>
    /// Runs on this component, so no bar is created if the GameObject is destroyed or deactivated
    /// within 0.1 s.
    /// </summary>
    private IEnumerator CreateDPSBarDelayed(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        yield return new WaitForSeconds(0.1f); // Wait for 0.1 seconds before calling the method
        dpsMeter.CreateDPSBarOrc(stats, dwarfData, dwarfCombat); // Call the method here
    }
}
