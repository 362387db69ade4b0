/*
 * Runs one combatant in an auto-battle. Start finds the sibling components and builds this unit's
 * own helpers: status, damage, melee, popups, special attacks and, for ranged roles, a ranged
 * helper. After that, FixedUpdate calls AutobattleControl once per physics step. That step pushes
 * the body forward with forces until a target is in range, ticks status and ultimate timers in
 * 0.1-second slices, refills mana and lets ranged units fire. Melee hits come from collision
 * callbacks, which ask the touching unit for its attack and pass it through DefendMelee;
 * projectiles come through OnProjectileCollision. Both paths end in ReceiveDamage, which handles
 * death, kill signals, loot and popups, while healing and mana effects hook in by matching item
 * and ultimate names as strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// Player-side and enemy-side units share this class. The GameObject tag read in Start sets the
/// facing direction, which layer counts as ally or enemy, and whether loot and quest tracking run
/// on death.
/// </summary>
public class DwarfCombat : MonoBehaviour
{
	/// <summary>
	/// Set through ChangeStance. CommandCharge forces melee mode while the Command: Charge timer
	/// runs, and UltimateTimerEndEffects switches back to Normal when that timer expires.
	/// </summary>
	public enum BattleStance
	{
		Normal,
		CommandCharge
	}

	public TeamManager teamManager;
	public DwarfStats dwarfStats;
	public CombatStats combatStats;
	public SpecialCombat specialCombat;
	public ArtifactController artifactController;

	public AudioSource attackAudio;
	protected Rigidbody2D _rb;
	/// <summary>
	/// Force pushed each step while below speed. Its x sign is flipped by _direction in
	/// SetBodyMass, so the force always points toward the opposing side.
	/// </summary>
	protected Vector2 _accel;
	protected BodyAnimation _bodyAnimator;
	/// <summary>
	/// Seconds left on a timed ultimate; above 0 means active. The idle value is -20. UpdateTimers
	/// treats any value between -10 and 0 as just expired, runs the end effects once, and then
	/// parks the timer back at -20.
	/// </summary>
	[HideInInspector] public float ultimateActiveTimer;
	/// <summary>
	/// Single-bit masks built from layer names in Start. They are used directly by OverlapCircle
	/// and copied into the two contact filters below.
	/// </summary>
	[HideInInspector] public int layerMaskAlly;
	[HideInInspector] public int layerMaskEnemy;
	[HideInInspector] public ContactFilter2D contactFilterAlly;
	[HideInInspector] public ContactFilter2D contactFilterEnemy;

	/// <summary>
	/// Accumulates frame time so that UpdateMana can regenerate in fixed 0.1-second ticks.
	/// </summary>
	protected float _manaTimer;
	/// <summary>
	/// Time spent moving away from the enemy without a break. It is reset as soon as the horizontal
	/// velocity is no longer backward.
	/// </summary>
	protected float _movingBackwardTimer;
	protected float _tornadoTimer;
	/// <summary>
	/// One timer shared by all contacts, so OnCollisionStay2D resolves at most one contact every
	/// 0.1 seconds.
	/// </summary>
	protected float _collisionTimer;
	/// <summary>
	/// Time airborne. After 1 second, CheckMovement sets the gravity scale to twice this value, so
	/// long falls speed up.
	/// </summary>
	protected float _airTimer;
	/// <summary>
	/// Grows by 0.1 on each range check that finds a target, and resets to 0 when none is found.
	/// While it is positive, the unit keeps holding its position out to full max range instead of
	/// 75 percent of it.
	/// </summary>
	public float cannonTimer;


	public bool ultimateAttack = false;
	public bool suddenDeath;
	public bool readyForCombat = false;
	/// <summary>
	/// When set, the next landing calls Charge if the unit is below its speed cap, and then clears
	/// the flag.
	/// </summary>
	[HideInInspector] public bool chargeOnLand;

	protected RangedCombat _rangedCombat;
	protected MeleeCombat _meleeCombat;

	protected DamageHandler _damageHandler;

	public StatusHandler statusHandler;
	public PopupHandler popupHandler;

	protected AudioClip _clipBurp;
	protected AudioClip _clipOrcDeath;
	protected AudioClip _clipBlock;
	protected AudioClip _clipRetaliate;

	/// <summary>
	/// Cleared at the start of every AutobattleControl, so the self-knockback in DefendMelee is
	/// applied at most once per physics step, however many hits land.
	/// </summary>
	protected bool _forceApplied = false;
	protected int _currentCollisionCounter;

	/// <summary>
	/// Current attack mode. ChangeStance can override it, and _isRangedDefault keeps the mode set
	/// in Start so it can be restored.
	/// </summary>
	protected bool _isRanged;
	protected bool _isRangedDefault;

	/// <summary>
	/// Accumulator for the 0.1-second status and combat-stat ticks in UpdateTimers.
	/// </summary>
	protected float _statusTimer;
	/// <summary>
	/// _rangedTimer limits CheckRanged to one physics query per TIMER_INTERVAL_RANGE_CHECK.
	/// _lastRangeCheck returns the cached answer between queries.
	/// </summary>
	protected float _rangedTimer;
	protected bool _lastRangeCheck;
	/// <summary>
	/// Read as a timestamp. HasAxeEmbeddedInTheirNervousSystem compares it with Time.time over a
	/// 10-second window.
	/// </summary>
	protected float _axeHitTime;
	protected float _lifeRegenTimer;
	/// <summary>
	/// Time.time values before which Retaliate and the Sky Set tornado cannot fire again.
	/// </summary>
	protected float _nextRetaliationTime;
	protected float _nextSkySetTime;

	/// <summary>
	/// Number of 10-unit x milestones already passed. Starting at 0, the first test is pos &gt;= 0,
	/// then pos &gt;= 10, then pos &gt;= 20. Each pass may trigger Marching Rations once.
	/// </summary>
	protected int _lastRationCheck;
	/// <summary>
	/// Cooldown in seconds for Runner Beans; it counts down in UpdateTimers.
	/// </summary>
	protected float _runnerBeanTimer;
	/// <summary>
	/// Time of the last sound played through PlayAudioWithCD, which enforces a 0.05-second gap
	/// between sounds.
	/// </summary>
	protected float _lastAudioTime;

	public bool isPlayer = true;
	protected int _direction = 1; // 1 is right, -1 is left
	/// <summary>
	/// Units summoned by this one. ReceiveDamage kills each of them when this unit dies.
	/// </summary>
	[HideInInspector] public List<GameObject> summons = new List<GameObject>();
	/// <summary>
	/// Read and written only by KeyboardControl, which moves the transform directly instead of
	/// going through the rigidbody.
	/// </summary>
	protected Vector2 velocity = new Vector2(0f, 0f);

	/// <summary>
	/// Seconds between physics range queries in CheckRanged. The same value is added to cannonTimer
	/// on each successful query.
	/// </summary>
	protected static float TIMER_INTERVAL_RANGE_CHECK = 0.1f;

	// Use this for initialization
	protected virtual void Start()
	{
		// teamManager can be null here. The start-of-battle routine and SignalNewMember check for
		// that before using it.
		teamManager = GetComponentInParent<TeamManager>();
		artifactController = GetComponentInChildren<ArtifactController>();

		// Expects a child object named AttackAudio that holds an AudioSource. Every sound this
		// class plays goes through it.
		attackAudio = transform.Find("AttackAudio").GetComponent<AudioSource>();
		attackAudio.volume = SoundManager.Instance.soundVolume;

		// Any tag other than Player makes this an enemy. It faces left, the ally and enemy layers
		// are swapped, and the orc death clip is loaded in advance.
		if (tag != "Player")
		{
			_direction = -1;
			isPlayer = false;
			layerMaskAlly = 1 << LayerMask.NameToLayer("Enemy");
			layerMaskEnemy = 1 << LayerMask.NameToLayer("Player");
			_clipOrcDeath = Resources.Load("Sounds/orc_death") as AudioClip;
		}
		else
		{
			layerMaskAlly = 1 << LayerMask.NameToLayer("Player");
			layerMaskEnemy = 1 << LayerMask.NameToLayer("Enemy");

			// Crown of Thorns needs both a positive team rune value and a positive thorn damage
			// stat before its periodic explosion routine starts.
			float crownOfThornsValue = teamManager?.persistentEffects?.GetRuneStat(GlobalRuneStat.crownOfThornsValue) ?? 0f;
			float thornDamageValue = dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage);
			if (crownOfThornsValue > 0 && thornDamageValue > 0)
			{
				StartCoroutine(CrownOfThornsRoutine());
			}
		}

		// These filters mirror the two masks. They are used by ColliderArrayPool circle queries in
		// HealAlliesInArea and CommandChargeRoutine.
		contactFilterAlly = new ContactFilter2D();
		contactFilterAlly.SetLayerMask((LayerMask)layerMaskAlly);

		contactFilterEnemy = new ContactFilter2D();
		contactFilterEnemy.SetLayerMask((LayerMask)layerMaskEnemy);

		_bodyAnimator = GetComponentInChildren<BodyAnimation>();
		// The animator needs the facing direction from above so the body is drawn facing the right
		// way.
		_bodyAnimator.Init(dwarfStats, _direction);

		_rb = GetComponent<Rigidbody2D>();

		// -20 is the idle value. Starting here keeps UpdateTimers from running ultimate end
		// effects on the first frame.
		ultimateActiveTimer = -20.0f;

		// SetBodyMass writes to _rb, so it has to come after the Rigidbody2D lookup.
		SetBodyMass(dwarfStats.getMass());

		// Each unit gets its own runtime ScriptableObject instances, so status, melee and popup
		// state are never shared between units.
		statusHandler = ScriptableObject.CreateInstance("StatusHandler") as StatusHandler;
		statusHandler.Init(this, _bodyAnimator);

		combatStats = new CombatStats(this);

		_damageHandler = new DamageHandler(this);

		_meleeCombat = ScriptableObject.CreateInstance("MeleeCombat") as MeleeCombat;
		_meleeCombat.Init(this, _bodyAnimator, attackAudio);

		// Meteor Strike gets a ranged helper but stays in melee mode. ShootMeteor, called from
		// DefendMelee, needs that helper to launch the meteor.
		if (dwarfStats.ultimate == "Meteor Strike")
		{
			_rangedCombat = ScriptableObject.CreateInstance("RangedCombat") as RangedCombat;
			_rangedCombat.Init(this, _bodyAnimator);
		}

		// Ranged professions, and units with Wisdom over Power, create their own ranged helper and
		// fire from range. _isRangedDefault records this so ChangeStance can restore it.
		if (dwarfStats.profession == Profession.Archer || dwarfStats.profession == Profession.Mage || dwarfStats.profession == Profession.Priest || dwarfStats.profession == Profession.Warlock || dwarfStats.profession == Profession.Supporter || dwarfStats.profession == Profession.Cannoneer || dwarfStats.hasWisdomOverPower)
		{
			_rangedCombat = ScriptableObject.CreateInstance("RangedCombat") as RangedCombat;
			_rangedCombat.Init(this, _bodyAnimator);
			_isRanged = true;
			_isRangedDefault = _isRanged;
		}

		popupHandler = ScriptableObject.CreateInstance("PopupHandler") as PopupHandler;
		popupHandler.Init(_direction);

		specialCombat = new SpecialCombat(this);

		// The first life-regen tick arrives after one full interval, not on the first frame.
		if (dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeRegen) > 0)
		{
			_lifeRegenTimer = dwarfStats.lifeRegenInterval;
		}

		if (dwarfStats.hamHockAmount > 0)
		{
			StartCoroutine(HamHockRoutine());
		}

		// readyForCombat is set only after every helper exists. ReceiveDamage ignores all hits
		// until this flag is true.
		teamManager?.SignalNewMember(this);
		readyForCombat = true;
		StartCoroutine(DelayedOnBattleStartEffectsRoutine());
	}

	/// <summary>
	/// Only player units with a team get start-of-battle effects. Waiting one frame lets every unit
	/// created in the same frame run its Start before the team-wide effects apply.
	/// </summary>
	private IEnumerator DelayedOnBattleStartEffectsRoutine()
	{
		if (teamManager == null || !isPlayer)
		{
			yield break;
		}

		yield return null;
		OnBattleStartEffects();
	}

	/// <summary>
	/// Applies buffs at spawn. Stat values are percentages: an attackUpOnSpawn of 20 becomes a 0.2
	/// Attack Up for 10 seconds. A shieldOnSpawn of 15 on a unit with 1000 max health gives a
	/// 150-point shield for 30 seconds.
	/// </summary>
	public void OnBattleStartEffects()
	{
		teamManager.ApplyBattleStartEffects(this);

		float attackUpAmount = dwarfStats.GetSecondaryStatValue(SecondaryStat.attackUpOnSpawn);
		if (attackUpAmount > 0)
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, 10f, this, attackUpAmount / 100.0f);
		}

		float manaCostReductionValue = dwarfStats.GetSecondaryStatValue(SecondaryStat.manaCostReduction);
		// With mana cost reduction, the unit starts with full mana and casts its ultimate right
		// away, unless an ultimate is already running.
		if (manaCostReductionValue > 0 && !ultimateAttack && ultimateActiveTimer <= 0)
		{
			RestoreMana(dwarfStats.getMaxMana());
			StartCoroutine(ReUseUltimate());
		}

		float shieldOnSpawnValue = dwarfStats.GetSecondaryStatValue(SecondaryStat.shieldOnSpawn);
		if (shieldOnSpawnValue > 0)
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 30, this, combatStats.GetCurrentMaxHealth() * shieldOnSpawnValue / 100.0f);
		}

		if (artifactController.CheckArtifacts("Oaken Log", dwarfStats))
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.ResistAllUp, 10, this, 25f);
		}
	}

	/// <summary>
	/// The regen amount is fixed once, from max health at the time the coroutine starts. For
	/// example, 0.05 times 800 gives 40. The routine then tries every 20 seconds until the unit
	/// dies.
	/// </summary>
	private IEnumerator HamHockRoutine()
	{
		float regenAmount = dwarfStats.hamHockAmount * combatStats.GetCurrentMaxHealth();
		WaitForSeconds wait = new WaitForSeconds(20);
		while (true)
		{
			yield return wait;
			if (dwarfStats.isDead) yield break;
			if (artifactController.CheckArtifacts("Ham Hock", dwarfStats))
			{
				statusHandler.ApplyBuff(StatusHandler.Buff.Regeneration, 10f, this, regenAmount);
			}
		}
	}

	/// <summary>
	/// Fires a thorns explosion after a random 4 to 5 second wait, repeating until the unit dies.
	/// </summary>
	private IEnumerator CrownOfThornsRoutine()
	{
		while (true)
		{
			float waitTime = UnityEngine.Random.Range(4f, 5f);
			yield return new WaitForSeconds(waitTime);
			if (dwarfStats.isDead) yield break;
			specialCombat.ThornsExplosion("Rune", "Crown of Thorns");
		}
	}

	/// <summary>
	/// Recomputes acceleration from the new mass and points it toward the enemy.
	/// UltimateTimerEndEffects calls this again to restore base mass after Black Hole.
	/// </summary>
	public void SetBodyMass(float mass)
	{
		_rb.mass = mass;
		_accel = dwarfStats.getAcceleration(mass);
		_accel.x *= _direction;
	}

	/// <summary>
	/// Manual keyboard steering exists but is not called here. Every physics step runs the
	/// automatic control.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		// movement
		AutobattleControl();
	}

	/// <summary>
	/// Manual control for testing. Orcs are skipped. Units with position above 4 use W/A/D with Q/E
	/// for the shoulder; the rest use I/J/L with U/O.
	/// </summary>
	protected void KeyboardControl()
	{
		if (dwarfStats.race == Race.Orc)
		{
			return;
		}

		// disable this code for AutoBattle stuff
		const float ELEVATIONSPEED = 150.0f;
		float directionSlot = 0f;
		float shoulderRot = 0f;

		if (dwarfStats.position > 4) // player dwarfs
		{
			if (Input.GetKeyDown(KeyCode.W) && IsGrounded())
			{
				ApplyImpact(new Vector2(0f, 150.0f * dwarfStats.getMass()));
			}
			if (Input.GetKey(KeyCode.A))
			{
				directionSlot = -1;
			}
			if (Input.GetKey(KeyCode.D))
			{
				directionSlot = 1;
			}
			if (Input.GetKey(KeyCode.Q))
			{
				shoulderRot = Time.deltaTime * ELEVATIONSPEED;
			}
			if (Input.GetKey(KeyCode.E))
			{
				shoulderRot = -Time.deltaTime * ELEVATIONSPEED;
			}
		}
		else // enemy dwarfs
		{
			if (Input.GetKeyDown(KeyCode.I) && IsGrounded())
			{
				ApplyImpact(new Vector2(0, 150.0f * dwarfStats.getMass()));
			}
			if (Input.GetKey(KeyCode.J))
			{
				directionSlot = -1;
			}
			if (Input.GetKey(KeyCode.L))
			{
				directionSlot = 1;
			}
			if (Input.GetKey(KeyCode.U))
			{
				shoulderRot = Time.deltaTime * ELEVATIONSPEED;
			}
			if (Input.GetKey(KeyCode.O))
			{
				shoulderRot = -Time.deltaTime * ELEVATIONSPEED;
			}
		}

		// Velocity eases toward the target speed at a rate of one full speed per second. From a
		// standstill, a unit therefore reaches full speed after 1 second of holding a key.
		velocity.x = Mathf.MoveTowards(velocity.x, dwarfStats.getMovementSpeed() * directionSlot, dwarfStats.getMovementSpeed() * Time.deltaTime);
		transform.Translate(velocity * Time.deltaTime);

		if (shoulderRot != 0)
		{
			_bodyAnimator.RotateShoulder(shoulderRot);
		}

		if (directionSlot < 0)
		{
			_bodyAnimator.Flip(true);
		}
		if (directionSlot > 0)
		{
			_bodyAnimator.Flip(false);
		}

		// When the unit is grounded and has no gravity, the rigidbody is stopped so that physics
		// does not fight the direct transform movement.
		if (!IsGrounded() || (_rb.gravityScale > 0.1f))
		{
			CheckMovement();
		}
		else
		{
			_rb.linearVelocity = Vector2.zero;
		}
	}

	/// <summary>
	/// CheckMovement runs even for dead units, so corpses keep falling and settle on the ground.
	/// Frozen units still tick timers, so the freeze can run out, but they neither regenerate mana
	/// nor attack. A rangeCheck of false means a target is in range.
	/// </summary>
	protected void AutobattleControl()
	{
		_forceApplied = false;
		bool rangeCheck = CheckMovement();
		if (dwarfStats.isDead)
		{
			return;
		}
		UpdateTimers();
		if (statusHandler.HasDebuff(StatusHandler.Debuff.Frozen)) return;
		UpdateMana();
		if (!rangeCheck && IsRanged())
		{
			_rangedCombat?.Attack();
		}
	}

	/// <summary>
	/// No regeneration while the ultimate is charging or running. The while loop catches up missed
	/// ticks: a 0.25-second frame gives two ticks and carries 0.05 forward.
	/// </summary>
	protected void UpdateMana()
	{
		if (isUltimateActive(dwarfStats.ultimate) || isUltimateTimerActive(dwarfStats.ultimate)) return;
		_manaTimer += Time.deltaTime;
		while (_manaTimer > 0.1f)
		{
			RestoreMana(combatStats.GetManaRegenAmount());
			_manaTimer -= 0.1f;
		}
	}

	/// <summary>
	/// Status and combat-stat timers always advance in whole 0.1-second steps, whatever the frame
	/// length. Leftover time carries over to the next call.
	/// </summary>
	protected void UpdateTimers()
	{
		_statusTimer += Time.deltaTime;
		while (_statusTimer >= 0.1f)
		{
			_statusTimer -= 0.1f;
			statusHandler.UpdateTimers(0.1f);
			combatStats.UpdateTimers(0.1f);
		}
		// Example: a timer at 0.01 with a 0.02 frame drops to -0.01. On the next call the else-if
		// branch runs the end effects once and sets the timer back to -20.
		if (ultimateActiveTimer > 0.0f)
		{
			ultimateActiveTimer -= Time.deltaTime;
		}
		else if (ultimateActiveTimer > -10.0f)
		{
			UltimateTimerEndEffects();
			_bodyAnimator.StopUltimateAnimation();
			ultimateActiveTimer = -20.0f;
		}
		if (_runnerBeanTimer > 0f)
		{
			_runnerBeanTimer -= Time.deltaTime;
		}
		UpdateLifeRegenTimer();
	}

	protected void UltimateTimerEndEffects()
	{
		if (dwarfStats.ultimate == "Black Hole")
		{
			SetBodyMass(dwarfStats.getMass());
		}
		else if (dwarfStats.ultimate == "Command: Charge")
		{
			ChangeStance(BattleStance.Normal);
		}
	}

	/// <summary>
	/// Priests and Supporters lose their mana and ranged helper and fight in melee from here on.
	/// The suddenDeath flag also blocks all incoming healing and turns off the Hold the Line
	/// pull-back.
	/// </summary>
	public void ActivateSuddenDeath()
	{
		if (dwarfStats.profession == Profession.Priest || dwarfStats.profession == Profession.Supporter)
		{
			dwarfStats.SetCurrentMana(0);
			_rangedCombat = null;
			_isRanged = false;
		}
		suddenDeath = true;
	}

	/// <summary>
	/// Counts down by frame time and heals the regen stat value when the timer passes 0. An
	/// IncreasedHealing buff multiplies the amount by the buff quantity. Ring of Restoration also
	/// removes one arrow when the unit has any.
	/// </summary>
	private void UpdateLifeRegenTimer()
	{
		float lifeRegenValue = dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeRegen);
		if (lifeRegenValue > 0)
		{
			_lifeRegenTimer -= Time.deltaTime;
			if (_lifeRegenTimer < 0.0f)
			{
				_lifeRegenTimer = dwarfStats.lifeRegenInterval;
				if (statusHandler.HasBuff(StatusHandler.Buff.IncreasedHealing))
				{
					lifeRegenValue *= statusHandler.buffs[StatusHandler.Buff.IncreasedHealing].quantity;
				}
				ReceiveHealing(lifeRegenValue, false, this, "lifeRegen");
				if (statusHandler.GetArrowCount() > 0 && artifactController.CheckArtifacts("Ring of Restoration", dwarfStats))
				{
					statusHandler.RemoveArrow();
				}
			}
		}
	}

	/// <summary>
	/// Only the single collider returned by OverlapCircle is checked. If that collider has no
	/// available, living unit behind it, the result is false, even if another enemy is within the
	/// circle.
	/// </summary>
	public bool IsEnemyInRange(float range)
	{
		if (range < 0f) return false;
		Collider2D target = Physics2D.OverlapCircle(transform.position, range, layerMaskEnemy);
		if (target != null)
		{
			CombatDummy dummy = target.GetComponent<CombatDummy>();
			DwarfCombat dwarfCombat = dummy?.GetAvailableDwarfCombat();
			if (dwarfCombat == null)
			{
				return false;
			}
			if (dwarfCombat.dwarfStats.isDead)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Healers target their most wounded ally, except while Chain Heal is active, when they look
	/// for enemies like every other profession.
	/// </summary>
	public bool IsTargetInRange(float range)
	{
		if (dwarfStats.profession == Profession.Priest || dwarfStats.profession == Profession.Supporter)
		{
			if (isUltimateActive("Chain Heal"))
			{
				return IsEnemyInRange(range);
			}
			else
			{
				return IsMostWoundedAllyInRange(range);
			}
		}
		else
		{
			return IsEnemyInRange(range);
		}
	}

	/// <summary>
	/// Distance to the wounded ally is measured along x only. If no ally is below 99 percent
	/// health, or the ally is too far away, the check falls back to looking for enemies.
	/// </summary>
	public bool IsMostWoundedAllyInRange(float range)
	{
		if (teamManager == null) return false;
		DwarfCombat lowestHealthDwarfCombat = teamManager.FindLowestHealthAlly(false, false, false);
		if (lowestHealthDwarfCombat == null || lowestHealthDwarfCombat.combatStats.GetHealthPerc() > 0.99f)
		{
			return IsEnemyInRange(range);
		}
		if (Mathf.Abs(transform.position.x - lowestHealthDwarfCombat.transform.position.x) < range)
		{
			return true;
		}
		return IsEnemyInRange(range);
	}

	/// <summary>
	/// The 0.001 tolerance counts a unit snapped exactly to ground height as grounded.
	/// </summary>
	public bool IsGrounded()
	{
		return _rb.transform.position.y <= dwarfStats.GetGround() + 0.001f;
	}

	/// <summary>
	/// Returns true when the unit should keep advancing, and false when a ranged target is in
	/// range. The method applies forward force, handles stopping and Hold the Line, backward-push
	/// effects, the floor clamp, gravity and landing, and caps the velocity.
	/// </summary>
	protected bool CheckMovement()
	{
		bool grounded = IsGrounded();
		bool rangeCheck = CheckRanged();
		bool isFrozen = statusHandler.HasDebuff(StatusHandler.Debuff.Frozen);

		float pos = transform.position.x;

		float speed = 0f;
		if (!dwarfStats.isDead && !isFrozen)
		{
			speed = combatStats.GetCurrentMovementSpeed();
		}

		// Below the speed cap, force is added only when the unit is on the ground and not holding
		// for range. Airborne units coast.
		if ((_direction * _rb.linearVelocity.x) < speed)
		{
			// area control
			if (grounded && rangeCheck)
			{
				_rb.AddForce(_accel);
			}
		}
		else
		{
			// A dead unit that reaches the ground is taken out of the physics simulation for good.
			if (dwarfStats.isDead)
			{
				if (grounded)
				{
					_rb.bodyType = RigidbodyType2D.Kinematic;
					_rb.simulated = false;
					_rb.linearVelocity = Vector2.zero;
				}
			}
			if (grounded && isFrozen)
			{
				_rb.linearVelocity = Vector2.zero;
			}
			// Speed is 0 when the unit is dead or frozen. Because 0 < 0 is false, such a unit
			// always lands in this branch.
			if (speed == 0)
			{
				bool holdTheLine = false;
				if (combatStats.activeFormation == MainManager.ActiveFormation.HoldTheLine && !suddenDeath && pos > 0.05f)
				{
					// _accel already points forward, so this impulse pulls the unit back toward x
					// = 0, scaled by its distance with a floor of 0.25. At pos 2 the impulse is
					// twice _accel; at pos 0.1 it is a quarter.
					Vector2 hold = -_accel * Mathf.Max(0.25f, pos);
					_rb.AddForce(hold, ForceMode2D.Impulse);
					holdTheLine = true;
				}

				if (!holdTheLine)
				{
					_rb.linearVelocity = Vector2.zero;
				}
			}
		}

		// Being pushed backward builds _movingBackwardTimer. After half a second this can trigger
		// Last Stand and Runner Beans, and the forward force grows with time: after 1 second it is
		// half of _accel.
		if ((_direction * _rb.linearVelocity.x) < 0)
		{
			_movingBackwardTimer += Time.deltaTime;
			if (_movingBackwardTimer > 0.5f && dwarfStats.ultimate == "Last Stand")
			{
				_rangedCombat?.LastStand();
			}
			if (grounded)
			{
				// Runner Beans gives a 3-second 30 percent Attack Up and a Charge, with its own
				// 3-second cooldown.
				if (_movingBackwardTimer > 0.5f && artifactController.HasArtifact("Runner Beans") && _runnerBeanTimer <= 0 && artifactController.CheckArtifacts("Runner Beans", dwarfStats))
				{
					statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, 3f, this, 0.3f);
					_runnerBeanTimer = 3f;
					Charge();
				}
				_rb.AddForce(_accel * _movingBackwardTimer * 0.5f);
			}
		}
		else
		{
			_movingBackwardTimer = 0.0f;
			// Each new 10-unit milestone may trigger Marching Rations once. It clears debuffs and
			// arrows, heals half of max health, and inspires for 10 seconds.
			if (pos >= _lastRationCheck * 10)
			{
				_lastRationCheck += 1;
				if (artifactController.CheckArtifacts("Marching Rations", dwarfStats))
				{
					statusHandler.RemoveAllDebuffs();
					statusHandler.RemoveAllArrows();

					float healAmount = combatStats.GetCurrentMaxHealth() * 0.5f;
					ReceiveHealing(healAmount, false, this, "Marching Rations");
					statusHandler.ApplyBuff(StatusHandler.Buff.Inspire, 10, this, 0);
				}
			}
		}

		// floor collision
		if (_rb.transform.position.y < dwarfStats.GetGround())
		{
			_rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0.0f);
			Vector3 pos3 = transform.position;
			pos3.y = dwarfStats.GetGround();
			transform.position = pos3;
		}

		if (grounded)
		{
			_airTimer = 0.0f;
			// A positive gravity scale on a grounded unit marks the first frame after landing.
			// Gravity is turned off, the unit is snapped to the ground, and then it throws an axe
			// or charges.
			if (_rb.gravityScale > 0.1f)
			{
				_rb.gravityScale = 0.0f;
				_rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0.0f);
				Vector3 pos3 = transform.position;
				pos3.y = dwarfStats.GetGround();
				transform.position = pos3;
				if (!isFrozen)
				{
					if (isUltimateActive("Axe Throw"))
					{
						_meleeCombat.ThrowAxe();
					}
					else if (chargeOnLand && (_direction * _rb.linearVelocity.x) < speed)
					{
						Charge();
						chargeOnLand = false;
					}
				}
			}
		}
		else
		{
			_airTimer += Time.deltaTime;
			// Leaving the ground switches gravity on. After 1 second of air time the scale follows
			// 2 × _airTimer, so at 1.5 seconds it is 3.
			if (_rb.gravityScale < 0.1f)
			{
				_rb.gravityScale = 1.0f;
			}
			if (_airTimer > 1.0f)
			{
				_rb.gravityScale = _airTimer * 2.0f;
			}
		}

		//cap velocity
		Vector2 vel = _rb.linearVelocity;
		// Each axis is limited to a speed of 10 on its own. The y cap reuses vel, so an x value
		// capped just before is kept.
		if (Mathf.Abs(_rb.linearVelocity.x) > 10.0f)
		{
			vel.x = Mathf.Sign(_rb.linearVelocity.x) * 10.0f;
			_rb.linearVelocity = vel;
		}
		if (Mathf.Abs(_rb.linearVelocity.y) > 10.0f)
		{
			vel.y = Mathf.Sign(_rb.linearVelocity.y) * 10.0f;
			_rb.linearVelocity = vel;
		}

		return rangeCheck;
	}

	/// <summary>
	/// An instant forward impulse of four times the normal acceleration, plus the melee charge
	/// visual.
	/// </summary>
	protected void Charge()
	{
		_rb.AddForce(_accel * 4.0f, ForceMode2D.Impulse);
		_meleeCombat.ChargeEffect();
	}

	/// <summary>
	/// Melee units always report true. Ranged units hold within 75 percent of max range, then keep
	/// holding out to full range while cannonTimer is positive. With max range 8, a unit stops at 6
	/// and moves on only once no target is within 8.
	/// </summary>
	protected bool CheckRanged()
	{
		if (!IsRanged())
		{
			return true;
		}

		_rangedTimer += Time.deltaTime;
		if (_rangedTimer >= TIMER_INTERVAL_RANGE_CHECK)
		{
			_rangedTimer = 0f;
		}
		else
		{
			return _lastRangeCheck;
		}

		// This local copy hides the velocity field used by KeyboardControl.
		Vector2 velocity = _rb.linearVelocity;

		if ((cannonTimer > 0f 
			&& (IsTargetInRange(dwarfStats.getMaxRange())))
			|| (IsTargetInRange(dwarfStats.getMaxRange() - dwarfStats.getMaxRange() * 0.25f))
            )
		{
			cannonTimer += TIMER_INTERVAL_RANGE_CHECK;

			// Only forward motion is zeroed, so a unit that is being pushed back keeps that push.
			if (isPlayer ? velocity.x >= 0f : -velocity.x >= 0f)
			{
				velocity.x = 0f;
				_rb.linearVelocity = velocity;
			}

			_lastRangeCheck = false;
			return false;
		}

		cannonTimer = 0f;
		_lastRangeCheck = true;
		return true;
	}

	/// <summary>
	/// A Barrier unit with full mana uses the first incoming projectile to start a 3.5-second
	/// barrier. That same projectile is then blocked too, because the timer is already positive.
	/// </summary>
	public virtual bool OnProjectileCollision(Projectile projectile)
	{
		DamageAndEffectContainer attackEffects = projectile.GetDamageAndEffects();

		if (dwarfStats.ultimate == "Barrier" && dwarfStats.getManaPerc() > 0.9999f)
		{
			ultimateActiveTimer = 3.5f;
			_bodyAnimator.StartUltimateAnimation(dwarfStats.ultimate);
			SignalUltimateUse();

			dwarfStats.SetCurrentMana(0);
		}

		if (isUltimateTimerActive("Barrier"))
		{
			combatStats.battleStats.defenseBlocked += attackEffects.dmg;
			BlockEffects(attackEffects.dmg);
			// A blocked projectile is removed and deals nothing. Returning false tells the caller
			// that no damage landed.
			projectile.DestroyGracefully();
			return false;
		}

		return ReceiveDamage(attackEffects);
	}

	public void SetTornadoTimer(float time)
	{
		_tornadoTimer = time;
	}

	public float GetTornadoTimer()
	{
		return _tornadoTimer;
	}

	/// <summary>
	/// Callers pass a time value. HasAxeEmbeddedInTheirNervousSystem reads it against Time.time.
	/// </summary>
	public void SetAxeEmbedded(float time)
	{
		_axeHitTime = time;
	}

	public void GetHit()
	{
		_bodyAnimator.GetHit(_direction);
	}

	/// <summary>
	/// Hits of under 1 damage produce no sound, no Retaliation and no popup.
	/// </summary>
	public void BlockEffects(float dmg)
	{
		if (dmg < 1f) return;

		if (_clipBlock == null)
			_clipBlock = Resources.Load("Sounds/block") as AudioClip;

		attackAudio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
		PlayAudioWithCD(_clipBlock);

		if (dwarfStats.specialItems.Contains("Retaliation"))
		{
			Retaliate();
		}

		popupHandler.DisplayText(transform.position, "block", Color.cyan);
	}

	/// <summary>
	/// The cooldown is twice the current attack-speed value in seconds: 1.2 gives 2.4 seconds. The
	/// burst uses the base attack with doubled impact force.
	/// </summary>
	public void Retaliate()
	{
		if (Time.time < _nextRetaliationTime) return;

		if (_clipRetaliate == null)
			_clipRetaliate = Resources.Load("Sounds/retaliate") as AudioClip;

		attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		attackAudio.PlayOneShot(_clipRetaliate);

		GameObject effect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Retaliation, isPlayer);
		if (effect != null)
		{
			effect.transform.position = transform.position;
			effect.transform.rotation = Quaternion.identity;
		}

		DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(this, combatStats.GetBaseAttackAmount(false));
		attackEffects.impactForce *= 2.0f;
		attackEffects.source = "Retaliation";
		attackEffects.info = "Retaliation";

		// Umbra Set adds Weakened and Exposed to the burst, using the value lists shown.
		if (dwarfStats.itemSet == "Umbra Set")
		{
			attackEffects.debuffs.Add(StatusHandler.Debuff.Weakened, new List<float> { 1, 5.0f });
			attackEffects.debuffs.Add(StatusHandler.Debuff.Exposed, new List<float> { 0.25f, 5.0f });
		}

		StartCoroutine(specialCombat.Explode(0.66f, attackEffects, true, 0f, null));

		_nextRetaliationTime = Time.time + (combatStats.GetCurrentAttackSpeed() * 2f);
	}

	public void ResistEffects()
	{
		popupHandler.DisplayText(transform.position, "resist", Color.cyan);
	}

	/// <summary>
	/// With Assassin Set, each dodge of at least 1 damage has a 15 percent chance to throw a toxic
	/// flask.
	/// </summary>
	public void DodgeEffects(float dmg)
	{
		if (dmg < 1f) return;

		if (dwarfStats.itemSet == "Assassin Set")
		{
			if (UnityEngine.Random.Range(0f, 1f) < 0.15f)
			{
				specialCombat.ThrowToxicFlask("Set", "Assassin Set");
			}
		}

		popupHandler.DisplayText(transform.position, "dodge", Color.cyan);
	}

	public void ParryEffects()
	{
		popupHandler.DisplayText(transform.position, "parry", Color.cyan);
	}

	/// <summary>
	/// Enrage feeds its stack amount to combatStats before showing the popup.
	/// </summary>
	public void EnrageEffects(int amount)
	{
		combatStats.SetEnrageIncrement(amount);
		popupHandler.DisplayText(transform.position, "enrage", Color.red, true);
	}

	public void ImmuneEffects()
	{
		popupHandler.DisplayText(transform.position, "immune", Color.magenta);
	}

	public void SacrificeEffects()
	{
		popupHandler.DisplayText(transform.position, "sacrifice", Color.magenta);
	}

	/// <summary>
	/// The clip is loaded once and cached, so the burp sound setting is read only on the first
	/// call.
	/// </summary>
	public void BeerEffects()
	{
		if (_clipBurp == null)
		{
			if (SaveDataManager.Instance.playerSettings.burpSounds == "on")
			{
				_clipBurp = Resources.Load("Sounds/burp") as AudioClip;
			}
			else
			{
				_clipBurp = Resources.Load("Sounds/burp_alternative") as AudioClip;
			}
		}

		attackAudio.pitch = UnityEngine.Random.Range(0.6f, 1.1f);
		PlayAudioWithCD(_clipBurp);
	}

	/// <summary>
	/// Both colliding units receive this callback, so each one fetches the other unit's melee
	/// attack and defends against it. Entering contact resolves the attack even if it deals 0
	/// damage.
	/// </summary>
	protected void OnCollisionEnter2D(Collision2D collision)
	{
		CombatDummy combatDummy = collision.collider.GetComponent<CombatDummy>();
		if (combatDummy == null)
		{
			return;
		}

		DwarfCombat signaller = combatDummy.GetAvailableDwarfCombat();
		if (signaller == null)
		{
			return;
		}

		DamageAndEffectContainer attackEffects = signaller.Attack();
		DefendMelee(attackEffects);
	}


	/// <summary>
	/// Ongoing contact repeats the attack exchange every 0.1 seconds, but only for attacks with
	/// positive damage.
	/// </summary>
	protected void OnCollisionStay2D(Collision2D collisionInfo)
	{
		_collisionTimer += Time.deltaTime;

		if (_collisionTimer > 0.1f)
		{
			_collisionTimer = 0f;
			CombatDummy combatDummy = collisionInfo.collider.GetComponent<CombatDummy>();
			if (combatDummy == null)
			{
				return;
			}

			DwarfCombat signaller = combatDummy.GetAvailableDwarfCombat();
			if (signaller == null)
			{
				return;
			}

			DamageAndEffectContainer attackEffects = signaller.Attack();

			if (attackEffects.dmg > 0f)
			{
				DefendMelee(attackEffects);
			}
		}
	}

	/// <summary>
	/// After half a second, a meteor is aimed at the target's ground-level center with 1.2 times
	/// magic damage. It relies on the ranged helper that Start creates for Meteor Strike.
	/// </summary>
	public IEnumerator ShootMeteor(DwarfCombat target)
	{
		yield return new WaitForSeconds(0.5f);
		Vector2 meteorStrikePosition = target.transform.position;
		meteorStrikePosition.y = target.dwarfStats.GetGround();
		meteorStrikePosition = meteorStrikePosition + target.GetCenterOffset();
		_rangedCombat.ShootMeteor(meteorStrikePosition, combatStats.GetMagicDamage() * 1.2f);
	}

	/// <summary>
	/// Runs in this order: ultimate-specific flags, counter-debuffs against the attacker, parry or
	/// Sky Set tornado, hit reaction, knockback, and finally ReceiveDamage.
	/// </summary>
	public virtual void DefendMelee(DamageAndEffectContainer attackEffects)
	{
		// get parameters from attack effects
		DwarfCombat attackerCombat = attackEffects.attacker;
		float dmg = attackEffects.dmg;
		Vector2 impactForce = attackEffects.impactForce;
		// Execute marks the attack once the target is below 25 percent health, or below 30 percent
		// against an Executioner Set. Whether the kill happens is left to the damage handler.
		if (attackEffects.ultimate == "Execute")
		{
			float executeThreshold = 0.25f;
			if (attackerCombat.dwarfStats.itemSet == "Executioner Set")
			{
				executeThreshold = 0.3f;
			}
			if (combatStats.GetHealthPerc() < executeThreshold)
			{
				attackEffects.isExecute = true;
			}
		}
		else if (attackEffects.ultimate == "Meteor Strike")
		{
			StartCoroutine(attackEffects.attacker.ShootMeteor(this));
		}
		else if (dmg > 0f)
		{
			// on hit effects when defending melee attack
			if (statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && attackerCombat.dwarfStats.itemSet == "White Reaver Set")
			{
				specialCombat.BloodExplosion(attackEffects.attacker, "Set", "White Reaver Set");
			}
		}

		if (dmg > 0f)
		{
			// The counter-debuff chances are stored as percentages. A value of 10 means
			// Random.value must be under 0.1.
			float chanceToBurnMeleeAttacker = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToBurnMeleeAttacker);
			if (chanceToBurnMeleeAttacker > 0f && UnityEngine.Random.value < chanceToBurnMeleeAttacker / 100.0f)
			{
				artifactController.CheckArtifacts("Hot Coal", dwarfStats);
				attackerCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning], this);
			}

			float chanceToShockMeleeAttacker = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToShockMeleeAttacker);
			if (chanceToShockMeleeAttacker > 0f && UnityEngine.Random.value < chanceToShockMeleeAttacker / 100.0f)
			{
				attackerCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Shocked, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked], this);
			}

			float chanceToFreezeMeleeAttacker = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToFreezeMeleeAttacker);
			if (chanceToFreezeMeleeAttacker > 0f && UnityEngine.Random.value < chanceToFreezeMeleeAttacker / 100.0f)
			{
				artifactController.CheckArtifacts("Frost Armor", dwarfStats);
				attackerCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Frozen, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen], this);
			}
		}

		// defensive moves
		if (!statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
		{
			// Blade Dance parries every hit. Otherwise the parry stat, as a percentage, is the
			// chance. A successful parry returns before ReceiveDamage, even for zero-damage
			// attacks.
			if (isUltimateTimerActive("Blade Dance") || UnityEngine.Random.Range(0f, 1f) < dwarfStats.GetSecondaryStatValue(SecondaryStat.parryChance) / 100f)//__MULTIPLIER
			{
				// display parry effect
				if (dmg > 0f)
				{
					// A parry sends the full damage back to the attacker, with the horizontal
					// impact force reversed.
					DamageAndEffectContainer reflectedDamageAndEffects = new DamageAndEffectContainer(this, attackEffects.dmg);
					reflectedDamageAndEffects.impactForce = attackEffects.impactForce;
					reflectedDamageAndEffects.impactForce.x *= -1;
					reflectedDamageAndEffects.source = "Reflected";
					reflectedDamageAndEffects.info = "Parry";
					attackerCombat.ReceiveDamage(reflectedDamageAndEffects);
					combatStats.battleStats.defenseBlocked += dmg;
					ParryEffects();
				}
				return;
			}
			else if (dwarfStats.itemSet == "Sky Set" && Time.time > _nextSkySetTime)
			{
				// The Sky Set tornado fires only while the ultimate is charging or running, with a
				// 3-second cooldown.
				if (isUltimateActive(dwarfStats.ultimate) || isUltimateTimerActive(dwarfStats.ultimate))
				{
					_rangedCombat.ShootTornado(1.5f);
					_nextSkySetTime = Time.time + 3f;
				}
			}
		}

		// prepare for reaction to hit
		if (attackEffects.dmg > 0f)
		{
			_bodyAnimator.GetHit(_direction);
		}

		// Thieves, and Archers or Cannoneers in the Rangers formation, knock themselves back
		// instead of taking the attacker's push. Health is floored at 20 percent. With dexterity
		// 20 at 60 percent health, bonus = 300 × 0.4 = 120, giving a force of (-150 × direction,
		// 170).
		bool isFormationBonusActive = (dwarfStats.profession == Profession.Archer || dwarfStats.profession == Profession.Cannoneer) && dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Rangers);

		if (dwarfStats.profession == Profession.Thief || isFormationBonusActive)
		{
			if (!_forceApplied)
			{
				_forceApplied = true;
				float healthPerc = Mathf.Max(0.2f, combatStats.GetHealthPerc());
				float bonusAmount = (200f + dwarfStats.dexterity * 5) * (1f - healthPerc);
				// A Spider below half health gets eight times the bonus.
				if (dwarfStats.race == Race.Spider && healthPerc < 0.5f)
				{
					bonusAmount *= 8;
				}
				float xImpact = -30f - bonusAmount;
				float yImpact = 50f + bonusAmount;

				Vector2 forceHit = new Vector2(_direction * xImpact, yImpact);

				_rb.AddForce(forceHit);
			}
			// The attack's impact force is cleared, so the only push on these professions is the
			// self-applied one above.
			attackEffects.impactForce = new Vector2(0f, 0f);
		}
		else
		{
			attackEffects.impactForce = impactForce;
		}

		// receiving damage
		ReceiveDamage(attackEffects, true, false, true);
	}

	/// <summary>
	/// True while a timed ultimate is counting down. isUltimateActive below tests the
	/// ultimateAttack flag instead.
	/// </summary>
	public bool isUltimateTimerActive(string ultimateName)
	{
		return ultimateActiveTimer > 0.0f && dwarfStats.ultimate == ultimateName;
	}

	public bool isUltimateActive(string ultimateName)
	{
		return ultimateAttack && dwarfStats.ultimate == ultimateName;
	}

	/// <summary>
	/// Arrows are removed after a delay rather than at the moment of death.
	/// </summary>
	private IEnumerator RemoveAllArrowsDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		statusHandler.RemoveAllArrows();
	}

	/// <summary>
	/// With gotKilled set, the damage handler is skipped and health is cut by current health plus
	/// 10; summons are killed this way. A result of 0 damage returns false with no effects.
	/// </summary>
	public virtual bool ReceiveDamage(DamageAndEffectContainer attackEffects, bool showDmgNumber = true, bool gotKilled = false, bool isMeleeAttack = false)
	{
		if (dwarfStats.isDead || !readyForCombat)
		{
			return false;
		}
		float dmg;
		bool isCrit = false;
		bool executed = false;

		if (gotKilled)
		{
			dmg = 1f;
			dwarfStats.reduceHealth(dwarfStats.getCurrentHealth() + 10.0f);
		}
		else
		{
			DamageReport damageReport = _damageHandler.ReceiveDamage(attackEffects, isMeleeAttack);
			gotKilled = damageReport.gotKilled;
			dmg = damageReport.damageAmount;
			isCrit = damageReport.isCrit;
			executed = damageReport.gotExecuted;
		}

		if (dmg == 0f)
		{
			return false;
		}

		if (gotKilled)
		{
			// An execution replaces the damage number with an "executed" popup. An attacker with
			// the Executioner Set also sets off a blood explosion.
			if (executed || attackEffects.ultimate == "Execute")
			{
				showDmgNumber = false;
				popupHandler.DisplayText(transform.position, "executed", Color.red, true);
				if (attackEffects.attacker.dwarfStats.itemSet == "Executioner Set")
				{
					specialCombat.BloodExplosion(attackEffects.attacker, "Set", "Executioner Set");
				}
			}

			if (statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && attackEffects.attacker.dwarfStats.specialItems.Contains("Blood Necklace"))
			{
				specialCombat.BloodExplosion(attackEffects.attacker, "Artifact", "Blood Necklace");
			}

			if (statusHandler.HasDebuff(StatusHandler.Debuff.Poisoned) && attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonSpreadOnDeath) > 0)
			{
				specialCombat.PoisonExplosion(attackEffects.attacker);
			}

			// All statuses are cleared on death, but arrows stay for 6 more seconds through
			// RemoveAllArrowsDelayed.
			statusHandler.RemoveAllDebuffs(true);
			statusHandler.RemoveAllBuffs();
			statusHandler.CleanupOldAnimations();

			StartCoroutine(RemoveAllArrowsDelayed(6));

			attackEffects.attacker.SignalKill(attackEffects);

			Vector2 deathImpact = new Vector2(0.0f, 100.0f);
			_rb.AddForce(deathImpact);

			_bodyAnimator.DeathAnimation();
			gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");

			// Lowering the ground by 0.26 makes IsGrounded false, so the corpse falls through the
			// normal airborne path until it rests on the lower line.
			dwarfStats.setGround(dwarfStats.GetGround() - 0.26f);

			// Summons die with their owner. They get gotKilled = true and no damage number.
			foreach (GameObject summon in summons)
			{
				DwarfCombat summonedCombat = summon.GetComponent<DwarfCombat>();
				// Trigger the "ReceiveDamage" method to kill all summoned ghosts
				summonedCombat.ReceiveDamage(attackEffects, false, true);
			}

			teamManager.SignalDeath(this, attackEffects.attacker);

			PlayDeathSound();

			// Enemies roll for loot and update quest progress. Player dwarfs record their damage
			// log, the damage type and the battle time as their cause of death.
			if (!isPlayer)
			{
				CheckLoot();
				QuestManager.Instance.TrackHuntOrWantedQuest(dwarfStats.dwarfName);
				QuestManager.Instance.TrackQuest(Quest.QuestType.Vanquish, attackEffects.damageType.ToString(), 1);
			}
			else if (dwarfStats.race == Race.Dwarf)
			{
				combatStats.battleStats.causeOfDeath = _damageHandler.logger.GenerateFormattedAndLocalizedLog();
				combatStats.battleStats.causeOfDeathType = attackEffects.damageType.ToString();
				combatStats.battleStats.timeOfDeath = BattleManager.Instance.GetBattleDuration();
			}
		}
		else
		{
			// The attacker's mana-steal stat is a percentage chance. On success, up to 20 mana is
			// burned here, and whatever BurnMana returns is given to the attacker.
			float burnArrowMana = (attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToStealMana) / 100.0f);
			if (burnArrowMana > 0f && UnityEngine.Random.Range(0f, 1f) < burnArrowMana)
			{
				float burnedMana = BurnMana(20f);
				attackEffects.attacker.RestoreMana(burnedMana);
			}

			// Damage over time neither flashes the unit nor triggers the Call items. The info
			// check keeps a Call effect from retriggering itself, and only the first Call item
			// found in this chain gets a roll.
			if (attackEffects.source != "DoT")
			{
				Flash(Color.white);

				if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Thunder") && attackEffects.info != "Call of Thunder")
				{
					// trigger additional arrows if valid
					if (UnityEngine.Random.value < 0.35f)
					{
						StartCoroutine(specialCombat.CallOfThunderRoutine(attackEffects.attacker));
					}
				}
				else if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Fire") && attackEffects.info != "Call of Fire")
				{
					// trigger call of fire if valid
					if (UnityEngine.Random.value < 0.1f)
					{
						StartCoroutine(specialCombat.CallOfFireRoutine(attackEffects.attacker));
					}
				}
				else if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Darkness") && attackEffects.info != "Call of Darkness")
				{
					if (UnityEngine.Random.value < 0.1f)
					{
						Vector2 specialSummonPos = new Vector2(_direction * 1f, 1f);
						specialSummonPos.x += attackEffects.attacker.transform.position.x;
						specialSummonPos.y += attackEffects.attacker.transform.position.y;
						attackEffects.attacker.specialCombat.SummonCrow(specialSummonPos, "Passive", "Call of Darkness");
					}
				}
			}
		}

		// Damage under 1 shows no number. A popup that reports a strong hit also shakes the
		// camera.
		if (showDmgNumber && dmg >= 1f)
		{
			bool isDoT = attackEffects.source == "DoT";
			bool cameraShakeActive = popupHandler.DisplayDamage(transform.position, dmg, isCrit, isDoT, isPlayer);
			if (cameraShakeActive)
			{
				ShakeCamera(0.2f, 0.05f);
			}
		}

		return dmg > 0f;
	}

	/// <summary>
	/// Only orcs play a death sound here. The method is virtual so subclasses can replace it.
	/// </summary>
	public virtual void PlayDeathSound()
	{
		if (dwarfStats.race == Race.Orc)
		{
			attackAudio.clip = _clipOrcDeath;
			attackAudio.pitch = UnityEngine.Random.Range(0.6f, 1.2f);
			attackAudio.Play();
		}
	}

	/// <summary>
	/// Called on the killer. Harvest heals a quarter of max health and recasts the ultimate, and
	/// Execute recasts it too.
	/// </summary>
	public void SignalKill(DamageAndEffectContainer attackEffects)
	{
		if (attackEffects.damageType == DamageType.Fire && attackEffects.source == "DoT")
		{
			artifactController.CheckArtifacts("Ashbringer Ring", dwarfStats);
		}
		if (attackEffects.info == "Frostbringer Ring")
		{
			artifactController.CheckArtifacts("Frostbringer Ring", dwarfStats);
		}
		if (attackEffects.info == "Stormbringer Ring")
		{
			artifactController.CheckArtifacts("Stormbringer Ring", dwarfStats);
		}
		string completedUltimate = attackEffects.ultimate;
		if (completedUltimate == "Harvest")
		{
			ReceiveHealing(combatStats.GetCurrentMaxHealth() / 4f, false, this, "ultimate");
			StartCoroutine(ReUseUltimate());
		}
		if (completedUltimate == "Execute")
		{
			StartCoroutine(ReUseUltimate());
		}
		if (attackEffects.info == "Blood Necklace")
		{
			artifactController.CheckArtifacts("Blood Necklace", dwarfStats);

		}
		if (attackEffects.info == "Black Lotus Ring")
		{
			artifactController.CheckArtifacts("Black Lotus Ring", dwarfStats);

			// Black Lotus Ring keeps a kill count on the item's battleEssence modifier, adding the
			// key on the first kill.
			Item blackLotusRing = artifactController.GetArtifact("Black Lotus Ring");
			if (blackLotusRing != null)
			{
				if (blackLotusRing.statModifiers.ContainsKey("battleEssence"))
				{
					blackLotusRing.statModifiers["battleEssence"] += 1;
				}
				else
				{
					blackLotusRing.statModifiers.Add("battleEssence", 1);
				}
			}
		}
	}

	/// <summary>
	/// Waits 0.1 seconds, then starts the ultimate wind-up for the current mode. castTimeModifier
	/// is passed only to ranged units.
	/// </summary>
	public IEnumerator ReUseUltimate(float castTimeModifier = 1f)
	{
		yield return new WaitForSeconds(0.1f);
		if (!IsRanged())
		{
			_meleeCombat.StartMeleeUltimatePrep();
		}
		else
		{
			_rangedCombat?.StartUltimatePrep(castTimeModifier);
			if (dwarfStats.profession == Profession.Archer)
			{
				_rangedCombat?.AdjustBowAngle();
			}
		}
	}

	/// <summary>
	/// The fourth berry checks Kakapo Egg. RestoreMana returns true when mana is already full or an
	/// ultimate is running, and in that case the berry gives a 3-second 30 percent Attack Up
	/// instead.
	/// </summary>
	public void ReceiveRimuBerry(DwarfCombat healerCombat, float healAmount)
	{
		combatStats.IncreaseStuffCounter(CombatStats.CountStuff.RimuBerries, 1);
		if (combatStats.GetStuffCounter(CombatStats.CountStuff.RimuBerries) == 4)
		{
			artifactController.CheckArtifacts("Kakapo Egg", dwarfStats);
		}
		ReceiveHealing(healAmount, healerCombat.combatStats.IsCriticalHit(1.0f), healerCombat, "ultimate");
		if (RestoreMana(30f))
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, 3, healerCombat, 0.3f);
		}
	}

	/// <summary>
	/// The receiver's own stats set the multiplier. For a base of 100, with heal received +20 and
	/// heal from allies +10, the result is 130. Bleeding halves it to 65, and a crit multiplies it
	/// by the healer's crit damage. Sudden death blocks all healing.
	/// </summary>
	public void ReceiveHealing(float amount, bool isCrit, DwarfCombat healerCombat, string source = "autoAttack")
	{
		if (suddenDeath) return;

		float healIncomingMultiplier = 1f + dwarfStats.GetSecondaryStatValue(SecondaryStat.healReceivedIncrease) / 100.0f;
		if (this == healerCombat)
		{
			healIncomingMultiplier += dwarfStats.GetSecondaryStatValue(SecondaryStat.healSelfIncrease) / 100.0f;
		}
		else
		{
			healIncomingMultiplier += dwarfStats.GetSecondaryStatValue(SecondaryStat.healAllyIncrease) / 100.0f;
		}
		amount *= healIncomingMultiplier;
		DwarfStats healerStats = healerCombat.dwarfStats;
		if (statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
		{
			amount *= 0.5f;
		}
		if (isCrit)
		{
			amount *= healerStats.getCritDamage();
			teamManager.persistentEffects?.SignalCritHeal(healerCombat, this);
		}
		if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveDebuff) > 0 && UnityEngine.Random.Range(0f, 1f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveDebuff) / 100.0f)
		{
			artifactController.CheckArtifacts("Archangel Figurine", dwarfStats);
			statusHandler.RemoveRandomDebuff();
		}
		if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToInspire) > 0 && UnityEngine.Random.Range(0f, 1f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToInspire) / 100.0f)
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.Inspire, 5, healerCombat, 0);
		}
		if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveArrow) > 0 && UnityEngine.Random.Range(0f, 1f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveArrow) / 100.0f)
		{
			statusHandler.RemoveArrow();
		}
		// Druid Set has a 15 percent chance to add regeneration: wisdom × 0.4, scaled by the
		// incoming multiplier and the healer's heal multiplier. Wisdom 50 with a 1.3 multiplier
		// gives 26 before the healer multiplier.
		if (healerCombat.dwarfStats.itemSet == "Druid Set")
		{
			if (UnityEngine.Random.Range(0f, 1f) < 0.15f)
			{
				float regenAmount = healerCombat.dwarfStats.wisdom * 0.4f;
				regenAmount *= healIncomingMultiplier;
				regenAmount *= healerCombat.combatStats.GetHealMultiplier();
				statusHandler.ApplyBuff(StatusHandler.Buff.Regeneration, 5f, healerCombat, regenAmount);
			}

		}
		float actualHealAmount = combatStats.RestoreHealth(amount);
		// Healing beyond missing health counts as overheal. With Sanctified Amulet it becomes a
		// shield capped at half of max health.
		float shieldAmount = amount - actualHealAmount;
		if (shieldAmount >= 1f && healerCombat.artifactController.CheckArtifacts("Sanctified Amulet", healerCombat.dwarfStats))
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10, healerCombat, Mathf.Min(combatStats.GetCurrentMaxHealth() * 0.5f, shieldAmount));
		}
		// Heals of 1 or less stop here: no Kakapo splash, no Scarab shield, no stat credit, no
		// popup.
		if (actualHealAmount <= 1f) return;

		// Kakapo Egg passes 20 percent of the heal, times the heal multiplier, to nearby allies.
		// Tagging the source keeps those splashes from splashing again.
		if (dwarfStats.specialItems.Contains("Kakapo Egg") && source != "Kakapo Egg")
		{
			HealAlliesInArea(actualHealAmount * combatStats.GetHealMultiplier() * 0.2f, 0.5f, "Kakapo Egg");
		}
		if (healerCombat.dwarfStats.scarabBrooch > 0 && UnityEngine.Random.Range(0f, 1f) < healerCombat.dwarfStats.scarabBrooch)
		{
			healerCombat.artifactController.CheckArtifacts("Scarab Brooch", healerCombat.dwarfStats);
			statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10, healerCombat, actualHealAmount);
		}

		// Ultimate and autoAttack heals go to their own totals, and every other source counts as
		// regeneration. Per-source credit is kept only for Dwarf and Boar healers.
		bool countedBySource = healerCombat.dwarfStats.race == Race.Dwarf || healerCombat.dwarfStats.race == Race.Boar;
		if (source == "ultimate")
		{
			healerCombat.combatStats.battleStats.supportHealUltimate += actualHealAmount;
		}
		else if (source == "autoAttack")
		{
			healerCombat.combatStats.battleStats.supportHealAutoAttack += actualHealAmount;
		}
		else
		{
			healerCombat.combatStats.battleStats.supportRegeneration += actualHealAmount;
			if (countedBySource)
			{
				healerCombat.combatStats.battleStats.AddAdditionalSupportSource(source, actualHealAmount);
			}
		}
		popupHandler.DisplayHealing(transform.position, actualHealAmount, isCrit);
	}

	public void Flash(Color color)
	{
		_bodyAnimator.Flash(color);
	}

	public void FlashFadeIn(float duration)
	{
		_bodyAnimator.FlashFadeIn(duration);
	}

	public GameObject GetShoulderPoint()
	{
		return _bodyAnimator.ShoulderPoint;
	}

	/// <summary>
	/// Returns true when mana cannot be added because it is full or an ultimate is charging or
	/// running. Returns false when mana was added, or when the unit has no ultimate.
	/// </summary>
	public bool RestoreMana(float amount)
	{
		if (dwarfStats.ultimate == "None") return false;
		if (ultimateActiveTimer > 0.0f || ultimateAttack)
		{
			return true;
		}
		if (dwarfStats.isManaFull())
		{
			return true;
		}
		dwarfStats.restoreMana(amount);
		return false;
	}

	public float BurnMana(float amount)
	{
		return dwarfStats.removeMana(amount);
	}

	public void Doom(DwarfCombat combatOrigin, DamageAndEffectContainer attackEffects)
	{
		StartCoroutine(DoomRoutine(combatOrigin, attackEffects));
	}

	/// <summary>
	/// The pooled Doom effect follows the unit for 0.9 seconds, then is detached and dropped to
	/// ground height if the unit is airborne; mirrored for enemies. If no effect is available, the
	/// damage still lands after the same delay.
	/// </summary>
	private IEnumerator DoomRoutine(DwarfCombat combatOrigin, DamageAndEffectContainer attackEffects)
	{
		GameObject effectObject = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Doom, isPlayer);
		if (effectObject == null)
		{
			yield return new WaitForSeconds(0.9f);
			ReceiveDamage(attackEffects);
			yield break;
		}

		Vector2 centerOffset = GetCenterOffset();
		Vector3 offset = new Vector3(-0.2f + centerOffset.x, 0.7f + centerOffset.y, 0f);
		if (!isPlayer)
		{
			offset.x *= -1f;
		}
		effectObject.transform.position = transform.position + offset;
		effectObject.transform.rotation = Quaternion.identity;
		effectObject.transform.parent = transform;

		yield return new WaitForSeconds(0.9f);
		effectObject.transform.parent = null;

		if (effectObject.transform.position.y - offset.y > dwarfStats.GetGround() + 0.01f)
		{
			effectObject.transform.position = new Vector3(effectObject.transform.position.x, dwarfStats.GetGround() + offset.y, effectObject.transform.position.z);
		}

		ReceiveDamage(attackEffects);
	}

	/// <summary>
	/// Healing Rain removes Burning before it starts.
	/// </summary>
	public void HealingRain(DwarfCombat healerDwarf)
	{
		statusHandler.RemoveDebuff(StatusHandler.Debuff.Burning, true);
		statusHandler.ApplyBuff(StatusHandler.Buff.HealingRain, 5f, healerDwarf, 0f);
	}

	/// <summary>
	/// Divine Set also restores 30 percent of max mana. The heal is always a crit and is counted as
	/// ultimate healing.
	/// </summary>
	public void Stossgebet(DwarfCombat healerDwarf)
	{
		if (healerDwarf.dwarfStats.itemSet == "Divine Set")
		{
			RestoreMana(dwarfStats.getMaxMana() * 0.3f);
		}
		statusHandler.RemoveAllArrows();
		ReceiveHealing(healerDwarf.combatStats.GetUltimateAmount(), true, healerDwarf, "ultimate");
		_bodyAnimator.Stossgebet();
	}

	/// <summary>
	/// Only ranged units with a ranged helper can use Last Prayer. All others return false.
	/// </summary>
	public bool LastPrayer()
	{
		if (IsRanged())
		{
			if (_rangedCombat == null) return false;
			return _rangedCombat.LastPrayer();
		}
		return false;
	}

	public bool Sacrifice()
	{
		return _meleeCombat.Sacrifice();
	}

	public DamageAndEffectContainer Attack()
	{
		return _meleeCombat.Attack();
	}

	/// <summary>
	/// Projectiles below the shoulder height minus 0.21, adjusted by the helmet offset, attach to
	/// the shoulder. Higher ones attach to the helmet and are flagged as stuck in it.
	/// </summary>
	public virtual void AttachProjectileToTransform(Projectile projectile, CombatDummy.DummyPosition dummyPosition)
	{
		Transform shoulderBase = _bodyAnimator.ShoulderPoint.transform;
		float yLimitForHelmetPenetration = shoulderBase.position.y - 0.21f; //__OFFSET basically the mean y coordinate of the hitbox for hats
		yLimitForHelmetPenetration = yLimitForHelmetPenetration + _bodyAnimator.GetCurrentHelmetOffset();
		if (projectile.transform.position.y < yLimitForHelmetPenetration)
		{
			projectile.transform.parent = shoulderBase;
		}
		else
		{
			projectile.transform.parent = _bodyAnimator.GetHelmetTransform();
			projectile.isStuckInHelmet = true;
		}
	}

	public Vector2 GetCenterOffset()
	{
		return _bodyAnimator.GetCenterOffset();
	}

	/// <summary>
	/// An item drop takes priority over mythril. Mythril rarity comes from the current shop tier
	/// and is added to the run's loot count.
	/// </summary>
	protected void CheckLoot()
	{
		var (dropMythril, loot) = BattleManager.Instance.CheckEnemyForItem(dwarfStats);

		if (loot != null)
		{
			Vector2 position = transform.position;
			position.y = dwarfStats.GetGround();
			position = position + _bodyAnimator.GetCenterOffset();
			GameObject itemDrop = Instantiate(Resources.Load("Combat/Prefabs/ItemDrop") as GameObject, position, Quaternion.identity);
			ItemDropBehaviour dropBehaviour = itemDrop.GetComponent<ItemDropBehaviour>();
			dropBehaviour.item = loot;
		}
		else if (dropMythril || BattleManager.Instance.HasMythrilDrop())
		{
			Vector2 position = transform.position;
			position.y = dwarfStats.GetGround();
			GameObject mythril = Instantiate(Resources.Load("Combat/Prefabs/MythrilDrop") as GameObject, position, Quaternion.identity);
			string rarity = ItemHelpers.Instance.GetRarityForShopTier((int)MainManager.Instance.shopTier, true);
			mythril.GetComponent<MythrilDropBehaviour>().rarity = rarity;
			MainManager.Instance.lootMythril[rarity] += 1;
		}
	}

	public bool IsRanged()
	{
		return _isRanged;
	}

	public void ApplyImpact(Vector2 impact, ForceMode2D forceMode = ForceMode2D.Force)
	{
		_rb.AddForce(impact, forceMode);
	}

	/// <summary>
	/// Only the forward component is cleared, so knockback away from the enemy keeps its speed.
	/// </summary>
	public void StopForwardMovement()
	{
		if (_rb.linearVelocity.x * _direction > 0)
		{
			Vector2 vel = _rb.linearVelocity;
			vel.x = 0;
			_rb.linearVelocity = vel;
		}
	}

	public bool IsBeingPushedBack()
	{
		return _rb.linearVelocity.x * _direction < 0;
	}

	public void HolyBlock()
	{
		_meleeCombat.HolyBlock();
	}

	public int GetDrawingLayer()
	{
		return _bodyAnimator.GetDrawingLayer();
	}

	public void ShakeCamera(float duration, float magnitude)
	{
		teamManager.ShakeCamera(duration, magnitude);
	}

	/// <summary>
	/// Runs the on-ultimate item and formation effects, then updates this unit's stats, then
	/// notifies the team.
	/// </summary>
	public virtual void SignalUltimateUse()
	{
		CheckAdditionalOnUltimateEffects();
		combatStats.SignalUltimateUse();
		teamManager.SignalUltimateUse(this);
	}

	/// <summary>
	/// Dice of Fate's chance stat is a percentage, and the 3-second buff carries the current crit
	/// chance. Heart of Thunder fires half the time. Units that are not Dwarves stop after these
	/// two.
	/// </summary>
	private void CheckAdditionalOnUltimateEffects()
	{
		// dice of fate relies on setting dwarf reference correctly in the buff class
		if (artifactController.CheckArtifacts("Dice of Fate", dwarfStats) && UnityEngine.Random.Range(0f, 1f) < dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToDice) / 100.0f)//__MULTIPLIER
		{
			statusHandler.ApplyBuff(StatusHandler.Buff.CritDice, 3, this, dwarfStats.getCritChance());
		}

		if (dwarfStats.specialItems.Contains("Heart of Thunder") && UnityEngine.Random.value < 0.5f)
		{
			specialCombat.HeartOfThunder();
		}

		if (dwarfStats.race != Race.Dwarf) return;

		if (dwarfStats.chanceToDisintegrate > 0 && UnityEngine.Random.Range(0f, 1f) < dwarfStats.chanceToDisintegrate)
		{
			artifactController.CheckArtifacts("Arkenstone", dwarfStats);
			specialCombat.Disintegrate(8f, 5f);
		}

		if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Wizardry))
		{
			// Wizardry with a two-handed staff can recast the ultimate at once with half the cast
			// time. The chance grows with the formation level.
			float proc = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.Wizardry, dwarfStats.formations[ClanHelpers.Formation.Wizardry]);
			if (dwarfStats.weaponType.Contains("Staff (2H)") && UnityEngine.Random.Range(0f, 1f) < proc)
			{
				GameObject effect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.ManaBurst, isPlayer);
				if (effect != null)
				{
					effect.transform.position = transform.position;
					effect.transform.rotation = Quaternion.identity;
				}

				StartCoroutine(ReUseUltimate(0.5f));
			}

		}

		if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.BloodHunters))
		{
			statusHandler.RemoveRandomDebuff();
		}

		// Supporters in Bannerlords heal the whole team for 10 percent of their own max health,
		// times their heal multiplier.
		if (dwarfStats.profession == Profession.Supporter && dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Bannerlords))
		{
			float healAmount = combatStats.GetCurrentMaxHealth() * 0.1f * combatStats.GetHealMultiplier();
			teamManager.HealAll(this, healAmount, "ultimate");
		}
	}

	public float GetVoidSlashMultiplier()
	{
		// Returns 1 plus twice the void-slash amount as a share of max health: 250 against 1000
		// max health gives 1.5.
		return 1f + 2f * _damageHandler.UseVoidSlashAmount() / combatStats.GetCurrentMaxHealth();
	}

	public void HealAlliesInArea(float healAmount, float radius, string source)
	{
		var (numOfColls, Coll) = ColliderArrayPool.CheckCollisionsCircle(transform.position, radius, contactFilterAlly);
		// At most 10 colliders are processed. The pooled array is handed back once the loop ends.
		numOfColls = Mathf.Min(numOfColls, 10);

		for (int i = 0; i < numOfColls; i++)
		{
			CombatDummy combatDummy = Coll[i].GetComponent<CombatDummy>();
			if (combatDummy == null) continue;

			DwarfCombat allyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
			if (allyDwarfCombat == null) continue;
			allyDwarfCombat.ReceiveHealing(healAmount, false, this, source);
		}

		ColliderArrayPool.Return(Coll);
	}

	public bool HasAxeEmbeddedInTheirNervousSystem()
	{
		return Time.time - _axeHitTime < 10f;
	}

	/// <summary>
	/// Normal restores the mode set in Start. CommandCharge forces melee and starts the ally push
	/// routine.
	/// </summary>
	public void ChangeStance(BattleStance battleStance)
	{
		if (battleStance == BattleStance.Normal)
		{
			_isRanged = _isRangedDefault;
		}
		else if (battleStance == BattleStance.CommandCharge)
		{
			_isRanged = false;
			StartCoroutine(CommandChargeRoutine());
		}
		_bodyAnimator.ChangeStance(battleStance);
	}

	/// <summary>
	/// Once per second while the ultimate timer runs, allies within 0.5 of this unit lose their
	/// movement-impairing debuffs and are pushed forward with a force of 100 + 2 × wisdom: wisdom
	/// 30 gives 160.
	/// </summary>
	protected IEnumerator CommandChargeRoutine()
	{
		while (isUltimateTimerActive("Command: Charge"))
		{
			GameObject effect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.CommandCharge, isPlayer);
			if (effect != null)
			{
				effect.transform.position = transform.position;
				effect.transform.rotation = Quaternion.identity;
			}

			var (numOfColls, Coll) = ColliderArrayPool.CheckCollisionsCircle(transform.position, 0.5f, contactFilterAlly);
			float multiplier = _direction * (100 + dwarfStats.wisdom * 2);
			for (int i = 0; i < numOfColls; i++)
			{
				CombatDummy combatDummy = Coll[i].GetComponent<CombatDummy>();
				if (combatDummy == null) continue;

				DwarfCombat allyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
				if (allyDwarfCombat == null) continue;

				allyDwarfCombat.statusHandler.RemoveAllMovementImpairingDebuffs();
				allyDwarfCombat.ApplyImpact(new Vector2(multiplier, 0), ForceMode2D.Force);
			}

			ColliderArrayPool.Return(Coll);
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// The 0.05-second gap applies across all clips, so a second sound inside that gap is dropped,
	/// not delayed.
	/// </summary>
	public void PlayAudioWithCD(AudioClip clip)
	{
		if (Time.time > _lastAudioTime + 0.05f)
		{
			attackAudio.PlayOneShot(clip);
			_lastAudioTime = Time.time;
		}
	}

	public Rigidbody2D GetRigidbody()
	{
		return _rb;
	}
}
