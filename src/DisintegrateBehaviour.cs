/*
 * Plays a timed disintegration effect on one target, pinning its vertical position and damaging it
 * once per second. SetCasterAndTarget must be called after spawning. It builds the damage data and
 * starts two coroutines: one drives the start, loop and end animations and then removes the
 * object, the other deals the damage and small explosions. If the target dies first, Update
 * removes the object early and resets the target's constraints.
 */
using System.Collections;
using UnityEngine;

public class DisintegrateBehaviour : MonoBehaviour
{
    public Animator animator;

    private string _startState = "disintegrate_start";

    private string _loopState = "disintegrate_loop";

    private string _endState = "disintegrate_end";

    private float _startDuration = 0.5f;

    private float _endDuration = 0.6f;

    private DwarfCombat _target;

    private DwarfCombat _caster;

    private DamageAndEffectContainer _attackEffectsMainTarget;

    private DamageAndEffectContainer _attackEffectsExplosion;
    private AudioSource _audioSource;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    public void SetCasterAndTarget(DwarfCombat caster, DwarfCombat target, float totalDuration)
    {
        _caster = caster;
        _target = target;
        // OR adds the Y freeze to the existing constraints, but both exit paths later replace the
        // constraints wholesale with FreezeRotation only.
        _target.GetRigidbody().constraints |= RigidbodyConstraints2D.FreezePositionY;
        // Each tick's explosion deals 20% of the target's current maximum health, for example 10
        // for a target with 50 maximum health.
        _attackEffectsExplosion = new DamageAndEffectContainer(_caster, _target.combatStats.GetCurrentMaxHealth() * 0.2f);
        _attackEffectsExplosion.source = "Disintegrate";
        _attackEffectsExplosion.info = "Arkenstone";
        _attackEffectsExplosion.impactForce = Vector2.zero;

        // The main-target hit copies the explosion data, then is made undodgeable, unblockable and
        // true damage.
        _attackEffectsMainTarget = new DamageAndEffectContainer(_attackEffectsExplosion);
        _attackEffectsMainTarget.isDodgeable = false;
        _attackEffectsMainTarget.isBlockable = false;
        _attackEffectsMainTarget.isTrueDamage = true;

        StartCoroutine(PlayEffectRoutine(totalDuration));
        StartCoroutine(DamageRoutine(totalDuration, 1f));
    }

    private IEnumerator PlayEffectRoutine(float totalDuration)
    {
        animator.Play(_startState);
        yield return new WaitForSeconds(_startDuration);
        animator.Play(_loopState);
        // The loop fills whatever time remains after the 0.5 s start and 0.6 s end. A total under
        // 1.1 s skips the loop, and the effect then runs past the total.
        float loopDuration = Mathf.Max(0, totalDuration - _startDuration - _endDuration);
        yield return new WaitForSeconds(loopDuration);
        animator.Play(_endState);
        yield return new WaitForSeconds(_endDuration);
        _target.GetRigidbody().constraints = RigidbodyConstraints2D.FreezeRotation;
        Destroy(gameObject);
    }

    private IEnumerator DamageRoutine(float totalDuration, float damageInterval)
    {
        float elapsedTime = 0;
        while (elapsedTime < totalDuration)
        {
            // Elapsed time advances before the wait, so the first hit is immediate and there are
            // ceil(totalDuration) hits. For example, 2.5 s gives hits at 0, 1 and 2 s.
            elapsedTime += damageInterval;
            _target.ReceiveDamage(_attackEffectsMainTarget);
            // This explosion coroutine runs on this component, so it stops when this object is
            // destroyed.
            StartCoroutine(_target.specialCombat.Explode(0.2f, _attackEffectsExplosion, false, 0, _target));
            yield return new WaitForSeconds(damageInterval);
        }
    }

    void Update()
    {
        if (_target != null && _target.dwarfStats.isDead)
        {
            _target.GetRigidbody().constraints = RigidbodyConstraints2D.FreezeRotation;
            Destroy(gameObject);
        }
    }
}
