/*
 * Adds two timed behaviours to the base dwarf combat for a troll: a repeating battlecry and an
 * enrage that grows with time. Start loads sounds, finds the ExtraAudio child, creates a
 * RangedCombat, and sets the battlecry interval and fear chance from the raid and level numbers.
 * FixedUpdate fires the battlecry only if the troll has the "Battlecry" special item. It also
 * counts whole seconds of combat and, after 180, passes the overflow to EnrageEffects.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrollCombat : DwarfCombat
{
	protected AudioClip _clipBattlecry;
	protected AudioClip _clipTrollDeath;
	public AudioSource extraAudio;

	protected float _combatTimer;
	protected int _secondIncrement;
	protected float _secondIncrementTimer;

	protected float _battlecryDelay = 10.0f;
	protected float _battlecryChance = 0.25f;
    
	

	protected override void Start()
	{
		base.Start();
		

		_clipBattlecry = Resources.Load ("Sounds/troll_battlecry") as AudioClip;

		extraAudio = transform.Find ("ExtraAudio").GetComponent<AudioSource> ();
		extraAudio.volume = SoundManager.Instance.soundVolume;

		_rangedCombat = ScriptableObject.CreateInstance ("RangedCombat") as RangedCombat;
		_rangedCombat.Init (this, _bodyAnimator);
		_clipTrollDeath = Resources.Load ("Sounds/troll_death") as AudioClip;

		if (MainManager.Instance.raidLevel > 1) {
			_battlecryDelay = 8.0f;
			_battlecryChance = 0.3f;
		}

		// This check runs second, so it wins: raidLevel 2 with level 400 ends at 12 s and 0.2.
		if (MainManager.Instance.level > 349) {
			_battlecryDelay = 12.0f;
			_battlecryChance = 0.2f;
		}

		// The first battlecry comes no sooner than one full interval after Start.
		_combatTimer = Time.time + _battlecryDelay;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate ();

		if (dwarfStats.isDead)
			return;

		if (dwarfStats.specialItems.Contains ("Battlecry") && Time.time > _combatTimer) {
			Battlecry ();
			// Later battlecries come at the interval plus 0 to 4 s, for example 8 to 12 s on
			// higher raids.
			_combatTimer = Time.time + _battlecryDelay + Random.Range (0.0f, 4.0f);
		}

		_secondIncrementTimer += Time.deltaTime;
		if (_secondIncrementTimer > 1.0f) {
			// Subtracting 1 instead of resetting keeps the leftover fraction, so the seconds count
			// does not drift.
			_secondIncrementTimer -= 1.0f;
			_secondIncrement++;
			// Enrage starts at second 181 with EnrageEffects(1), and the argument rises by one
			// each second after that.
			if (_secondIncrement > 180)
				EnrageEffects (_secondIncrement - 180);
		}
	}

	protected void Battlecry()
	{
		extraAudio.clip = _clipBattlecry;
		extraAudio.pitch = Random.Range (0.8f, 1.0f);
		extraAudio.Play ();

		List<DwarfCombat> opponents = BattleManager.Instance.GetTeamManagerOpponent (isPlayer).teamMembersCombat;
		bool nightmarePlayed = false;
		foreach (DwarfCombat d in opponents) {
			// Each opponent is rolled for fear on its own, so any number of them can be feared by
			// one cry.
			if (Random.Range (0.0f, 1.0f) < _battlecryChance) {
				d.statusHandler.ApplyDebuff (StatusHandler.Debuff.Feared, 30, this, 1, 0);
				
				// Nightmare fires at most once per battlecry, for the first feared opponent found
				// with three or more Feared stacks.
				if (!nightmarePlayed && d.statusHandler.CheckDebuffStacks (StatusHandler.Debuff.Feared) >= 3) {
					nightmarePlayed = true;
					_rangedCombat.Nightmare ();
				}
			}
		}
	}

	public override void PlayDeathSound ()
	{
		// The death sound plays on attackAudio, not extraAudio, at a lower pitch range of 0.6 to
		// 0.8.
		attackAudio.clip = _clipTrollDeath;
		attackAudio.pitch = Random.Range (0.6f, 0.8f);
		attackAudio.Play ();
	}
}
