/*
 * Runs a single battle scene as a scene-wide singleton. It holds the two TeamManagers registered
 * through SetManager, and it drives the time scale for speed settings, pause, bullet time and the
 * battlerune spell. Each frame it checks the sudden-death timer, the retreat countdown, the UI
 * text and whether enemies have crossed the player's front. Teams report losses through
 * SetDefeated, and LateUpdate turns the first reported defeat into one BattleOver call, which
 * saves settings, settles gold, experience and loot in MainManager, and ends the scene. Glacier
 * battles run a weather coroutine, and the fading and flickering coroutines share one busy flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Rendering.Universal;
using Unity.Mathematics;
using System.Linq;
using System;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject and leaves this reference
    /// unchanged.
    /// </summary>
    public static BattleManager Instance;

    /// <summary>
    /// Both managers stay null until SetManager is called for each side. The snowstorm, the Endless
    /// UI update and BattleOver dereference them without a null check; CheckFrontlines and
    /// GetFrontlineEnemy guard against null.
    /// </summary>
    private TeamManager managerPlayer;
    private TeamManager managerEnemy;
    public GameObject victoryEffect;
    public ButtonIncreaseBattle buttonIncreaseBattle;
    public ButtonCharge buttonCharge;
    public GameObject retreatButton;
    public GameObject overlayUI;
    public GameObject enemyTeamHealthBar;
    public GameObject endlessCounterObject;
    public TMP_Text speedText;
    public TMP_Text battleTimeText;
    public ParticleSystem snowParticleSystem;


    /// <summary>
    /// Items dropped so far this battle. BattleOver hands this list to MainManager, or clears it
    /// first when the outcome forfeits loot.
    /// </summary>
    private List<Item> _loot = new List<Item>();
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    public DeployEternal deployEternal;
    public DeployOrcs deployOrcs;
    public DPSMeter dpsMeterDwarves;
    public DPSMeter dpsMeterOrcs;

    [SerializeField] private Transform battleAnnouncement;
    private float _suddenDeathTime, _battleTime, _announcementTime;
    private BattleAnnouncement _lastAnnouncement;
    private bool _suddenDeath;
    private bool _suddenDeathAvailable;
    private int _itemCounter;
    private bool _displayAnnouncement;
    private int _battleSpeed;
    /// <summary>
    /// -20 is the idle sentinel. A positive value is the remaining slow-motion time; see
    /// CheckBulletTime.
    /// </summary>
    private float _bulletTime = -20f;
    private float _currentBattleTime;
    private bool _showUI;
    private string _speedNumString = "1";
    private bool _autoprogressOn;
    private bool _retreat;
    /// <summary>
    /// Holds only the 4-second delay until RetreatButton adds the press time, turning it into an
    /// absolute Time.time deadline.
    /// </summary>
    private float _retreatTimer = 4f;
    private int _retreatCounter;
    private float _retreatAnnouncementTimer;
    private List<string> _retreatAnnouncements;
    private float _frontlineTimer;
    private float _dropChance;
    private float _dropChanceMythril;
    private MainManager.Biome _biome;
    private float _lightSourceIntensityOrig;
    private bool _battleruneActive;
    private bool _changeLightingCoroutineActive;
    private EndlessCounter _endlessCounter;
    private float _checkEnemyFrontlineTimer;
    private float _lastEnemyFrontlineCheck;

    public UnityEngine.Rendering.Universal.Light2D globalLightSource;
    public ParticleSystem leafParticleSystem;

    private bool _isRaid;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        _endlessCounter = endlessCounterObject.GetComponent<EndlessCounter>();
        _itemCounter = 0;

        _announcementTime = 0;
        _displayAnnouncement = true;  //use this to stop any other announcements from overriding special announcements

        // Both drop chances are fixed once per battle from the current level.
        _dropChance = ItemHelpers.Instance.GetDropChance((int)MainManager.Instance.level);
        _dropChanceMythril = ItemHelpers.Instance.GetMythrilDropChance((int)MainManager.Instance.level);

        // Stays -1 unless an Endless battle ends with dwarves still alive, in which case
        // BattleOver stores the number of waves gained.
        MainManager.Instance.levelIncreaseFromEndless = -1;
        _localizedStrings.Add("time", LocalizationManager.Instance.GetLocalizedString("Battlefield", "time"));
        _localizedStrings.Add("speed", LocalizationManager.Instance.GetLocalizedString("Battlefield", "speed"));

        // CheckRetreat shows only entries 0 to 3 (the flee message, then 3, 2, 1), one per second.
        int fleeIndex = UnityEngine.Random.Range(0, DwarfDatabase.FleeMessages.Count);
        _retreatAnnouncements = new List<string>()
        {
            DwarfDatabase.FleeMessages[fleeIndex],  //flee
            "3",  //3
            "2",  //2
            "1",  //1
            "0",  //0
        };
        // The first frontline check waits one second after Awake; afterwards CheckFrontlines
        // throttles itself.
        _frontlineTimer = Time.time + 1f;

        // Endless, Orc and Brawl are non-raid; every other battle type counts as a raid.
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless || MainManager.Instance.battleType == MainManager.BattleType.Orc || MainManager.Instance.battleType == MainManager.BattleType.Brawl)
        {
            _isRaid = false;
        }
        else
        {
            _isRaid = true;
        }

        _biome = MainManager.Instance.GetBiome();
        if (_biome == MainManager.Biome.Glacier)
        {
            snowParticleSystem.gameObject.SetActive(true);
            // The handle is kept so OnDestroy can stop the endless weather loop.
            _glacierWeatherCoroutine = StartCoroutine(GlacierWeatherRoutine());
        }
        if (_biome == MainManager.Biome.Forest)
        {
            leafParticleSystem.gameObject.SetActive(true);
        }

    }

    private void OnDestroy()
    {
        if(_glacierWeatherCoroutine != null)
        {
            StopCoroutine(_glacierWeatherCoroutine);
        }
    }


    private void Start()
    {
        _lightSourceIntensityOrig = globalLightSource.intensity;

        _suddenDeath = false;

        // The charge button unlocks 60 seconds after start. Endless uses float.MaxValue, so sudden
        // death never becomes available there.
        _suddenDeathTime = Time.time + 60;
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            _suddenDeathTime = float.MaxValue;
        }

        // Start reference for GetBattleDuration and the on-screen clock; it is read from scaled
        // Time.time.
        _battleTime = Time.time;

        MainManager.Instance.ResetMythrilLoot();

        if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            enemyTeamHealthBar.gameObject.SetActive(false);
        }
        else
        {
            endlessCounterObject.gameObject.SetActive(false);
        }
        SoundManager.Instance.PlayBattleTheme();

        _battleSpeed = SaveDataManager.Instance.playerSettings.battleSpeed;
        // Caps a saved speed index that is above the allowed maximum of 5.
        if(_battleSpeed > GetMaxBattleSpeed())
        {
            _battleSpeed = GetMaxBattleSpeed();
        }
        ApplyBattleSpeed();

        if(SaveDataManager.Instance.playerSettings.autoprogressBattle == "on")
        {
            _autoprogressOn = true;
        }
        else
        {
            _autoprogressOn = false;
        }

        int startAnnouncementID = UnityEngine.Random.Range(0, DwarfDatabase.BattleStartMessages.Count);
        DisplayAnnouncement(DwarfDatabase.BattleStartMessages[startAnnouncementID], Color.yellow);

    }

    public bool IsRaid()
    {
        return _isRaid;
    }

    public void SnowstormDragon()
    {
        StartCoroutine(SnowstormRoutine(10));
    }
    /// <summary>
    /// A storm raises snow emission to 150 and wind to -25 and fades the light to 0.75 over 2 s. It
    /// then applies one tick per second to the player team, and finally restores the particle
    /// values and fades the light back.
    /// </summary>
    private IEnumerator SnowstormRoutine(float duration)
    {
        var particleEmission = snowParticleSystem.emission;
        // Reads the .constant values, so the originals come back as constant curves.
        float emissionRateOrig = particleEmission.rateOverTime.constant;
        particleEmission.rateOverTime = 150;
        var forceOverLifetime = snowParticleSystem.forceOverLifetime;
        float forceOverLifetimeOrigX = forceOverLifetime.x.constant;
        forceOverLifetime.x = -25;

        // Overwrites the stored intensity with the pre-storm level. EndBattleruneSpell also fades
        // back to this same field.
        _lightSourceIntensityOrig = globalLightSource.intensity;
        StartCoroutine(GraduallyChangeIntensityToValue(0.75f, 2));

        // The duration is truncated to whole ticks. For example, 10 gives ticks 0 to 9, with
        // Chilled applied at 0, 3, 6 and 9 (four times), while 7.8 gives 7 ticks.
        for (int i = 0; i < (int)duration; i++)
        {
            foreach (DwarfCombat d in managerPlayer.teamMembersCombat)
            {
                if (d.dwarfStats.isDead || d.readyForCombat == false) { continue; }

                if (i % 3 == 0)
                {
                    d.statusHandler.ApplyDebuff(StatusHandler.Debuff.Chilled, 5, null, 1, 0);
                }

                d.ApplyImpact(new Vector2(-100, 0), ForceMode2D.Force);
            }
            yield return new WaitForSeconds(1);
        }

        particleEmission.rateOverTime = emissionRateOrig;
        forceOverLifetime.x = forceOverLifetimeOrigX;

        // If another lighting coroutine holds the busy flag at this moment, this fade back is
        // dropped and the light keeps its current intensity.
        StartCoroutine(GraduallyChangeIntensityToValue(_lightSourceIntensityOrig, 2));
    }

    public void StartBattleruneSpell()
    {
        _battleruneActive = true;
        // Time stops completely. PauseButton refuses to act while this is active.
        Time.timeScale = 0f;
        globalLightSource.intensity = 0.5f;
    }

    public void EndBattleruneSpell()
    {
        // The speed is restored before the fade starts because fades advance by scaled
        // Time.deltaTime and would not progress at time scale 0.
        ApplyBattleSpeed();
        StartCoroutine(GraduallyChangeIntensityToValue(_lightSourceIntensityOrig, 0.5f));
        _battleruneActive = false;
    }

    private Coroutine _glacierWeatherCoroutine;
    private Coroutine _cleanUpCoroutine;

    private IEnumerator CleanUpRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(305);
            Resources.UnloadUnusedAssets();

            GC.Collect();
        }
    }

    private IEnumerator GlacierWeatherRoutine()
    {
        // Starts with a 5 to 15 s calm spell, then alternates phases: a storm lasting 5 to 20 s,
        // then a calm spell of 5 to 20 s.
        float duration = UnityEngine.Random.Range(5f, 15f);
        bool snowStormActive = false;
        yield return new WaitForSeconds(duration);

        while (true)
        {
            duration = UnityEngine.Random.Range(5f, 20f);
            snowStormActive = !snowStormActive;
            if (snowStormActive)
            {
                StartCoroutine(SnowstormRoutine(duration));
            }
            
            // The storm's own loop runs whole seconds only, so it ends at or just before this
            // wait.
            yield return new WaitForSeconds(duration);
        }
    }
            
    private IEnumerator GraduallyChangeIntensityToValue(float targetValue, float duration)
    {
        // Only one lighting coroutine runs at a time; a request made while one is busy is dropped,
        // not queued.
        if (_changeLightingCoroutineActive) { yield break; }
        _changeLightingCoroutineActive = true;

        float currentTime = 0;
        float start = globalLightSource.intensity;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // Mathf.Lerp clamps t to [0, 1], so an overshoot on the last frame still lands exactly
            // on the target.
            globalLightSource.intensity = Mathf.Lerp(start, targetValue, currentTime / duration);
            yield return null;
        }

        _changeLightingCoroutineActive = false;
    }

    public void Flicker(float duration, float intensity, Color color, int repeat)
    {
        // Checked here as well so no coroutine is started at all while the light is busy.
        if (_changeLightingCoroutineActive) { return; }

        StartCoroutine(FlickerRoutine(duration, intensity, color, repeat));
    }

    private IEnumerator FlickerRoutine(float duration, float intensity, Color color, int repeat)
    {
        if (_changeLightingCoroutineActive) { yield break; }
        _changeLightingCoroutineActive = true;

        float originalIntensity = globalLightSource.intensity;
        Color originalColor = globalLightSource.color;

        // With repeat 3 the sequence is on, wait, off, wait, on, wait, off, wait, on, wait, off;
        // there is no trailing wait after the last flash. A repeat of 0 does nothing and just
        // releases the flag.
        for (int i = 0; i < repeat; i++)
        {
            globalLightSource.intensity = intensity;
            globalLightSource.color = color;

            yield return new WaitForSeconds(duration);

            globalLightSource.intensity = originalIntensity;
            globalLightSource.color = originalColor;

            if (i == repeat - 1)
            {
                break;
            }

            yield return new WaitForSeconds(duration);
        }

        _changeLightingCoroutineActive = false;
    }

    public void SetManager(TeamManager manager, bool isPlayer)
    {
        if (isPlayer)
        {
            managerPlayer = manager;
        }
        else
        {
            managerEnemy = manager;
        }
    }

    /// <summary>
    /// Passing true returns the enemy manager, and passing false returns the player's.
    /// </summary>
    public TeamManager GetTeamManagerOpponent(bool isPlayer)
    {
        if (isPlayer)
        {
            return managerEnemy;
        }
        else
        {
            return managerPlayer;
        }

    }

    public void ChargeOrder()
    {
        // This one flag is what isSuddenDeath returns for both sides, but only the player manager
        // is told to activate. Hiding the button keeps the order to one use.
        _suddenDeath = true;
        managerPlayer.ActivateSuddenDeath();

        buttonCharge.gameObject.SetActive(false);

    }

    public void IncreaseBattle()
    {
        deployEternal.IncreaseLevel();

        buttonIncreaseBattle.gameObject.SetActive(false);
    }

    public void IndicateBattleCanIncrease()
    {
        buttonIncreaseBattle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switching on checks at once for a pending level-up and hides the manual button. Switching
    /// off leaves the button as it is.
    /// </summary>
    public void ToggleAutoprogression(bool toggleOn)
    {
        _autoprogressOn = toggleOn;
        if (toggleOn)
        {
            deployEternal.CheckLevelUp();
            buttonIncreaseBattle.gameObject.SetActive(false);
        }
    }

    public bool IsAutoprogressionOn()
    {
        return _autoprogressOn;
    }

    /// <summary>
    /// Runs from LateUpdate once, on the first frame a defeat flag is set.
    /// </summary>
    public void BattleOver(bool isPlayer)
    {
        // Resets the time scale so the next scene does not inherit a pause, bullet time or a speed
        // multiplier.
        Time.timeScale = 1;

        SaveDataManager.Instance.playerSettings.battleSpeed = _battleSpeed;
        dpsMeterDwarves.SavePositionToPlayerSettings();
        dpsMeterOrcs.SavePositionToPlayerSettings();


        // Saved as the inverse of _showUI, so if ShowUI was never called, hideBattleUI is saved as
        // "on".
        if (_showUI)
        {
            SaveDataManager.Instance.playerSettings.hideBattleUI = "off";
        }
        else
        {
            SaveDataManager.Instance.playerSettings.hideBattleUI = "on";
        }

        if (_autoprogressOn)
        {
            SaveDataManager.Instance.playerSettings.autoprogressBattle = "on";
        }
        else
        {
            SaveDataManager.Instance.playerSettings.autoprogressBattle = "off";
        }

        SaveDataManager.Instance.SavePlayerSettings(false);

        float btime = GetBattleDuration();

        double exp = 0;

        MainManager.Instance.IndicateBattleOver();

        if (MainManager.Instance.battleType == MainManager.BattleType.Brawl)
        {
            //Nothing, just ending a battle here, no rewards
        }
        else if (MainManager.Instance.battleType == MainManager.BattleType.Endless && managerPlayer.GetNumMembersAlive() > 0)
        {
            // For example, with a base level of 10 and the deployer at 13, the value is 3 waves
            // gained.
            MainManager.Instance.levelIncreaseFromEndless = deployEternal.GetCurrentLevel() - MainManager.Instance.level;

            // Rewards need at least one wave gained or the increase button currently showing.
            // Otherwise loot and mythril are discarded, and a retreat from Endless with survivors
            // also lands in this branch.
            if (MainManager.Instance.levelIncreaseFromEndless > 0 || buttonIncreaseBattle.gameObject.activeInHierarchy)
            {
                MainManager.Instance.AddGold(managerEnemy.totalBounty);
                exp = managerEnemy.totalExp;
            }
            else
            {
                _loot.Clear();
                MainManager.Instance.SetLoot(_loot);
                MainManager.Instance.ResetMythrilLoot();
            }
        }
        else if (isPlayer)
        {
            _loot.Clear();    //player has been wiped out by the Orcs
            MainManager.Instance.SetLoot(_loot);
            MainManager.Instance.ResetMythrilLoot();
        }
        else
        {
            // The enemy side was wiped out. Experience comes from the next-battle value rather
            // than from the enemy's totalExp.
            MainManager.Instance.AddGold(managerEnemy.totalBounty);
            exp = MainManager.Instance.GetNextBattleExp();
        }
        MainManager.Instance.lastBattleTime = btime;
        MainManager.Instance.SetLastBattleExp((int)exp);
        MainManager.Instance.SetBattleStats(managerPlayer.GetBattleStats(), managerPlayer.GetBattleDeaths());
        MainManager.Instance.totalBattleStats["totalOrcHealth"] = managerEnemy.totalHealthKilled;

        // Called again for every outcome; when the loot was forfeited, this hands over the
        // now-empty list.
        MainManager.Instance.SetLoot(_loot);

        SceneControlManager.Instance.EndBattle();
    }

    public int GetCurrentWavesDefeated()
    {
        if(MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            // Waves gained beyond the starting level; every other battle type counts as exactly
            // one wave.
            return deployEternal.GetCurrentLevel() - MainManager.Instance.level;
        }
        else
        {
            return 1;
        }
    }

    public float GetBattleDuration()
    {
        return Time.time - _battleTime;
    }

    public double GetCurrentBounty()
    {
        return managerEnemy.totalBounty;
    }

    public void Victory()
    {
        foreach(DwarfCombat d in managerPlayer.teamMembersCombat)
        {
            d.statusHandler.RemoveAllDebuffs(true);
        }
        victoryEffect.SetActive(true);
    }
    public void DisplayAnnouncement(string displayText, Color textColor, int priority = 0)
    {



        if(!_displayAnnouncement) { return; }

        // A second announcement within 0.5 s replaces the last one only if its priority is equal
        // or higher; otherwise it is dropped. For example, the retreat countdown at 150 overrides
        // a priority-0 message.
        if (Time.time < _announcementTime + 0.5)
        {
            //Prevent the spam of multiple announcements
            if (_lastAnnouncement != null && _lastAnnouncement.priority <= priority)
            {
                Destroy(_lastAnnouncement.gameObject);
            }
            else
            {
                return;
            }
        }

        Transform ann = Instantiate(battleAnnouncement, Vector3.zero, Quaternion.identity);
        BattleAnnouncement announcement = ann.GetComponent<BattleAnnouncement>();
        
        if (priority > 100)
        {
            // A priority above 100 also sets the text size as a rich-text percentage; for example,
            // 150 becomes "<size=150%>".
            string size = "<size=" + priority + "%>";
            announcement.SetupAnnouncement(displayText, textColor, size);
        }
        else
        {
            announcement.SetupAnnouncement(displayText, textColor);            
        }
        announcement.priority = priority;
        _lastAnnouncement = announcement;
        _announcementTime = Time.time;
    }

    private void Update()
    {
        // The flag makes this unlock happen only once.
        if(_suddenDeathAvailable == false && Time.time > _suddenDeathTime)
        {
            _suddenDeathAvailable = true;
            buttonCharge.gameObject.SetActive(true);
        }

        CheckBulletTime();

        UpdateUI();

        CheckRetreat();

        CheckFrontlines();
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so defeats reported this frame are seen. The player
        // check comes first, so if both sides fall in the same frame, it counts as a player loss.
        if (_battleOverHandled) { return; }
        if (_playerDefeated)
        {
            _battleOverHandled = true;
            BattleOver(true);
        }
        else if (_enemyDefeated)
        {
            _battleOverHandled = true;
            BattleOver(false);
        }
    }

    private bool _battleOverHandled;
    private bool _playerDefeated;
    private bool _enemyDefeated;
    public void SetDefeated(bool isPlayer)
    {
        if (isPlayer)
        {
            _playerDefeated = true;
        }
        else
        {
            _enemyDefeated = true;
        }
    }

    private void CheckRetreat()
    {
        if(!_retreat) { return; }

        // The timer starts at the press time and steps by 1 after each display, giving one entry
        // per second; the counter stops after the fourth entry.
        if(_retreatAnnouncementTimer < Time.time && _retreatCounter < 4)
        {
            _retreatAnnouncementTimer++;
            DisplayAnnouncement(_retreatAnnouncements[_retreatCounter], Color.cyan, 150);
            _retreatCounter++;
        }
        // Four seconds after the press, this flags a player defeat, and the next LateUpdate ends
        // the battle.
        if(Time.time > _retreatTimer)
        {
            SetDefeated(true);
        }
    }

    public void ShowUI(bool value)
    {
        _showUI = value;

        if (_showUI)
        {
            overlayUI.SetActive(true);
        }
        else
        {
            overlayUI.SetActive(false);
        }



    }

    private void CheckBulletTime()
    {
        // Counts down by scaled deltaTime. At the 0.25 time scale, a duration of 1 lasts about 4
        // real seconds. The first frame at or below 0 restores the chosen speed once and parks the
        // value at -20.
        if (_bulletTime > 0)
        {
            _bulletTime -= Time.deltaTime;
        }
        else if (_bulletTime > -10)
        {
            ApplyBattleSpeed();
            _bulletTime = -20;
        }
    }

    private void ApplyBattleSpeed()
    {
        // Index to time scale: 0 gives 0.5, 1 gives 1, 2 gives 1.5, 3 gives 2, 4 gives 3 and 5
        // gives 4.
        if (_battleSpeed == 0)
        {
            Time.timeScale = 0.5f;
            _speedNumString = "0.5";
        }
        else if (_battleSpeed == 1)
        {
            Time.timeScale = 1f;
            _speedNumString = "1";
        }
        else if (_battleSpeed == 2)
        {
            Time.timeScale = 1.5f;
            _speedNumString = "1.5";
        }
        else
        {
            Time.timeScale = _battleSpeed - 1;
            _speedNumString = (_battleSpeed - 1).ToString();
        }
    }

    private int GetMaxBattleSpeed()
    {
        return 5;
    }

    private void UpdateUI()
    {
        _currentBattleTime = Time.time - _battleTime;

        // For example, 125.7 s becomes minutes 2 and seconds 5, shown as "2:05".
        int minutes = Mathf.FloorToInt(_currentBattleTime / 60);
        int seconds = Mathf.FloorToInt(_currentBattleTime) % 60;

        battleTimeText.text = string.Format("{0}:{1}", minutes, seconds.ToString("00"));
        speedText.text = _speedNumString + "";

        if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            _endlessCounter.UpdateWaveCounter(deployEternal.GetCurrentLevel());

            _endlessCounter.orcsSlayn = (int)managerEnemy.totalExp;
            _endlessCounter.orcsAlive = managerEnemy.GetNumMembersAlive();
            _endlessCounter.currentWaveSlayn = deployEternal.GetExpSinceLastLevel();
            _endlessCounter.currentWaveGoal = deployEternal.GetOrcsForNextBattle();
        }

    }

    private void CheckFrontlines()
    {
        // Runs at most every 0.1 s unless an overlap reset the timer.
        if(Time.time > _frontlineTimer)
        {
            _frontlineTimer = Time.time + 0.1f;
        }
        else
        {
            return;
        }

        if(managerPlayer != null && managerEnemy != null)
        {
            DwarfCombat dPlayer = managerPlayer.FindFrontline(false);
            if(dPlayer == null) { return; }
            float frontPlayer = dPlayer.transform.position.x;
            foreach(DwarfCombat d in managerEnemy.teamMembersCombat)
            {
                if(d.dwarfStats.isDead) { continue; }
                // An enemy whose x is below the player's front x has crossed it. It is pushed with
                // force (100·mass, 50·mass), so a mass of 2 gives (200, 100), and the front
                // dwarf's advance is stopped.
                if(d.transform.position.x < frontPlayer)
                {
                    float mass = 100 * d.dwarfStats.getMass();
                    d.ApplyImpact(new Vector2(mass, mass / 2), ForceMode2D.Force);
                    dPlayer.StopForwardMovement();
                    // Setting the timer to now makes the check repeat on the next frame while an
                    // overlap persists.
                    _frontlineTimer = Time.time;
                }
            }
        }
    }

    public float GetFrontlineEnemy()
    {
        // The position is cached for 0.2 s between lookups.
        if(_checkEnemyFrontlineTimer > Time.time)
        {
            return _lastEnemyFrontlineCheck;
        }
        else
        {
            _checkEnemyFrontlineTimer = Time.time + 0.2f;
            // Returns 0 without updating the cache, so calls within the next 0.2 s get the
            // previously cached x instead.
            if(managerEnemy == null) { return 0; }
            DwarfCombat dEnemy = managerEnemy.FindFrontline(false);
            if (dEnemy == null) { return 0; }
            _lastEnemyFrontlineCheck = dEnemy.transform.position.x;
            return _lastEnemyFrontlineCheck;
        }


    }

    public void RetreatButton()
    {
        if(MainManager.Instance.IsTutorial())
        {
            return;
        }

        if (_retreat)
        {
            return;
        }
        SoundManager.Instance.PlaySound("alpenhorn",false,0.8f,1.2f);
        retreatButton.SetActive(false);
        // The deadline becomes press time + 4. The _retreat guard above keeps this addition from
        // running twice.
        _retreatTimer += Time.time;
        _retreatAnnouncementTimer = Time.time;
        _retreat = true;
    }

    public bool PauseButton()
    {
        if (_battleruneActive) { return false; }

        if (MainManager.Instance.IsTutorial())
        {
            TutorialManagerBattlefield.Instance.ButtonClicked("pause");
        }

        // Returns true when the battle is now paused. Resuming caps the speed at index 1, so for
        // example speed 4 resumes at normal speed.
        if (Time.timeScale == 0)
        {
            if (_battleSpeed > 1)
            {
                _battleSpeed = 1;
            }
            ApplyBattleSpeed();
            return false;
        }
        else
        {
            Time.timeScale = 0;
            return true;
        }
    }

    public void SpeedButtonLeft()
    {
        _battleSpeed--;
        if (_battleSpeed < 0)
        {
            _battleSpeed = 0;
        }
        ApplyBattleSpeed();
    }

    public void SpeedButtonRight()
    {
        _battleSpeed++;
        int maxSpeed = GetMaxBattleSpeed();
        if (_battleSpeed > maxSpeed)
        {
            _battleSpeed = maxSpeed;
        }
        ApplyBattleSpeed();
    }

    public void BulletTime(float duration)
    {
        // Ignored during a retreat so slow motion cannot stretch the countdown.
        if (_retreat) { return; }
        Time.timeScale = 0.25f;
        _bulletTime = duration;
    }

    public bool isSuddenDeath(bool isPlayer)
    {
        return _suddenDeath;
    }

    /// <summary>
    /// Returns whether a drop happened and which item it is. A result of (true, null) means a drop
    /// was granted but the per-level item cap was already reached.
    /// </summary>
    public (bool, Item) CheckEnemyForItem(DwarfStats dwarfStats)
    {
        Item item = dwarfStats.lootItem;

        //Dont drop subsequent champion items in endless mode or brawl
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless || MainManager.Instance.battleType == MainManager.BattleType.Brawl)
        {
            if (item == null || !ItemHelpers.Instance.IsChampionItem(item))
            {
                return (false, null);   //its a common item or has no item 
            }
            else
            {
                if (ItemHelpers.Instance.IsChampionItem(item))
                {
                    //check if this item has already dropped, if so, no champion items
                    foreach (Item il in _loot)
                    {
                        if (il.title == item.title)
                        {
                            return (false, null);
                        }
                    }

                }
                else
                {
                    return (false, null);
                }
            }
        }


        float dropCh = _dropChance;

        if(MainManager.Instance.IsTutorial())
        {
            dropCh = 1f;
        }

        // An enemy carrying a lootItem skips this roll. In the tutorial the chance is 1, and the
        // inclusive range never exceeds it.
        if (UnityEngine.Random.Range(0f, 1f) > dropCh && item == null)
        {
            return (false, null);
        }

        // The cap counts every item added, including fixed lootItems, but it only blocks random
        // drops.
        if (_itemCounter >= ItemHelpers.Instance.GetMaxNumberItems((int)MainManager.Instance.level) && item == null)
        {
            return (true, null);
        }

        if (item == null)
        {
            item = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier);
        }
        _loot.Add(item);
        _itemCounter++;
        return (true, item);
        
    }

    public bool HasMythrilDrop()
    {
        // Random.value lies in [0, 1], so a chance of 0.05 succeeds about 5% of the time.
        return UnityEngine.Random.value < _dropChanceMythril;
    }



    public void DeployRandomDemonOrcGroup()
    {
        deployOrcs.DeployRandomDemonOrcGroup();
    }

    public void InitializeDemonOrcGroups(int level)
    {
        deployOrcs.InitializeDemonOrcGroups(level);
    }

    private DwarfCombat _focusDwarf;
    public void SetFocusDwarf(DwarfCombat dwarf)
    {
        _focusDwarf = dwarf;
    }
    public DwarfCombat GetFocusDwarf()
    {
        return _focusDwarf;
    }

}
