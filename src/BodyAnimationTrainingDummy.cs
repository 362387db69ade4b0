/*
 * Gives the training dummy a body animation that never attacks: CanAttack is false, Attack only
 * returns a value, and frames just record their number.
 */
using UnityEngine;

public class BodyAnimationTrainingDummy : BodyAnimation
{
  /// <summary>
  /// Skips base.Awake and instead looks up the dummy's stats and outfitter on its parents, zeroing
  /// the rotation and translation targets.
  /// </summary>
  protected override void Awake() {
    _dwarfStats = this.GetComponentInParent<TrainingDummyStats>();
    _dwarfOutfitter = this.GetComponentInParent<TrainingDummyOutfitter>();
    _targetAngle = 0f;
    _targetTranslationShoulder = 0f;
    _targetTranslationOffhand = 0f;
  }

  public override float GetCurrentHelmetOffset() {
    return 0f;
  }

  public override AttackType Attack(float attackSpeed, bool displayVisualEffect = false) {
    return AttackType.OneHand;
  }

  public override void UpdateBodyAnimationFrame(int frameNum) {
    _frameNum = frameNum;
  }

  public override Vector2 GetCenterOffset() {
    return new Vector2(0f, 0f);
  } 

  public override bool CanAttack() {
    return false;
  }
}
