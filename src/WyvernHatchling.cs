/*
 * Companion sprite that flies above a dwarf in battle, and only while the DLC check passes. Each
 * second, Update picks the dwarf to follow and a new hover height. FixedUpdate eases the rigidbody
 * toward a point above that dwarf and flips the sprite to face its direction of travel.
 */
using UnityEngine;

public class WyvernHatchling : MonoBehaviour
{
    private Rigidbody2D _rb;
    private SpriteRenderer _spriteRenderer;
    private Animator _animator;

    /// <summary>
    /// Ranges from 1.2 to 1.7 units above the target, rerolled each second in Update.
    /// </summary>
    private float _currentFollowHeight = 1.2f;
    private float _followHeightBase = 1.2f;

    /// <summary>
    /// Starts at 1 second so the first approach is slow; after 5 seconds it drops to 0.5 for closer
    /// following.
    /// </summary>
    private float _smoothTime = 1f; 
    private Vector2 _velocity;

    private DwarfCombat _target;
    private float _targetCheckTimer = 0;

    private void Awake()
    {
        // Without the DLC the object is destroyed before any component is cached.
        if (!MainManager.Instance.IsWyvernHatchlingDLCEnabled())
        {
            Destroy(this.gameObject);
            return;
        }

        _rb = GetComponent<Rigidbody2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _animator = GetComponent<Animator>();

        WyvernHatchlingColor color = SaveDataManager.Instance.playerSettings.wyvernHatchlingColor;
        if (color == WyvernHatchlingColor.random)
        {
            System.Array values = System.Enum.GetValues(typeof(WyvernHatchlingColor));
            // The range starts at 1 and excludes its upper bound, so index 0 of the enum's value
            // list is never chosen when the random color is resolved.
            color = (WyvernHatchlingColor)values.GetValue(Random.Range(1, values.Length));
        }
        string animationName = "wyvern_hatchling_" + color.ToString();
        _animator.Play(animationName);

        StartCoroutine(AdjustSmoothTimeDelayed(0.5f, 5f));
        // After 1000 seconds the current animation state restarts from its beginning, once.
        StartCoroutine(AnimatorStateRestart());
    }

    private void Update()
    {
        _targetCheckTimer -= Time.deltaTime;
        if (_targetCheckTimer <= 0)
        {
            // Retargeting runs once a second rather than every frame.
            _targetCheckTimer = 1;
            _target = GetFollowDwarf();

            _currentFollowHeight = _followHeightBase + Random.Range(0f, 0.5f);
        }
    }

    private System.Collections.IEnumerator AnimatorStateRestart()
    {
        yield return new WaitForSeconds(1000);
        _animator.Play(_animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
    }

    private System.Collections.IEnumerator AdjustSmoothTimeDelayed(float newSmoothTime, float delay)
    {
        yield return new WaitForSeconds(delay);
        _smoothTime = newSmoothTime;
    }


    private void FixedUpdate()
    {
        if (_target == null)
        {
            return;
        }

        Vector2 targetPos = _target.transform.position;
        Vector2 currentPos = _rb.position;

        // Target follow position during fight
        Vector2 followPos = targetPos + Vector2.up * _currentFollowHeight;

        // Move in a delayed fashion toward the target position
        Vector2 newPos = Vector2.SmoothDamp(currentPos, followPos, ref _velocity, _smoothTime);
        _rb.MovePosition(newPos);

        // Sprite flip based on movement direction
        float directionX = followPos.x - currentPos.x;
        // The 0.1 dead zone keeps the sprite from flipping back and forth while the hatchling
        // hovers almost directly above the target.
        if (directionX > 0.1f)
        {
            _spriteRenderer.flipX = false;
        }
        else if (directionX < -0.1f)
        {
            _spriteRenderer.flipX = true;
        }
    }

    private DwarfCombat GetFollowDwarf()
    {
        DwarfCombat target = BattleManager.Instance.GetFocusDwarf();
        if (target == null)
        {
            // With no focus dwarf, the frontline of GetTeamManagerOpponent(false) is followed; if
            // that is also null, FixedUpdate leaves the hatchling where it is.
            target = BattleManager.Instance.GetTeamManagerOpponent(false).FindFrontline(false);
        }
        return target;
    }


}
