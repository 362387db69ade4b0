/*
 * Tracks charges for three team spells (Inferno, Celestial Arrows, Cataclysm), each of which is
 * enabled only when the team's dwarfs cover all three ultimates the spell lists. InitBattlerunes
 * must run first, because it rebuilds the containers and shows the matching UI. Each AddBattlerune
 * call rolls a chance. On success it adds one charge, plus the dwarf's summed attributes as
 * damage, to every enabled rune that lists that dwarf's ultimate. CheckBattlerunes fires a fully
 * charged rune containing the given ultimate: it plays the effect, starts a damage coroutine and
 * then resets that rune's charges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleruneManager : MonoBehaviour
{
    /// <summary>
    /// Percent value: AddBattlerune turns 30 into 0.3 and adds the dwarf's chance-increase stat
    /// divided by 100.
    /// </summary>
    [SerializeField] private static int BASE_BATTLERUNE_CHANCE = 30;

    public BattleruneUI infernoRuneUI;
    public BattleruneUI celestialArrowsRuneUI;
    public BattleruneUI cataclysmRuneUI;

    public BattleruneEffectBehaviour battleruneEffectBehaviour;

    /// <summary>
    /// Keyed by the same rune name strings that the switches, BattleruneClicked and
    /// CheckAddingBattlerune use, so the spellings must match exactly.
    /// </summary>
    private Dictionary<string, BattleruneContainer> _battlerunes = new Dictionary<string, BattleruneContainer>();
    private GameObject _inferno;
    private GameObject _celestialArrow;
    private GameObject _skull;

    private AudioClip _clipInferno;

    /// <summary>
    /// Set once InitBattlerunes enables any rune; while false, AddBattlerune and CheckBattlerunes
    /// return immediately.
    /// </summary>
    private bool _hasActiveBattlerunes;

    void Awake()
    {
        _inferno = Resources.Load("Combat/Prefabs/Inferno") as GameObject;

        _clipInferno = Resources.Load("Sounds/inferno") as AudioClip;

        _celestialArrow = Resources.Load("Combat/Prefabs/CelestialArrow") as GameObject;
        _skull = Resources.Load("Combat/Prefabs/Skull") as GameObject;
    }

    /// <summary>
    /// Per-rune charge state: how many charges each ultimate has added, the damage pooled from
    /// them, and the UI that shows the slots.
    /// </summary>
    public class BattleruneContainer
    {
        public string name;
        public float damage;
        /// <summary>
        /// Writes the player's auto setting only when the value actually changes, and only for the
        /// three known names; any other name just updates the field.
        /// </summary>
        public bool toggleOn
         {
            get {  return _toggleOn; }
            set {  
                if (_toggleOn == value) 
                    return;

                _toggleOn = value;
                
                switch (name)
                {
                    case "Inferno":
                        SaveDataManager.Instance.playerSettings.battleRuneInfernoAuto = value;
                        break;
                    case "Celestial Arrows":
                        SaveDataManager.Instance.playerSettings.battleRuneCelestialArrowsAuto = value;
                        break;
                    case "Cataclysm":
                        SaveDataManager.Instance.playerSettings.battleRuneCataclysmAuto = value;
                        break;
                }
                
            }
        }

        /// <summary>
        /// Runes start switched on, so a fully charged rune fires unless the player turns it off.
        /// </summary>
        private bool _toggleOn = true;
        
        public BattleruneUI battleruneUI;
        /// <summary>
        /// Maximum charges each ultimate may contribute; count holds the same keys and tracks
        /// progress.
        /// </summary>
        public Dictionary<string, int> requirements;
        public Dictionary<string, int> count;
        /// <summary>
        /// Order of the ultimates' slot groups in the UI, used by Activate to number slots.
        /// </summary>
        public List<string> runeOrder;

        public BattleruneContainer(string name, Dictionary<string, int> requirements, List<string> runeOrder, BattleruneUI battleruneUI)
        {
            this.name = name;
            this.requirements = requirements;
            this.runeOrder = runeOrder;
            this.battleruneUI = battleruneUI;
            // Count starts with every required ultimate at zero, so Activate can index it without
            // a missing-key error.
            count = new Dictionary<string, int>();

            foreach (var req in requirements)
            {
                count.Add(req.Key, 0);
            }

            damage = 0;
        }

        /// <summary>
        /// Called after a successful cast: clears all charges and pooled damage and switches every
        /// UI slot off.
        /// </summary>
        public void Reset()
        {
            foreach (var req in requirements)
            {
                count[req.Key] = 0;
            }

            damage = 0;
            
            battleruneUI.DeactivateAllBattlerunes();
        }

        /// <summary>
        /// Ignores the charge once that ultimate is at its cap, so neither count nor damage grows
        /// past the requirement.
        /// </summary>
        public void Activate(string ultimate, float damageToAdd)
        {
            if (count[ultimate] >= requirements[ultimate])
                return;

            
            count[ultimate]++;

            damage += damageToAdd;

            // The UI slot number is this ultimate's count plus the requirements of every ultimate
            // before it in runeOrder. For example, the second Piercing Arrow charge gives 2 + 4
            // (Staggering Shot) = slot 6.
            var index = runeOrder.IndexOf(ultimate);
            var requirementCounter = count[ultimate];
            for (; index > 0; index--)
            {
                requirementCounter += requirements[runeOrder[index - 1]];
            }
            
            battleruneUI.ActivateBattlerune(requirementCounter);
        }
    }
    /// <summary>
    /// Rebuilds all three containers from scratch. Every rune's requirements total 9 (3+3+3, 4+3+2,
    /// 5+2+2), which CheckBattlerunes relies on to detect a full rune.
    /// </summary>
    private void CreateBattleruneData()
    {
        _battlerunes.Clear();
        
        _battlerunes.Add("Inferno", new BattleruneContainer("Inferno", new Dictionary<string, int>(){ 
            { "Phoenix", 3 }, 
            { "Eruption", 3 }, 
            { "Pyromaniac", 3 } 
        }, new List<string>()
        {   
            "Phoenix", 
            "Eruption", 
            "Pyromaniac",
        }, infernoRuneUI));
        
        _battlerunes.Add("Celestial Arrows", new BattleruneContainer("Celestial Arrows", new Dictionary<string, int>(){ 
            { "Staggering Shot", 4 }, 
            { "Piercing Arrow", 3 }, 
            { "Arrowgance", 2 } 
        }, new List<string>()
        {
            "Staggering Shot", 
            "Piercing Arrow", 
            "Arrowgance",
        }, celestialArrowsRuneUI));

        _battlerunes.Add("Cataclysm", new BattleruneContainer("Cataclysm", new Dictionary<string, int>(){ 
            { "Harvest", 5 }, 
            { "Nightmare", 2 }, 
            { "Void Slash", 2 } 
        }, new List<string>()
        {   
            "Harvest", 
            "Nightmare", 
            "Void Slash",
        }, cataclysmRuneUI));
    }

    /// <summary>
    /// Enables each rune whose three required ultimates all appear among the team's ultimates. The
    /// shown chance uses the first dwarf's chance-increase stat. The list is only indexed inside a
    /// branch, and a branch can only be entered when the list contains those ultimates.
    /// </summary>
    public void InitBattlerunes(List<DwarfCombat> dwarfCombats)
    {
        CreateBattleruneData();
        
        var ultimates = new List<string>();
        foreach (var dwarfCombat in dwarfCombats)
        {
            ultimates.Add(dwarfCombat.dwarfStats.ultimate);
        }

        // Duplicate ultimates on the team do no harm; only presence matters.
        if (_battlerunes["Inferno"].requirements.Keys.ToList().All(e => ultimates.Contains(e)))
        {
            infernoRuneUI.gameObject.SetActive(true);
            infernoRuneUI.SetBattleRuneChance(
                BASE_BATTLERUNE_CHANCE + (int)dwarfCombats[0].dwarfStats.GetSecondaryStatValue(SecondaryStat.battleruneChanceIncrease));
            
            _hasActiveBattlerunes = true;
        }
        if (_battlerunes["Celestial Arrows"].requirements.Keys.ToList().All(e => ultimates.Contains(e)))
        {
            celestialArrowsRuneUI.gameObject.SetActive(true);
            celestialArrowsRuneUI.SetBattleRuneChance(
                BASE_BATTLERUNE_CHANCE + (int)dwarfCombats[0].dwarfStats.GetSecondaryStatValue(SecondaryStat.battleruneChanceIncrease));
            
            _hasActiveBattlerunes = true;
        }
        if (_battlerunes["Cataclysm"].requirements.Keys.ToList().All(e => ultimates.Contains(e)))
        {
            cataclysmRuneUI.gameObject.SetActive(true);
            cataclysmRuneUI.SetBattleRuneChance(
                BASE_BATTLERUNE_CHANCE + (int)dwarfCombats[0].dwarfStats.GetSecondaryStatValue(SecondaryStat.battleruneChanceIncrease));
            
            _hasActiveBattlerunes = true;
        }
    }
    /// <summary>
    /// One roll per call; if it passes, every active rune that lists this dwarf's ultimate gains a
    /// charge.
    /// </summary>
    public void AddBattlerune(DwarfCombat dwarfCombat)
    {
        if (!_hasActiveBattlerunes)
            return;
        
        // For example, a stat of 10 gives 0.3 + 0.1 = 0.4, so a roll of 0.4 or lower adds a
        // charge.
        var chance = BASE_BATTLERUNE_CHANCE/100f + dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.battleruneChanceIncrease)/100;
        
        var value = UnityEngine.Random.Range(0f, 1f);
        
        if (value > chance)
            return;

        // Uses the UI object's active state as the record of which runes InitBattlerunes enabled.
        if (infernoRuneUI.gameObject.activeInHierarchy)
        {
            CheckAddingBattlerune(dwarfCombat, "Inferno");
        }
        if (celestialArrowsRuneUI.gameObject.activeInHierarchy)
        {
            CheckAddingBattlerune(dwarfCombat, "Celestial Arrows");
        }
        if (cataclysmRuneUI.gameObject.activeInHierarchy)
        {
            CheckAddingBattlerune(dwarfCombat, "Cataclysm");
        }
    }

    private void CheckAddingBattlerune(DwarfCombat dwarfCombat, string battleruneName)
    {
        var dwarfUltimate = dwarfCombat.dwarfStats.ultimate;

        // Dictionary keys are unique, so this calls Activate at most once per rune.
        foreach (var ultimate in _battlerunes[battleruneName].requirements)
        {
            if (ultimate.Key != dwarfUltimate)
                continue;

            // Each charge adds the dwarf's intelligence, dexterity and strength to the rune's
            // pooled damage.
            var dwarfDamage = dwarfCombat.dwarfStats.intelligence
                              + dwarfCombat.dwarfStats.dexterity
                              + dwarfCombat.dwarfStats.strength;
            
            _battlerunes[battleruneName].Activate(dwarfUltimate, dwarfDamage);
        }
    }

    /// <summary>
    /// Returns true only when a rune actually cast.
    /// </summary>
    public bool CheckBattlerunes(string ultimate, DwarfCombat dwarfCombat)
    {
        if (!_hasActiveBattlerunes)
            return false;
        
        foreach (var battlerune in _battlerunes)
        {
            // A sum of 9 means every ultimate reached its cap. The first matching full rune
            // decides the result; if it is toggled off or its effect cannot play, false is
            // returned without checking any other rune.
            if (battlerune.Value.requirements.Keys.ToList().Contains(ultimate) && battlerune.Value.count.Values.Sum() == 9)
            {
                return ActivateBattlerune(dwarfCombat, battlerune.Value);
            }
        }
        return false;
    }
    
    /// <summary>
    /// Called from the UI with a name matching a dictionary key.
    /// </summary>
    public void BattleruneClicked(string battleruneName, bool toggleOn)
    {
        _battlerunes[battleruneName].toggleOn = toggleOn;
    }
    
    private bool ActivateBattlerune(DwarfCombat dwarfCombat, BattleruneContainer battleruneContainer)
    {
        bool success = false;
        
        if (battleruneContainer.toggleOn == false)
            return false;

        switch (battleruneContainer.name)
        {
            case "Inferno":
                success = ActivateInferno(dwarfCombat);
                break;
            case "Celestial Arrows":
                success = ActivateCelestialArrows(dwarfCombat);
                break;
            case "Cataclysm":
                success = ActivateCataclysm(dwarfCombat);
                break;
        }

        // Charges are kept when the cast fails, so the rune can fire on a later check.
        if (success)
        {
            battleruneContainer.Reset();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fails without starting the coroutine when PlayEffect returns false.
    /// </summary>
    private bool ActivateCataclysm(DwarfCombat dwarfCombat)
    {
        if (!battleruneEffectBehaviour.PlayEffect("battlerune_cataclysm_effect"))
            return false;
        
        var frontLine = BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).FindFrontline();
        var startPos = frontLine != null ? (Vector2)frontLine.transform.position : (Vector2)dwarfCombat.transform.position;
        startPos.y = dwarfCombat.dwarfStats.GetGround();

        StartCoroutine(CataclysmRoutine(dwarfCombat, _battlerunes["Cataclysm"].damage));
        return true;
    }

    /// <summary>
    /// Launches 20 skulls from the caster at 0.1 s intervals. Every skull shares one container
    /// carrying the rune's full pooled damage as true Dark damage.
    /// </summary>
    private IEnumerator CataclysmRoutine(DwarfCombat dwarfCombat, float damage)
    {
        float fractualDamage = damage;

        BattleManager.Instance.StartBattleruneSpell();
        // Waits until Time.timeScale is nonzero before spawning anything.
        while (Time.timeScale == 0)
        {
            yield return null;
        }
        const float throwAngle = 70f;
        float forceScale = .3f;
        Vector3 alongAxis = new Vector3(0, 0, 1);
        Quaternion rotation = Quaternion.AngleAxis(throwAngle, alongAxis);

        var attackEffects = new DamageAndEffectContainer(dwarfCombat, fractualDamage);
        attackEffects.damageType = DamageType.Dark;
        attackEffects.isBlockable = false;
        attackEffects.isDodgeable = false;
        attackEffects.canCrit = false;
        attackEffects.isTrueDamage = true;
        attackEffects.impactForce = Vector2.zero;
        attackEffects.source = "Battlerune";

        // The impulse keeps its 70° direction while its size grows each throw, so later skulls fly
        // farther.
        for (int i = 0; i < 20; i++)
        {
            var skull = Instantiate(_skull, dwarfCombat.transform.position, rotation);
            
            Vector2 throwForce;
            throwForce.x = forceScale * Mathf.Cos(throwAngle * Mathf.Deg2Rad);
            throwForce.y = forceScale * Mathf.Sin(throwAngle * Mathf.Deg2Rad);
            skull.GetComponent<Rigidbody2D>().AddForce(throwForce, ForceMode2D.Impulse);
            
            skull.GetComponent<SkullBehaviour>().Initialize(attackEffects);
            
            // forceScale goes 0.3, then +1/10 = 0.4, then +1/11 ≈ 0.491, with smaller steps after
            // that.
            forceScale += 1f / (i + 10);

            yield return new WaitForSeconds(0.1f);
        }
    }
    
    /// <summary>
    /// Targets one unit left of the opposing front line, or one unit right of the caster when there
    /// is none, placed at the caster's ground height.
    /// </summary>
    private bool ActivateCelestialArrows(DwarfCombat dwarfCombat)
    {
        if (!battleruneEffectBehaviour.PlayEffect("battlerune_celestial_arrows_effect"))
            return false;

        var frontLine = BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).FindFrontline();
        
        var startPos = (Vector2)dwarfCombat.transform.position;
        if (frontLine != null)
        {
            startPos = (Vector2)frontLine.transform.position;
            startPos = new Vector2(startPos.x - 1, startPos.y);
        } else
        {
            startPos = new Vector2(startPos.x + 1, startPos.y);
        }
        
        startPos.y = dwarfCombat.dwarfStats.GetGround() ;
        
        StartCoroutine(CelestialArrowsRoutine(dwarfCombat, startPos, _battlerunes["Celestial Arrows"].damage));
        return true;
    }

    private IEnumerator CelestialArrowsRoutine(DwarfCombat dwarfCombat, Vector2 startPos, float damage)
    {
        // Each arrow hit deals half of the pooled damage.
        float fractualDamage = damage / 2;

        BattleManager.Instance.StartBattleruneSpell();
        while (Time.timeScale == 0)
        {
            yield return null;
        }
        
        var attackEffects = new DamageAndEffectContainer(dwarfCombat, fractualDamage);
        attackEffects.damageType = DamageType.Holy;
        attackEffects.isBlockable = false;
        attackEffects.isDodgeable = false;
        attackEffects.canCrit = false;
        attackEffects.isTrueDamage = true;
        attackEffects.impactForce = Vector2.zero;
        attackEffects.source = "Battlerune";
        
        // Arrows spawn 1.4 units above the point where their damage is later checked.
        var arrowPos = new Vector2(startPos.x, startPos.y + 1.4f);
        var damagePos = new Vector2(startPos.x, startPos.y);
        // Spawns 40 arrows 0.05 s apart (about 2 s), each advancing right by 0.15–0.35 with ±0.2
        // vertical jitter. The arrow position and the damage position shift together.
        for (int i = 0; i < 40; i++)
        {
            Instantiate(_celestialArrow, arrowPos, Quaternion.identity);
            // Damage is checked 0.2 s after each spawn, at the position captured now.
            StartCoroutine(DelayedCelestialArrowDamage(dwarfCombat, attackEffects, damagePos));

            var offset = UnityEngine.Random.Range(-0.2f, 0.2f);
            var spacing = UnityEngine.Random.Range(0.15f, 0.35f);
            
            arrowPos.x += spacing;
            arrowPos.y = startPos.y + 1.4f + offset;

            damagePos.x += spacing;
            damagePos.y = startPos.y + offset;

            yield return new WaitForSeconds(0.05f);

        }
    }

    /// <summary>
    /// Hits every collider on the opposing team's layer within a 0.1 × 1 box; colliders without a
    /// DwarfCombat are skipped.
    /// </summary>
    private IEnumerator DelayedCelestialArrowDamage(DwarfCombat dwarfCombat, DamageAndEffectContainer attackEffects, Vector2 damagePos)
    {
        yield return new WaitForSeconds(0.2f);
        DwarfCombat enemyDwarfCombat = null;
        
        var combatRayLayerMask = 0;
        if (dwarfCombat.isPlayer)
            combatRayLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        else
            combatRayLayerMask = 1 << LayerMask.NameToLayer("Player");
            
        foreach (var hit in Physics2D.OverlapBoxAll(damagePos, new Vector2(0.1f, 1f), 0, combatRayLayerMask))
        {
            enemyDwarfCombat = hit.GetComponent<DwarfCombat>();
            if (enemyDwarfCombat == null) 
                continue;
            
            enemyDwarfCombat.ReceiveDamage(attackEffects, true);
        }
    }
    
    /// <summary>
    /// Places the inferno 2.88 units right of and 0.12 units below the caster.
    /// </summary>
    private bool ActivateInferno(DwarfCombat dwarfCombat)
    {
        if (!battleruneEffectBehaviour.PlayEffect("battlerune_inferno_effect"))
            return false;
        
        var startPos = (Vector2)dwarfCombat.transform.position;

        startPos.y -= 0.12f;
        startPos.x += 2.88f;

        StartCoroutine(InfernoRoutine(dwarfCombat, startPos, _battlerunes["Inferno"].damage));
        return true;
    }

    /// <summary>
    /// Plays the sound, spawns the visual, shakes the camera and then applies damage five times:
    /// once immediately and four more at 0.3 s intervals.
    /// </summary>
    private IEnumerator InfernoRoutine(DwarfCombat dwarfCombat, Vector2 startPos, float damage)
    {
        float fractualDamage = damage / 2;

        BattleManager.Instance.StartBattleruneSpell();
        while (Time.timeScale == 0)
        {
            yield return null;
        }

        dwarfCombat.attackAudio.clip = _clipInferno;
        dwarfCombat.attackAudio.Play();

        var attackEffects = new DamageAndEffectContainer(dwarfCombat, damage);
        attackEffects.damageType = DamageType.Fire;
        attackEffects.isBlockable = false;
        attackEffects.isDodgeable = false;
        attackEffects.canCrit = false;
        attackEffects.isTrueDamage = true;
        attackEffects.impactForce = Vector2.zero;
        attackEffects.source = "Battlerune";
        
        Instantiate(_inferno, startPos, Quaternion.identity);
        dwarfCombat.teamManager.ShakeCamera(0.2f, 0.1f);
        
        // ApplyInfernoDamage receives the container and, separately, half of the pooled damage for
        // each tick.
        BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).ApplyInfernoDamage(attackEffects, startPos, fractualDamage);
        
        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(.3f);
            BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).ApplyInfernoDamage(attackEffects, startPos, fractualDamage);
        }

    }
}
