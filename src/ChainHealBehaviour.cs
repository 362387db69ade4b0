using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chain Heal ultimate: a healing orb that flies to its first ally, heals it, then jumps on to the
/// most wounded ally not yet healed, healing as many allies as the caster's number of targets. It
/// removes itself when the chain is done or no ally is left.
/// </summary>
public class ChainHealBehaviour : MonoBehaviour
{
    // Units per second, the starting speed of the Kugelblitz ball.
    private const float SPEED = 5f;
    // An ally counts as reached within this distance, as for the Kugelblitz.
    private const float REACH_DISTANCE = 0.1f;

    private DwarfCombat _caster;
    private DwarfCombat _target;
    private int _life;
    private readonly List<DwarfCombat> _healedAllies = new List<DwarfCombat>();

    public void SetCasterAndTarget(DwarfCombat caster, DwarfCombat target)
    {
        _caster = caster;
        _target = target;
        // The first ally is always healed, even if the caster's target count is not above zero.
        _life = Mathf.Max(1, caster.dwarfStats.numTargets);
    }

    private void Update()
    {
        if (_caster == null)
        {
            Destroy(gameObject);
            return;
        }

        // An ally that fell (or was removed) while the orb was on its way is replaced.
        if (_target == null || _target.dwarfStats.isDead)
        {
            _target = FindNextTarget();
            if (_target == null)
            {
                Destroy(gameObject);
                return;
            }
        }

        Vector3 targetPosition = _target.transform.position;
        float distance = Vector3.Distance(transform.position, targetPosition);
        float step = Mathf.Min(SPEED * Time.deltaTime, distance);
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, step);

        if (distance - step < REACH_DISTANCE)
        {
            Heal(_target);
            _healedAllies.Add(_target);
            _life--;

            _target = _life > 0 ? FindNextTarget() : null;
            if (_target == null)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Heal(DwarfCombat ally)
    {
        ally.ReceiveHealing(_caster.combatStats.GetUltimateAmount(), _caster.combatStats.IsCriticalHit(), _caster, "ultimate");

        // The same flash as the healers' basic heal, following the healed ally.
        GameObject effect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyHeal, _caster.isPlayer);
        if (effect != null)
        {
            effect.transform.position = ally.transform.position;
            effect.transform.rotation = Quaternion.identity;
            effect.transform.parent = ally.transform;
        }
    }

    /// <summary>
    /// The living, combat-ready ally of the caster's team with the lowest health share that this
    /// chain has not healed yet; null when there is none.
    /// </summary>
    private DwarfCombat FindNextTarget()
    {
        DwarfCombat next = null;
        float lowestHealthPerc = float.MaxValue;
        foreach (DwarfCombat ally in _caster.teamManager.teamMembersCombat)
        {
            if (ally == null || ally.dwarfStats.isDead || !ally.readyForCombat || _healedAllies.Contains(ally))
            {
                continue;
            }
            float healthPerc = ally.combatStats.GetHealthPerc();
            if (healthPerc < lowestHealthPerc)
            {
                lowestHealthPerc = healthPerc;
                next = ally;
            }
        }
        return next;
    }
}
