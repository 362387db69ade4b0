/*
 * Drives the dragon's body animation. Awake casts the inherited outfitter to DragonOutfitter,
 * loads the bite clip and adds a raid-specific suffix to both head animation names. Attack and
 * AttackRanged play those names on the head animator. Each animation frame repositions the helmet
 * and shoulder points from per-frame offset tables, and the mirror-scale calls forward to the
 * outfitter's outline.
 */
using UnityEngine;

public class BodyAnimationDragon : BodyAnimation
{
  public GameObject Body;
  DragonOutfitter _dragonOutfitter;

  public AudioSource extraAudio;
  AudioClip _clipStormBite;

  protected override void Awake() {
    base.Awake();
    _shoulderRotationPoint.x = -0.25f;
    _shoulderRotationPoint.y = 0.25f;
    // The explicit cast throws InvalidCastException when the inherited outfitter is not a
    // DragonOutfitter, and every head animation and outline call below goes through it.
    _dragonOutfitter = (DragonOutfitter)this._dwarfOutfitter;
    extraAudio.volume = SoundManager.Instance.soundVolume;
    _clipStormBite = Resources.Load("Sounds/dragon_stormbite") as AudioClip;
    // The name fields are initialised before Awake runs, so an ice raid turns them into
    // "dragon_attack_melee_ice" and "dragon_attack_ranged_ice"; other raid titles keep the plain
    // names.
    RaidTitle raidTitle = MainManager.Instance.GetCurrentRaidTitle();
    if (raidTitle == RaidTitle.DragonIce) {
      _attackMeleeString += "_ice";
      _attackRangedString += "_ice";
    }
    if (raidTitle == RaidTitle.DragonStorm) {
      _attackMeleeString += "_storm";
      _attackRangedString += "_storm";
    }
  }

  public override float GetCurrentHelmetOffset() {
    return 1000f;
  }

  /// <summary>
  /// Always reports a ranged attack but plays the melee-named head animation and the bite sound;
  /// the ranged animation is played separately by AttackRanged. The duration is scaled by
  /// Time.timeScale before it goes into the inherited timing fields, and displayVisualEffect is not
  /// used.
  /// </summary>
  public override AttackType Attack(float attackSpeed, bool displayVisualEffect = false) {
    attackSpeed *= Time.timeScale;
    int attackType = (int)AttackType.Ranged;

    _dragonOutfitter.dragonHeadAnimator.Play(_attackMeleeString, 0);
    extraAudio.clip = _clipStormBite;
    extraAudio.pitch = Random.Range(0.8f, 1.1f);
    extraAudio.Play();

    _targetTime = attackSpeed;
    _restoreTime = Time.time + _targetTime;
    _resetPosition = true;

    return (AttackType)attackType;
  }

  public void AttackRanged() {
    _dragonOutfitter.dragonHeadAnimator.Play(_attackRangedString, 0);
  } 

  /// <summary>
  /// Positions are rebuilt from the body's own position each call, so offsets never accumulate.
  /// frameNum must be 0 to 11 to index the 12-entry tables, e.g. frame 6 puts the helmet at (0,
  /// -0.12) and the shoulder at (+0.03, -0.09) from the body.
  /// </summary>
  public override void UpdateBodyAnimationFrame(int frameNum) {
    Vector3 newHelmetPosition = this.transform.position;
    newHelmetPosition.x += _offsetDragonHeadX[frameNum];
    newHelmetPosition.y += _offsetDragonHeadY[frameNum];
    this.Helmet.transform.position = newHelmetPosition;

    Vector3 newShoulderPosition = this.transform.position;
    newShoulderPosition.x += _offsetDragonWingX[frameNum];
    newShoulderPosition.y += _offsetDragonWingY[frameNum];
    this.ShoulderPoint.transform.position = newShoulderPosition;

    _frameNum = frameNum;
  }

  float[] _offsetDragonHeadX = { 
     0f, 
    -0.01f, 
    -0.01f, 
    -0.01f, 
     0f, 
     0f,
     0f,
     0.02f,
     0.02f,
     0.01f,
     0.01f,
     0f
  };

  float[] _offsetDragonHeadY = { 
     0f, 
    -0.02f, 
    -0.04f,
    -0.06f, 
    -0.08f,
    -0.10f, 
    -0.12f, 
    -0.10f, 
    -0.08f, 
    -0.06f, 
    -0.04f, 
    -0.02f 
  };

  float[] _offsetDragonWingX = { 
     0f, 
     0.01f, 
     0.01f, 
     0.01f,
     0.02f,
     0.02f,
     0.03f, 
     0.03f,
     0.02f,
     0.01f,
     0f,
    -0.01f
  };

  float[] _offsetDragonWingY = { 
     0f,
    -0.01f, 
    -0.03f, 
    -0.04f, 
    -0.06f, 
    -0.08f, 
    -0.09f, 
    -0.07f, 
    -0.05f,
    -0.02f, 
     0f, 
     0.02f 
  };

  public void ActivateMirrorScales() {
    _dragonOutfitter.ActivateOutline();
  }

  public void DeactivateMirrorScales() {
    _dragonOutfitter.DeactivateOutline();
  }

  string _attackMeleeString = "dragon_attack_melee";
  string _attackRangedString = "dragon_attack_ranged";

  public Vector2 GetHeadPosition() {
    return this.Helmet.transform.position;
  }

  public override Vector2 GetCenterOffset() {
    return new Vector2(-0.7f, -0.1f);
  }
}
