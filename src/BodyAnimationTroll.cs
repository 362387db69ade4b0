/*
 * Sets the troll's attack style from its name and bobs its shoulder point vertically on each
 * animation frame.
 */
using UnityEngine;

public class BodyAnimationTroll : BodyAnimation
{
  protected override void Awake() {
    base.Awake();
    _shoulderRotationPoint.x = -0.39f;
    _shoulderRotationPoint.y = 0.12f;

    // The checks run in order with case-sensitive Contains, so the first match wins; a name that
    // matches none keeps the inherited attack translation and type.
    if (_dwarfStats.dwarfName.Contains("Cave")) {
      _attackTranslation = 0.15f;
      _attackType = AttackType.Sword;
    } else if (_dwarfStats.dwarfName.Contains("Mountain")) {
      _attackTranslation = 0.1f;
      _attackType = AttackType.OneHand;
    } else if (_dwarfStats.dwarfName.Contains("Forest")) {
      _attackTranslation = 0.1f;
      _attackType = AttackType.OneHand;
    }
  }


  public override float GetCurrentHelmetOffset() {
    return 1000f;
  }

  /// <summary>
  /// Forwards to the base attack with displayVisualEffect forced to false.
  /// </summary>
  public override AttackType Attack(float attackSpeed, bool displayVisualEffect = false) {
    return base.Attack(attackSpeed, false);
  }

  /// <summary>
  /// The table has only six entries, so frameNum must be 0 to 5.
  /// </summary>
  public override void UpdateBodyAnimationFrame(int frameNum) {
    Vector3 newShoulderPosition = this.transform.position;
    newShoulderPosition.y += _offsetTrollShoulder[frameNum];
    this.ShoulderPoint.transform.position = newShoulderPosition;
    _frameNum = frameNum;
  }

  float[] _offsetTrollShoulder = { 
    0f,
    -0.01f,
    -0.02f,
    0,
    -0.01f,
    -0.02f
  };

  public override Vector2 GetCenterOffset() {
    return new Vector2(0.28f, -0.28f);
  } 
}
