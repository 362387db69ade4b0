/*
 * Moves a lightning ball that chases a target, damages it on arrival, then jumps to a random
 * nearby opponent until its hit count runs out or no target is found. SetCasterAndTarget must be
 * called after spawning; it sets the hit count from the caster's target number and may enable
 * forking. On a jump, GetRandomCloseTarget can clone the ball toward a second target, passing the
 * remaining hits and current speed to the clone.
 */
using UnityEngine;

public class KugelblitzBehaviour : MonoBehaviour
{
    private DwarfCombat _target;

    private DwarfCombat _combatOrigin;

    private float _speed;

    private DamageAndEffectContainer _damageAndEffectContainer;

    private int _life;

    private bool _isPlayer;
    private AudioSource _audioSource;
    private float _forkChance;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    public void SetCasterAndTarget(DamageAndEffectContainer attackEffects, DwarfCombat caster, DwarfCombat target, int remainingLife = 0, float currentSpeed = 0)
    {
        _combatOrigin = caster;
        _target = target;
        _isPlayer = _combatOrigin.isPlayer;
        _damageAndEffectContainer = attackEffects;
        _forkChance = 0f;
        // A positive remainingLife marks a fork. A fork keeps the hit count passed to it and gets
        // no fork chance, so forks never fork again.
        if (remainingLife > 0)
        {
            _life = remainingLife;
        }
        else
        {
            _life = _combatOrigin.dwarfStats.numTargets;
            if (caster.dwarfStats.itemSet.Contains("Storm Set"))
            {
                _forkChance = 0.15f;
            }
        }
        // Speed starts at 5, or at the passed speed if that is faster, so a fork keeps its
        // parent's pace.
        if (currentSpeed > 5f)
        {
            _speed = currentSpeed;
            return;
        }
        _speed = 5f;
    }

    private void Update()
    {
        if (_target == null)
        {
            Destroy(gameObject);
            return;
        }
        Vector3 targetPosition = _target.transform.position;
        float distance = Vector3.Distance(transform.position, targetPosition);
        float step = _speed * Time.deltaTime;
        // Clamping the step keeps MoveTowards from overshooting; arrival counts once less than 0.1
        // units remain.
        if (step > distance)
        {
            step = distance;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, step);
        if (distance - step < 0.1f)
        {
            _target.ReceiveDamage(_damageAndEffectContainer);
            // Each hit adds 0.5 while speed is below 10, so it climbs from 5 to 10 after ten hits
            // and then stays there.
            if (_speed < 10f)
            {
                _speed += 0.5f;
            }
            // For example, numTargets 3 hits three dwarves before removal, if enough targets lie
            // within reach.
            _life--;
            if (_life <= 0)
            {
                Destroy(gameObject);
                return;
            }
            _target = GetRandomCloseTarget();
            if (_target == null)
            {
                Destroy(gameObject);
                return;
            }
            // Skipping playback while the sound is still running avoids restarting it on rapid
            // jumps.
            if (!_audioSource.isPlaying)
            {
                _audioSource.pitch = Random.Range(0.8f, 1.1f);
                _audioSource.Play();
            }
        }
    }

    public DwarfCombat GetRandomCloseTarget()
    {
        int layerMask;
        if (_isPlayer)
        {
            layerMask = 1 << LayerMask.NameToLayer("Enemy");
        }
        else
        {
            layerMask = 1 << LayerMask.NameToLayer("Player");
        }
        // The search covers 1.5 units around the ball's current position on the opposing layer;
        // the dwarf just hit is excluded.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 1.5f, layerMask);
        var candidates = new System.Collections.Generic.List<DwarfCombat>();
        foreach (Collider2D collider2D in colliders)
        {
            DwarfCombat combat = collider2D.GetComponent<DwarfCombat>();
            if (combat != null && combat != _target)
            {
                // A dwarf with Lightning Rod is returned at once, ahead of the random choice and
                // forking. If several have it, the first collider found wins.
                if (combat.dwarfStats.specialItems.Contains("Lightning Rod"))
                {
                    return combat;
                }
                candidates.Add(collider2D.GetComponent<DwarfCombat>());
            }
        }
        if (candidates.Count == 0)
        {
            return null;
        }
        if (_forkChance > 0f && candidates.Count >= 2 && Random.Range(0f, 1f) < _forkChance)
        {
            DwarfCombat target = candidates[Random.Range(0, candidates.Count)];
            GameObject fork = GameObject.Instantiate(gameObject, transform.position, Quaternion.identity);
            // The clone receives half the remaining hits rounded up, so 3 remaining gives the
            // clone 2, while this ball keeps its own count.
            int remainingBolts = Mathf.CeilToInt(_life / 2f);
            fork.GetComponent<KugelblitzBehaviour>().SetCasterAndTarget(_damageAndEffectContainer, _combatOrigin, target, remainingBolts, _speed);
            // Requiring two candidates guarantees one remains after removing the fork's target, so
            // the two balls head for different dwarves.
            candidates.Remove(target);
            return candidates[Random.Range(0, candidates.Count)];
        }
        return candidates[Random.Range(0, candidates.Count)];
    }
}
