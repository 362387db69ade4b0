/*
 * Spawns a stream of randomly built dwarves at x = -8 and hands out gem rewards through rarer
 * special dwarves. Start shuffles 50 ground lanes and starts CalculateRewards, which, after an
 * initial delay, keeps releasing reward amounts into _availableRewards at random intervals. On its
 * first firing, Update builds the fixed advanced blueprints, and after that it starts SpawnDwarves
 * waves that pick normal, bucket or advanced dwarves. SpawnDwarf copies the data, randomizes speed
 * and looks, sets up the prefab's components and gives each advanced dwarf one queued reward.
 * _counter is shared state: it selects lanes, is passed into new Dwarf data and raises item count
 * and tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeaserDwarfCreator : MonoBehaviour
{
    public GameObject dwarfPrefab;
    private float _spawnTimer;
    private const int REWARD_MULTIPLIER = 1;
    /// <summary>
    /// With the multiplier at 1, 60 gems are spread over 3600 s in about six portions, or roughly
    /// 10 gems every 600 s.
    /// </summary>
    private static int TOTAL_REWARD =  REWARD_MULTIPLIER * 60;
    private static float DISTRIBUTION_DURATION = 60.0f * 60.0f;
    private static int REWARD_COUNT = 6;
    
    /// <summary>
    /// Both chances are tested against the same roll in SpawnDwarves. Outside EPlatform.Switch that
    /// gives 2% bucket and 3% advanced; on Switch it gives 5% advanced.
    /// </summary>
    private static float SPECIAL_DWARF_CHANCE = 0.05f;
    private static float BUCKET_DWARF_CHANCE = 0.02f;
    private List<float> _rewardIntervals = new List<float>();
    private List<int> _rewardAmounts = new List<int>();
    private static int BUCKET_REWARD_MIN = REWARD_MULTIPLIER * 5;
    /// <summary>
    /// Random.Range(int, int) excludes its maximum, so the +1 makes bucket rewards 5 to 10
    /// inclusive.
    /// </summary>
    private static int BUCKET_REWARD_MAX = REWARD_MULTIPLIER * 10 + 1;

    /// <summary>
    /// Queue of released reward amounts, consumed from the front by advanced dwarves; it keeps
    /// growing while none spawn.
    /// </summary>
    private List<int> _availableRewards = new List<int>();
    
    private List<Dwarf> _advancedDwarves = new List<Dwarf>();
    /// <summary>
    /// Shuffled lane numbers 0 to 49, taken in turn by _counter; each one sets a dwarf's ground
    /// height and drawing layer.
    /// </summary>
    private List<int> _randomGroundNumbers = new List<int>();
    
    private int _counter  = 0;
    
    void Start()
    {
        // The first spawn check in Update fires 0.1 s after start.
        _spawnTimer = Time.time + 0.1f;

        for (int i = 0; i < 50; i++)
        {
            _randomGroundNumbers.Add(i);
        }
        System.Random rng = new System.Random();
        // Fisher–Yates shuffle: each position swaps with a random index at or below it.
        for (int i = _randomGroundNumbers.Count - 1; i > 0; i--)
        {
            int j = rng.Next(i + 1);
            int temp = _randomGroundNumbers[i];
            _randomGroundNumbers[i] = _randomGroundNumbers[j];
            _randomGroundNumbers[j] = temp;
        }
        
        StartCoroutine(CalculateRewards());
    }

    private IEnumerator CalculateRewards()
    {
        // Waits 30 to 180 s before planning the first batch.
        yield return new WaitForSeconds(UnityEngine.Random.Range(30.0f, 180.0f));
        while (true)
        {
            _rewardAmounts.Clear();
            _rewardIntervals.Clear();
            
            // 3600 / 6 = 600 s per portion, and 60 / 6 = 10 gems using integer division.
            var expectedInterval = DISTRIBUTION_DURATION / REWARD_COUNT;
            var expectedAmount = TOTAL_REWARD / REWARD_COUNT;
            int overallChestCount = TOTAL_REWARD;
            float remainingTime = DISTRIBUTION_DURATION;
            int roundCounter = 0;

            // Intervals of 300 to 900 s are drawn until the hour is used up, and the last one is
            // clipped to fit, so the number of portions varies.
            while (remainingTime > 0.1f)
            {
                float randomInterval = UnityEngine.Random.Range(
                    expectedInterval * 0.5f,
                    expectedInterval * 1.5f);

                if (randomInterval > remainingTime)
                {
                    randomInterval = remainingTime;
                }

                remainingTime -= randomInterval;
                _rewardIntervals.Add(randomInterval);

                // Each portion draws 5 to 14 gems: floor(5) = 5, ceil(15) = 15, and the int Range
                // excludes 15.
                var minGems = Mathf.FloorToInt(expectedAmount * 0.5f);
                var maxGems = Mathf.CeilToInt(expectedAmount * 1.5f);
                var rng = UnityEngine.Random.Range(Mathf.Max(1, minGems), maxGems);
                overallChestCount -= rng;
                _rewardAmounts.Add(rng);

                roundCounter++;
            }

            // Rebalances the batch to sum exactly to TOTAL_REWARD. A shortfall is added one gem at
            // a time to random portions; an excess is taken round-robin from portions above 1.
            if (overallChestCount > 0)
            {
                for (int i = 0; i < overallChestCount; i++)
                {
                    var randomIndex = UnityEngine.Random.Range(0, _rewardAmounts.Count);
                    _rewardAmounts[randomIndex] += 1;
                }
            }
            else if (overallChestCount < 0)
            {
                // subtract chests
                int loopIndex = 0;
                while (overallChestCount < 0)
                {
                    if (_rewardAmounts[loopIndex % _rewardAmounts.Count] > 1)
                    {
                        _rewardAmounts[loopIndex % _rewardAmounts.Count] -= 1;
                        overallChestCount +=1;
                    }
                    loopIndex++;
                }
            }
            
            // Each portion is released, then its interval passes before the next. After the last
            // interval, the outer loop plans a new batch straight away.
            for (int i = 0; i < _rewardAmounts.Count; i++)
            {
                _availableRewards.Add(_rewardAmounts[i]);
                yield return new WaitForSeconds(_rewardIntervals[i]);
            }
        }
    }

    /// <summary>
    /// infoString picks the variant: "advanced" adds 3 speed and may take a queued reward, "bucket"
    /// adds 15 speed, a 0.2 chest chance and 5 to 10 gems, and anything else gives a plain dwarf.
    /// </summary>
    void SpawnDwarf(Dwarf dwarfDataBlueprint, string infoString = "")
    {
        Dwarf dwarfDataCopy = new Dwarf(dwarfDataBlueprint);
        
        float chestDropChanceOnClick = 0.0f;

        GameObject newDwarf = Instantiate(dwarfPrefab);
        newDwarf.transform.parent = transform;
        
        var randomGroundIndex = _randomGroundNumbers[_counter % _randomGroundNumbers.Count];
        
        
        // Lanes 0 to 49 map y from -1.8 down to about -1.898; for example, lane 25 gives -1.8 -
        // 0.1 × 0.5 = -1.85.
        float randomY = -1.8f - (0.1f * (randomGroundIndex / 50.0f));

        newDwarf.transform.position = new Vector2(-8.0f, randomY);

        // The maximum is excluded, so this adds 0 to 5 speed.
        dwarfDataCopy.stats[MainStat.Speed] += UnityEngine.Random.Range(0, 6);

        int gemAmount = 0;
        if (infoString == "advanced")
        {
            dwarfDataCopy.stats[MainStat.Speed] += 3;
        } 
        else if (infoString == "bucket")
        {
            dwarfDataCopy.stats[MainStat.Speed] += 15;
            chestDropChanceOnClick = 0.2f;
            gemAmount = UnityEngine.Random.Range(BUCKET_REWARD_MIN, BUCKET_REWARD_MAX);
        }

        // Rolled once and used in both branches: a 10% chance to override the picked colour with
        // rose or pink.
        var roseColor = UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f;
        // has a chance to be kindred
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.05f)
        {
            // A 5% roll picks from these three colours; every other dwarf uses the five colours
            // below.
            List<DwarfColor> dwarfColors = new List<DwarfColor>
            {
                DwarfColor.crimson, DwarfColor.violet, DwarfColor.blue
            };

            dwarfDataCopy.dwarfColor = dwarfColors[UnityEngine.Random.Range(0, dwarfColors.Count)];
            
            if (roseColor)
            {
                dwarfDataCopy.dwarfColor = DwarfColor.rose;
                // Range excludes 3, so hair is 1 or 2 here and 0 to 4 otherwise.
                dwarfDataCopy.hairId = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                dwarfDataCopy.hairId = UnityEngine.Random.Range(0, 5);
            }
            
            // This branch gets faces 0 to 2; the other branch gets 0 to 4.
            dwarfDataCopy.faceId = UnityEngine.Random.Range(0, 3);
        }
        else
        {
            // disrupted (all the other colors)
            
            List<DwarfColor> dwarfColors = new List<DwarfColor>
            {
                DwarfColor.brown, DwarfColor.blonde, DwarfColor.black, DwarfColor.red, DwarfColor.grey
            };

            dwarfDataCopy.dwarfColor = dwarfColors[UnityEngine.Random.Range(0, dwarfColors.Count)];
            
            if (roseColor)
            {
                dwarfDataCopy.dwarfColor = DwarfColor.pink;
                dwarfDataCopy.hairId = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                dwarfDataCopy.hairId = UnityEngine.Random.Range(0, 5);
            }
            
            dwarfDataCopy.faceId = UnityEngine.Random.Range(0, 5);
        }

        
        // Read after the random bonus and the variant bonus have both been applied.
        int movementSpeed = dwarfDataCopy.stats[MainStat.Speed];
        
        DwarfStats dwarfStats = newDwarf.GetComponent<DwarfStats>();
        dwarfStats.SetFromData(dwarfDataCopy, true);
        dwarfStats.setGround(randomY);
        dwarfStats.SetMovementSpeed(movementSpeed);
        
        DwarfOutfitter dwarfOutfitter = newDwarf.GetComponent<DwarfOutfitter>();
        // Layer is lane + 1, so 1 to 50, tied to the same lane as the y position.
        dwarfOutfitter.SetDrawingLayer(randomGroundIndex + 1);
        dwarfOutfitter.CreateDwarfFromData(dwarfDataCopy);


        var dwarfController = newDwarf.GetComponent<DwarfControllerTitle>();
        // Only bucket dwarves set a nonzero chest chance. An advanced dwarf takes the oldest
        // reward and a chest x in -4.5 to 4.5, or nothing when the queue is empty.
        if (chestDropChanceOnClick > 0.0f)
        {
            dwarfController.chestDropChanceOnClick = chestDropChanceOnClick;
            dwarfController.gemAmount = gemAmount;
        }
        else
        {
            if (infoString == "advanced" && _availableRewards.Count > 0)
            {
                dwarfController.gemAmount = _availableRewards[0];
                dwarfController.chestDropLocationX = UnityEngine.Random.Range(-4.5f, 4.5f);
                _availableRewards.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// The first firing only builds the advanced blueprints and raises _counter to 1, so that
    /// happens once. Later firings start a wave every 4 to 10 s.
    /// </summary>
    void Update()
    {
        if (_spawnTimer < Time.time)
        {
            if (_counter == 0)
            {
                CreateAdvancedDwarves();
                _counter++;
                _spawnTimer = Time.time + 2.0f;
                return;
            }
            // Waves are not awaited, so a new one can start while an earlier wave is still spacing
            // dwarves 0.1 to 1 s apart.
            StartCoroutine(SpawnDwarves());

            _spawnTimer = Time.time + UnityEngine.Random.Range(4.0f, 10.0f);
        }
    }

    private IEnumerator SpawnDwarves()
    {
        // The bound is re-rolled at every loop check, so wave length is not one fixed draw from 1
        // to 7.
        for (int i = 0; i < UnityEngine.Random.Range(1, 8); i++)
        {
            var randomnum = UnityEngine.Random.value;

            
            
            // 0 on EPlatform.Switch, which zeroes the bucket threshold there.
            var isPlayingOnSwitch = MainManager.CurrentPlatform == EPlatform.Switch ? 0 : 1;
            
            // Special dwarves appear only after more than 10 spawns, and by then _advancedDwarves
            // has been filled by the first Update.
            if (_counter > 10 && randomnum < SPECIAL_DWARF_CHANCE)
            {
                if (randomnum < BUCKET_DWARF_CHANCE * isPlayingOnSwitch)
                {
                    SoundManager.Instance.PlaySound("bongo", false);
                    SpawnDwarf(CreateDwarf(false, true), "bucket");
                }
                else
                {
                    SpawnDwarf(_advancedDwarves[UnityEngine.Random.Range(0, _advancedDwarves.Count)], "advanced");
                }                
                
            }
            else
            {
                SpawnDwarf(CreateDwarf(true), "normal");
            }
            
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 1.0f));
            // _counter advances once per dwarf, moving lane choice and item progression along.
            _counter++;
        }
    }

    /// <summary>
    /// Builds six blueprints with randomize left false, so they still have the 75% chance of
    /// recruit gear. The first five get items with speed zeroed; the sixth gets items requested
    /// with "random" and keeps their speed.
    /// </summary>
    private void CreateAdvancedDwarves()
    {
        var newDwarf = CreateDwarf();
        newDwarf.GiveItem(GetNoSpeedItem("Sentry of Heaven"));
        newDwarf.GiveItem(GetNoSpeedItem("Justice"));
        newDwarf.GiveItem(GetNoSpeedItem("Holy Mantle"));
        newDwarf.GiveItem(GetNoSpeedItem("Holy Crown"));
        
        _advancedDwarves.Add(newDwarf);
        
        newDwarf = CreateDwarf();
        newDwarf.GiveItem(GetNoSpeedItem("Oathkeeper"));
        newDwarf.GiveItem(GetNoSpeedItem("Holy Spaulders"));
        newDwarf.GiveItem(GetNoSpeedItem("Holy Casque"));
        _advancedDwarves.Add(newDwarf);
        
        newDwarf = CreateDwarf();
        newDwarf.GiveItem(GetNoSpeedItem("Crimson Scythe"));
        newDwarf.GiveItem(GetNoSpeedItem("Crimson Shoulderguards"));
        newDwarf.GiveItem(GetNoSpeedItem("Crimson Visage"));
        _advancedDwarves.Add(newDwarf);
        
        newDwarf = CreateDwarf();
        newDwarf.GiveItem(GetNoSpeedItem("Nightstaff"));
        newDwarf.GiveItem(GetNoSpeedItem("Night Shoulders"));
        newDwarf.GiveItem(GetNoSpeedItem("Night Hood"));
        _advancedDwarves.Add(newDwarf);
        
        newDwarf = CreateDwarf();
        newDwarf.GiveItem(GetNoSpeedItem("Bronze Boomstick"));
        newDwarf.GiveItem(GetNoSpeedItem("Tailpipe Shoulders"));
        newDwarf.GiveItem(GetNoSpeedItem("Bone Dome"));
        _advancedDwarves.Add(newDwarf);
        
        
        newDwarf = CreateDwarf();
        newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Bearclaw", "random"));
        newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Eagle Talon", "random"));
        newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Shoulders of the Boar", "random"));
        newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Helmet of the Boar", "random"));
        _advancedDwarves.Add(newDwarf);
    }

    private Item GetNoSpeedItem(string itemString)
    {
        var newItem = ItemHelpers.Instance.GetItem(itemString, "normal");
        // The item is returned with no Speed contribution.
        newItem.stats[MainStat.Speed] = 0;
        return newItem;
    }

    /// <summary>
    /// Uses fixed base stats with speed 2. A bucket dwarf gets only the Bucket item and returns
    /// early. Otherwise there is a 75% chance of recruit helmet and spear, and randomize can add
    /// tiered items.
    /// </summary>
    private Dwarf CreateDwarf(bool randomize = false, bool bucketDwarf = false)
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>
        {
            { MainStat.Stamina, 20 },
            { MainStat.Wisdom, 5 },
            { MainStat.Intelligence, 5 },
            { MainStat.Strength, 5 },
            { MainStat.Dexterity, 5 },
            { MainStat.Speed, 2 },
            { MainStat.Weight, 100 },
        };

        Dwarf newGradFucker = new Dwarf(_counter, 1, "Sample", stats);

        if (bucketDwarf)
        {
            newGradFucker.GiveItem(ItemHelpers.Instance.GetItem("Bucket"));
            return newGradFucker;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.75f)
        {
            newGradFucker.GiveItem(ItemHelpers.Instance.GetItem("Recruit Helmet"));
            newGradFucker.GiveItem(ItemHelpers.Instance.GetItem("Recruit Spear"));
        }

        // Count and tier grow with _counter and cap at 20: _counter 0 gives 1, 1 to 10 gives 2, 45
        // gives 6, and 181 or more gives 20.
        int itemCount = 1 + Mathf.Min(19, Mathf.CeilToInt(_counter / 10.0f));
        int itemShopTier = 1 + Mathf.Min(19, Mathf.CeilToInt(_counter / 10.0f));

        // One in four randomization requests is dropped.
        if (UnityEngine.Random.value < 0.25f)
        {
            randomize = false;
        }
        
        if (randomize)
        {
            for (int i = 0; i < itemCount; i++)
            {
                Item newItem = ItemHelpers.Instance.GetRandomItemForShopTier(itemShopTier, "random", true);
                // Items that fail the profession check are skipped, so fewer than itemCount items
                // may be given.
                if (CheckIfItemBelongsToProfession(newItem, newGradFucker))
                {
                    // Speed is quartered and rounded up; for example, 7 becomes ceil(1.75) = 2.
                    newItem.stats[MainStat.Speed] = Mathf.CeilToInt(newItem.stats[MainStat.Speed] / 4.0f);
                    newGradFucker.GiveItem(newItem);
                }
            }
        }


        return newGradFucker;
    }
    
    /// <summary>
    /// Returns false only for a Shoulders or Helmet item whose specific profession differs from the
    /// dwarf's; null inputs and all other items pass.
    /// </summary>
    private bool CheckIfItemBelongsToProfession(Item item, Dwarf dwarf)
    {
        if (dwarf == null) { return true; }
        if (item == null) { return true; }

        if (item.profession != Profession.All)
        {
            // if it has a profession, it should belong to it, helmets and shoulders can only belong to their professions
            if (item.type == "Shoulders" || item.type == "Helmet")
            {
                if (dwarf.GetProfession() != item.profession)
                {
                    return false;
                }
            }
        }
        
        return true;
    }
}
