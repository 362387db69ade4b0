/*
 * Animates the spider: Attack plays the fang clip at a random pitch and sets the inherited timing
 * fields, and each frame shifts the helmet and body vertically from two 12-entry offset tables.
 */
using UnityEngine;

public class BodyAnimationSpider : BodyAnimation
{
  public AudioSource extraAudio;
  public GameObject Body;

  AudioClip _clipBasicAttack;

  protected override void Awake() {
    base.Awake();
    _shoulderRotationPoint.x = -0.25f;
    _shoulderRotationPoint.y = 0.25f;
    extraAudio.volume = SoundManager.Instance.soundVolume;
    _clipBasicAttack = Resources.Load("Sounds/spider_fang") as AudioClip;
  }

  public override float GetCurrentHelmetOffset() {
    return 1000f;
  }

  /// <summary>
  /// Shoulder and arm rotation are overridden with empty bodies, so calls from shared code leave
  /// the spider's pose unchanged.
  /// </summary>
  public override void RotateShoulder(float angle) {
  }

  public override void RotateArms(float targetAngle, float targetTime, bool resetRotation) {
  
  }

  /// <summary>
  /// Always reports an underhand attack; the duration is scaled by Time.timeScale and the pitch is
  /// drawn between 0.8 and 1.1.
  /// </summary>
  public override AttackType Attack(float attackSpeed, bool displayVisualEffect = false) {
    attackSpeed *= Time.timeScale;
    int attackType = (int)AttackType.Underhand;
    extraAudio.clip = _clipBasicAttack;
    extraAudio.pitch = Random.Range(0.8f, 1.1f);
    extraAudio.Play();

    _targetTime = attackSpeed;
    _restoreTime = Time.time + _targetTime;
    _resetPosition = true;

    return (AttackType)attackType;
  }

  /// <summary>
  /// frameNum must be 0 to 11 and only y changes, e.g. frame 3 leaves the helmet level with the
  /// body and lowers the body by 0.02.
  /// </summary>
  public override void UpdateBodyAnimationFrame(int frameNum) {
    Vector3 newHelmetPosition = this.transform.position;
    newHelmetPosition.y += _offsetSpiderHeadY[frameNum];
    this.Helmet.transform.position = newHelmetPosition;
    
    Vector3 newBodyPosition = this.transform.position;
    newBodyPosition.y += _offsetSpiderBodyY[frameNum];
    this.Body.transform.position = newBodyPosition;

    _frameNum = frameNum;
  }

  float[] _offsetSpiderHeadY = { 
    0f,
    0.01f,
    0.01f,
    0f, 
    -0.01f,
    0f,
    0.01f,
    0.01f,
    0.01f,
    0f,
    -0.01f,
    0f
  };

  float[] _offsetSpiderBodyY = { 
    0f,
    0f, 
    -0.01f,
    -0.02f, 
    -0.01f,
    0f,
    0f,
    0f,
    -0.01f,
    -0.02f, 
    -0.01f,
    0f
  };

  public override Vector2 GetCenterOffset() {
    return new Vector2(0f, 0f);
  }
}
