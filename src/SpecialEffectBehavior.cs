/*
 * Plays a pooled sprite effect. Init stores the renderer's original colour and the animation name,
 * then activates the object. OnEnable restarts the timer, colour and animation and queues any
 * fades. Update drifts the effect and deactivates it after its lifetime, and ExtendDuration
 * reattaches or refreshes one that is already in use.
 */
using UnityEngine;
using System.Collections;

public class SpecialEffectBehavior : MonoBehaviour
{
    [HideInInspector]
    public Vector2 movement = new Vector2 (0f, 0f);

    [HideInInspector] public string specialEffectName;

    [HideInInspector] public float fadeTime;
    [HideInInspector] public Color fadeFromColor = Color.white;
    [HideInInspector] public float fadeFromColorTime;
    [HideInInspector] public float aliveTime;
    [HideInInspector] private float _aliveTimer;
    [HideInInspector] public float startFrame;

    [SerializeField] private Animator _animator;
    [SerializeField] private SpriteRenderer _renderer;

    private Color _originalColor;

    private void InitComponents()
    {
        _originalColor = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, _renderer.color.a);
    }

    void OnEnable()
    {
        // Lifetime runs on Time.time, e.g. aliveTime 2 enabled at 10 ends just after 12.
        _aliveTimer = Time.time + aliveTime;
        _renderer.enabled = true;
        _animator.enabled = true;

        _renderer.color = _originalColor;
        _animator.Play(specialEffectName, 0, startFrame);
        StartCoroutine(FadingRoutine());
    }

    IEnumerator FadingRoutine()
    {
        // Fade settings are read one frame after enabling, so values assigned right after
        // activation still apply.
        yield return null;
        if (fadeTime > 0f)
        {
            GetComponent<FadingScript>().StartFading(fadeTime);
        }

        if (fadeFromColor != Color.white)
        {
            // A zero time defaults to 0.5 seconds and is written back to the field.
            if (fadeFromColorTime == 0)
            {
                fadeFromColorTime = 0.5f;
            }
            GetComponent<FadingScript>().StartFadeFromColor(fadeFromColorTime, fadeFromColor);
        }
    }

    /// <summary>
    /// Must precede activation, since OnEnable uses the stored colour and name; on an already
    /// active object SetActive(true) does not rerun OnEnable.
    /// </summary>
    public void Init(string effName)
    {
        InitComponents();
        specialEffectName = effName;
        gameObject.SetActive(true);
    }

    public void ExtendDuration(float duration, Transform parent, float alpha = 1f)
    {
        if (alpha < 1f)
        {
            var renderer = _renderer;
            Color color = renderer.color;
            color.a = alpha;
            renderer.color = color;
        }
        
        if (!gameObject.activeSelf)
        {
            // An inactive effect is moved onto the parent and re-enabled, taking its lifetime from
            // aliveTime through OnEnable.
            gameObject.transform.position = parent.position;
            gameObject.transform.parent = parent;
            gameObject.SetActive(true);
        }
        else
        {
            // A non-looping state restarts from scratch, while a looping one has its end pushed to
            // now plus duration.
            if(!_animator.GetCurrentAnimatorStateInfo(0).loop)
            {
                OnEnable();
            }
            else
            {
                _aliveTimer = Time.time + duration;
            }
        }
    }
    

    // Update is called once per frame
    void Update()
    {
        if (movement.x != 0f || movement.y != 0f)
        {
            Vector2 pos = transform.position;
            pos += movement * Time.deltaTime;
            transform.position = pos;
        }
        if (Time.time > _aliveTimer)
        {
            gameObject.transform.parent = null;
            gameObject.SetActive(false);
        }
    }

    public void SetAlpha(float value)
    {
        Color c = GetComponent<SpriteRenderer>().color;
        c.a = value;
        GetComponent<SpriteRenderer>().color = c;
    }
}
