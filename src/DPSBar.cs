/*
 * Drives one bar of a damage meter in the Unity UI. A bar can track a single fighter (with summons
 * for a Beastmaster), a group of fighters added one by one, or a single boss ability. One of the
 * Init methods sets the bar's name, icon, colour and empty fill. After that, GetBattleStats or
 * GetAbilityDamage reads the current totals, and UpdateVisuals writes a rank, a text and a
 * percentage back onto the bar. Grouped bars carry the damage of dead members in a running total
 * so it survives their removal. DPSLog pairs a bar with a damage total and a time span to format
 * damage per second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Its state comes from exactly one Init path, and the fields that path leaves unset stay at their
/// defaults.
/// </summary>
public class DPSBar : MonoBehaviour
{
    public Image barImage;
    public Image iconImage;
    public TMP_Text dpsText;
    public TMP_Text nameText;
    CombatStats _combatStats;
    string _barName;
    string _displayName;
    bool _isMultipleBar;
    float _startTime;
    float _lastDeathTime;
    /// <summary>
    /// Last percentage passed to UpdateVisuals, which CanBeRemoved reads to tell whether the bar
    /// still shows a visible share.
    /// </summary>
    float _currentPercentage;
    /// <summary>
    /// Live members of a grouped or troll bar; CombineBattleStats removes dead members from it.
    /// </summary>
    List<CombatStats> _combatStatsList = new List<CombatStats>();
    /// <summary>
    /// Damage already earned by members that died and were removed, so grouped totals never drop
    /// when the list shrinks.
    /// </summary>
    CombatStats.BattleStats combinedStatsTrail = new();
    string _abilityName;
    DragonCombat _dragonCombat;
    DemonCombat _demonCombat;
    DwarfCombat _dwarfCombat;
    Race _race;
    /// <summary>
    /// Stays null until the first InitBarSpider call, which uses that null to tell a first call
    /// from a later one.
    /// </summary>
    List<SpiderCombat> _spiderCombatList;

    /// <summary>
    /// Sets up a bar for one fighter; _isMultipleBar stays false, so CanBeRemoved never returns
    /// true for it.
    /// </summary>
    public void InitBarSingle(DwarfCombat dwarfCombat)
    {
        _startTime = Time.time;
        _lastDeathTime = Time.time;
        _combatStats = dwarfCombat.combatStats;
        _race = dwarfCombat.dwarfStats.race;
        _barName = dwarfCombat.dwarfStats.dwarfName;
        // Only Beastmasters keep a reference here, which makes GetBattleStats add their summons'
        // damage.
        if (dwarfCombat.dwarfStats.profession == Profession.Beastmaster)
        {
            _dwarfCombat = dwarfCombat;
        }
        _displayName = _barName;
        nameText.text = _barName;
        // Placeholder text in the same "rate | total (percent)" shape that UpdateVisuals produces
        // from DPSLog strings.
        dpsText.text = "0 | 0 (0%)";
        iconImage.sprite = Resources.Load<Sprite>("Sprites/Skills/" + DwarfDatabase.ProfessionSymbols[dwarfCombat.dwarfStats.profession]);
        barImage.color = DwarfDatabase.ProfessionColors[dwarfCombat.dwarfStats.profession];
        barImage.fillAmount = 0f;
    }

    /// <summary>
    /// Can be called many times on one bar. Only the first call, while the list is empty, sets the
    /// start time and visuals; every call appends the fighter's stats, and _race takes the latest
    /// fighter's race.
    /// </summary>
    public void InitBarMultiple(DwarfCombat dwarfCombat)
    {
        _isMultipleBar = true;
        _race = dwarfCombat.dwarfStats.race;

        if (_combatStatsList.Count == 0)
        {
            _startTime = Time.time;
            _barName = dwarfCombat.dwarfStats.dwarfName;
            if (dwarfCombat.dwarfStats.race == Race.Orc)
            {
                if (dwarfCombat.dwarfStats.isRare)
                {
                    // A rare orc's name is split at the first space into at most two parts, each
                    // localized separately; "A B C" becomes "A" and "B C".
                    var nameList = dwarfCombat.dwarfStats.dwarfName.Split(' ', 2);
		            if (nameList.Length == 1)
		            {
                        _displayName = LocalizationManager.Instance.GetLocalizedString("Orcs", nameList[0]);;
		            }
                    else
		            {
                        _displayName = LocalizationManager.Instance.GetLocalizedString("Orcs", nameList[0]) + " " + LocalizationManager.Instance.GetLocalizedString("Orcs", nameList[1]);
		            }
                }
                else
                {
                    _displayName = LocalizationManager.Instance.GetLocalizedString("Orcs", dwarfCombat.dwarfStats.dwarfName);   
                }
            }
            else
            {
                _displayName = _barName;
            }
            nameText.text = _displayName;
            dpsText.text = "0 | 0 (0%)";
            iconImage.sprite = Resources.Load<Sprite>("Sprites/Skills/" + DwarfDatabase.ProfessionSymbols[dwarfCombat.dwarfStats.profession]);
            barImage.color = DwarfDatabase.ProfessionColors[dwarfCombat.dwarfStats.profession];
            barImage.fillAmount = 0f;
        }

        _combatStatsList.Add(dwarfCombat.combatStats);
    }

    /// <summary>
    /// The first call configures the bar, and later calls only add another troll's stats to the
    /// list.
    /// </summary>
    public void InitBarTroll(TrollCombat trollCombat, string abilityName, Color barColor)
    {
        if (_combatStatsList.Count > 0)
        {
            _combatStatsList.Add(trollCombat.combatStats);
            return;
        }

        _startTime = Time.time;
        _lastDeathTime = Time.time;
        _abilityName = abilityName;
        _race = Race.Troll;
        _combatStatsList.Add(trollCombat.combatStats);

        // An ability name that matches no case leaves _barName unchanged, so a fresh bar gets a
        // null name.
        switch (_abilityName)
        {
            case "battlecry":
            case "cleave":
                _barName = LocalizationManager.Instance.GetLocalizedString("Raid", abilityName);
                break;
            case "ultimate_bladedance":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Blade Dance");
                break;
        }

        _displayName = _barName;

        nameText.text = _barName;
        dpsText.text = "0 | 0 (0%)";
        // The icon comes from a Resources path built from the raw ability key, not the localized
        // name.
        iconImage.sprite = Resources.Load<Sprite>("raid/" + abilityName);
        barImage.color = barColor;
        barImage.fillAmount = 0f;
    }

    /// <summary>
    /// The first call builds the list and the visuals, and later calls only append another spider.
    /// </summary>
    public void InitBarSpider(SpiderCombat spiderCombat, string abilityName, Color barColor)
    {
        if (_spiderCombatList != null)
        {
            _spiderCombatList.Add(spiderCombat);
            return;
        }
        _spiderCombatList = new List<SpiderCombat>();

        _startTime = Time.time;
        _lastDeathTime = Time.time;
        _abilityName = abilityName;
        _race = Race.Spider;
        _spiderCombatList.Add(spiderCombat);

        switch (_abilityName)
        {
            case "poison_domain":
            case "poison_fangs":
            case "arachnid":
                _barName = LocalizationManager.Instance.GetLocalizedString("Raid", abilityName);
                break;
            case "ultimate_nightfall":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Nightfall");
                break;
        }
        _displayName = _barName;
        nameText.text = _barName;
        dpsText.text = "0 | 0 (0%)";
        iconImage.sprite = Resources.Load<Sprite>("raid/" + abilityName);
        barImage.color = barColor;
        barImage.fillAmount = 0f;
    }


    /// <summary>
    /// A demon bar follows one source, so every call overwrites the previous demon and stats
    /// instead of accumulating.
    /// </summary>
    public void InitBarDemon(DemonCombat demonCombat, string abilityName, Color barColor)
    {
        _startTime = Time.time;
        _lastDeathTime = Time.time;
        _abilityName = abilityName;
        _demonCombat = demonCombat;
        _race = Race.Demon;
        _combatStats = demonCombat.combatStats;

        switch (_abilityName)
        {
            case "heat":
            case "disintegrate":
            case "living_flame":
            case "purging_flames":
            case "trial_by_fire":
                _barName = LocalizationManager.Instance.GetLocalizedString("Raid", abilityName);
                break;
            case "ultimate_avatar_of_fire":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Avatar of Fire");
                break;
        }
        _displayName = _barName;
        nameText.text = _barName;
        dpsText.text = "0 | 0 (0%)";
        iconImage.sprite = Resources.Load<Sprite>("raid/" + abilityName);
        barImage.color = barColor;
        barImage.fillAmount = 0f;
    }

    /// <summary>
    /// Appends stats only, without setting _isMultipleBar or touching the visuals.
    /// </summary>
    public void AddBarOrcAdd(CombatStats combatStats)
    {
        _combatStatsList.Add(combatStats);
    }

    /// <summary>
    /// A dragon bar follows one dragon and overwrites its setup on each call; GetAbilityDamage
    /// later reads the ability key stored here.
    /// </summary>
    public void InitBarDragon(DragonCombat dragonCombat, string abilityName, Color barColor)
    {
        _startTime = Time.time;
        _lastDeathTime = Time.time;
        _abilityName = abilityName;
        _dragonCombat = dragonCombat;
        _race = Race.Dragon;
        _combatStats = dragonCombat.combatStats;

        switch (_abilityName)
        {
            case "dragonstorm":
            case "stormbite":
            case "ashbringer":
            case "dragoncurse":
            case "frozentomb":
            case "mirrorscales":
            case "manaburn":
                _barName = LocalizationManager.Instance.GetLocalizedString("Raid", abilityName);
                break;
            case "ultimate_eruption":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Eruption");
                break;
            case "ultimate_avalanche":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Avalanche");
                break;
            case "ultimate_thunderstorm":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Thunderstorm");
                break;
            case "basic_frost":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Frost");
                break;
            case "basic_thunder":
                _barName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Thunder");
                break;
        }
        _displayName = _barName;
        nameText.text = _barName;
        dpsText.text = "0 | 0 (0%)";
        iconImage.sprite = Resources.Load<Sprite>("raid/" + abilityName);
        barImage.color = barColor;
        barImage.fillAmount = 0f;
    }

    /// <summary>
    /// Picks the damage source by race and then by ability key. A race whose switch finds no
    /// matching key falls through to the dragon switch, and the method returns 0 if nothing
    /// matches.
    /// </summary>
    public double GetAbilityDamage()
    {
        if (_race == Race.Troll)
        {
            // Each troll ability maps to one damage category summed across every troll in the
            // list; for example, battlecry uses ultimate damage and cleave uses auto-attack
            // damage.
            switch (_abilityName)
            {
                case "battlecry":
                    return _combatStatsList.Sum(o => o.battleStats.damageUltimate);
                case "cleave":
                    return _combatStatsList.Sum(o => o.battleStats.damageAutoAttack);
                case "ultimate_bladedance":
                    return _combatStatsList.Sum(o => o.battleStats.damageReflected);
            }
        }
        else if (_race == Race.Spider)
        {
            switch (_abilityName)
            {
                case "poison_domain":
                    return _spiderCombatList.Sum(o => o.poisonDomainDamage);
                case "poison_fangs":
                    return _spiderCombatList.Sum(o => o.poisonFangsDamage);
                case "arachnid":
                    return _spiderCombatList.Sum(o => o.arachnidDamage);
                case "ultimate_nightfall":
                    return _spiderCombatList.Sum(o => o.ultimateDamage);
            }
        }
        else if (_race == Race.Demon)
        {
            switch (_abilityName)
            {
                case "heat":
                    return _combatStats.battleStats.damageDoT;
                case "disintegrate":
                    return _demonCombat.disintegrateDamage;
                case "living_flame":
                    return _demonCombat.livingFlameDamage;
                case "purging_flames":
                    return _combatStats.battleStats.damageAutoAttack;
                case "trial_by_fire":
                    // CombineBattleStats draws on _combatStatsList and the trail rather than
                    // _combatStats, and it also moves dead members into the trail.
                    var trialStats = CombineBattleStats();
                    return trialStats.damageAutoAttack + trialStats.damageUltimate + trialStats.damageDoT + trialStats.damageReflected + trialStats.damageBattlerune + trialStats.damageOther;
                case "ultimate_avatar_of_fire":
                    return _demonCombat.ultimateDamage;
           }
        }
        // Dragon bars land here, as does any earlier race whose key matched nothing.
        switch (_abilityName)
        {
            case "dragonstorm":
                return _dragonCombat.dragonStormDamage;
            case "stormbite":
                return _dragonCombat.stormBiteDamage;
            case "ashbringer":
                return _combatStats.battleStats.damageDoT;
            case "dragoncurse":
                return _dragonCombat.curseOfTheDragonDamage;
            case "frozentomb":
                return _dragonCombat.frozenTombDamage;
            case "mirrorscales":
                return _combatStats.battleStats.damageReflected;
            case "manaburn":
                return _dragonCombat.manaBurnDamage;
            // All three dragon ultimates read the same ultimateDamage counter.
            case "ultimate_eruption":
                return _dragonCombat.ultimateDamage;
            case "ultimate_avalanche":
                return _dragonCombat.ultimateDamage;
            case "ultimate_thunderstorm":
                return _dragonCombat.ultimateDamage;
            case "basic_frost":
                return _combatStats.battleStats.damageAutoAttack;
            case "basic_thunder":
                return _combatStats.battleStats.damageAutoAttack;
        }
        return 0;
    }

    /// <summary>
    /// index is zero-based and fillPercentage is on a 0–100 scale. With index 2 and 37.6, the name
    /// gets "3. ", the text ends in "(38%)" and the fill becomes 0.376.
    /// </summary>
    public void UpdateVisuals(int index, string dpsString, float fillPercentage)
    {
        // Moving the bar among its siblings keeps the on-screen order the same as the rank passed
        // in.
        transform.SetSiblingIndex(index);
        nameText.text = (index + 1) + ". " + _displayName;
        dpsText.text = dpsString + " (" + fillPercentage.ToString("0") + "%)";
        barImage.fillAmount = fillPercentage / 100;
        _currentPercentage = fillPercentage;
    }

    /// <summary>
    /// Checks run in order: a grouped bar first, then a Beastmaster with summons, then the single
    /// stats object.
    /// </summary>
    public CombatStats.BattleStats GetBattleStats()
    {
        if (_isMultipleBar)
        {
            return CombineBattleStats();
        }
        if (_dwarfCombat != null)
        {
            return CombineSummonBattleStats();
        }
        return _combatStats.battleStats;
    }

    /// <summary>
    /// Starts from the trail of dead members' damage and adds every member still in the list. A
    /// member found dead is added to both the result and the trail and then removed, so the next
    /// call counts it once through the trail. For example, with a trail of 100, live A at 50 and
    /// dead B at 30, the result is 180, the trail becomes 130 and only A remains.
    /// </summary>
    private CombatStats.BattleStats CombineBattleStats()
    {
        var battleStats =     new CombatStats.BattleStats
        {
            damageAutoAttack = combinedStatsTrail.damageAutoAttack,
            damageUltimate = combinedStatsTrail.damageUltimate,
            damageDoT = combinedStatsTrail.damageDoT,
            damageReflected = combinedStatsTrail.damageReflected,
            damageBattlerune = combinedStatsTrail.damageBattlerune,
            damageOther = combinedStatsTrail.damageOther
        };

        foreach (var combatStats in _combatStatsList)
        {
            battleStats.damageAutoAttack += combatStats.battleStats.damageAutoAttack;
            battleStats.damageUltimate += combatStats.battleStats.damageUltimate;
            battleStats.damageDoT += combatStats.battleStats.damageDoT;
            battleStats.damageReflected += combatStats.battleStats.damageReflected;
            battleStats.damageBattlerune += combatStats.battleStats.damageBattlerune;
            battleStats.damageOther += combatStats.battleStats.damageOther;
            if (combatStats.IsDead())
            {
                combinedStatsTrail.damageAutoAttack += combatStats.battleStats.damageAutoAttack;
                combinedStatsTrail.damageUltimate += combatStats.battleStats.damageUltimate;
                combinedStatsTrail.damageDoT += combatStats.battleStats.damageDoT;
                combinedStatsTrail.damageReflected += combatStats.battleStats.damageReflected;
                combinedStatsTrail.damageBattlerune += combatStats.battleStats.damageBattlerune;
                combinedStatsTrail.damageOther += combatStats.battleStats.damageOther;

                // This timestamp starts the 60-second countdown that CanBeRemoved checks.
                _lastDeathTime = Time.time;
            }
        }

        // Dead members are removed after the loop, because removing them while iterating with
        // foreach would throw.
        _combatStatsList.RemoveAll(o => o.IsDead());

        return battleStats;
    }

    /// <summary>
    /// Builds fresh totals from the owner's stats and then each summon's stats through
    /// AddSummonStats. Each summon is expected to carry a DwarfCombat component.
    /// </summary>
    private CombatStats.BattleStats CombineSummonBattleStats()
    {
        var battleStats = new CombatStats.BattleStats();
        battleStats.AddSummonStats(_combatStats.battleStats);
        foreach (var summon in _dwarfCombat.summons)
        {
            battleStats.AddSummonStats(summon.GetComponent<DwarfCombat>().combatStats.battleStats);
        }

        return battleStats;
    }

    public string GetBarName()
    {
        return _barName;
    }

    public string GetAbilityName()
    {
        return _abilityName;
    }

    public float GetStartTime()
    {
        return _startTime;
    }

    /// <summary>
    /// Only grouped bars can be dropped, and only when all three conditions hold.
    /// </summary>
    public bool CanBeRemoved()
    {
        if (!_isMultipleBar)
        {
            return false;
        }
        // For example, with an empty list, the last death 61 s ago and 0.3% shown, this returns
        // true. At 0.6% shown, or with the last death 59 s ago, it returns false.
        return _combatStatsList.Count == 0 && Time.time - _lastDeathTime > 60.0f && _currentPercentage < 0.5f;
    }
}

/// <summary>
/// Holds one measurement for a bar: total damage and the time span used to compute its rate.
/// </summary>
public class DPSLog
{
    public double totalDamage;
    public float time;
    public DPSBar dpsBar;

    public DPSLog(DPSBar dpsBar, double totalDamage, float time)
    {
        this.dpsBar = dpsBar;
        this.totalDamage = totalDamage;
        this.time = time;
    }

    /// <summary>
    /// Formats "rate | total" with the rate as damage per unit of time; 1200 damage over 60 gives a
    /// rate of 20. A time of zero produces infinity or NaN from double division rather than an
    /// exception.
    /// </summary>
    public string GetDPSString()
    {
        return UIHelpers.NumberToDisplayString(totalDamage / time) + " | " + UIHelpers.NumberToDisplayString(totalDamage);
    }
}
