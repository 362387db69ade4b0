/*
 * A gem chest on the title screen that falls, lands and can be opened once. Start labels it with
 * the gem amount and the localized gems word, hides that label and plays the drop sound. Update
 * stops the fall at the height given by SetGround. OpenChest plays the open animation and sounds,
 * then a coroutine raises and fades the label, credits the gems to TitleScreenManager and destroys
 * the chest.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class IdleGemChest : MonoBehaviour
{
    public int gemAmount;

    private TextMeshPro _gemText;
    private Animator _animator;
    private SpriteRenderer _spriteRenderer;
    private Rigidbody2D _rb;
    private AudioSource _audioSource;
    private AudioClip _openClip;
    private AudioClip _dropClip;
    private bool _gemsCollected;
    private float _ground;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _audioSource = GetComponent<AudioSource>();

        _gemText = GetComponentInChildren<TextMeshPro>();
        _rb = GetComponent<Rigidbody2D>();

        _openClip = Resources.Load("Sounds/unlock_chest") as AudioClip;
        _dropClip = Resources.Load("Sounds/gem_chest_drop") as AudioClip;
    }

    private void Start()
    {
        _gemText.SetText("+" + gemAmount.ToString() + " " + LocalizationManager.Instance.GetLocalizedString("Runes", "gems"));
        _gemText.gameObject.SetActive(false);
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _audioSource.clip = _dropClip;
        _audioSource.Play();
    }

    private void Update()
    {
        // The check applies only while falling, so upward motion is left alone. Switching to
        // kinematic with zero gravity holds the chest exactly at ground height.
        if (_rb.linearVelocity.y < 0.0f && transform.position.y < _ground)
        {
            _rb.linearVelocity = Vector2.zero;
            _rb.gravityScale = 0f;
            _rb.bodyType = RigidbodyType2D.Kinematic;
            transform.position = new Vector3(transform.position.x, _ground, transform.position.z);
        }
    }

    public void OpenChest()
    {
        // Stops a second opening from crediting the gems twice.
        if (_gemsCollected)
            return;
        
        _audioSource.clip = _openClip;
        _audioSource.Play();
        _animator.enabled = true;
        _animator.Play("gem_chest_sprite", 0);
        SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);
        _gemsCollected = true;

        StartCoroutine(DelayedEffects());
    }

    private System.Collections.IEnumerator DelayedEffects()
    {
        // Timing: the label appears 0.6 s after opening and the gems are credited at 1.5 s. The
        // object is destroyed 2.5 s after that, at 4 s, once the 2 s fades have finished.
        yield return new WaitForSeconds(0.6f);
        var v3 = transform.position;
        _gemText.gameObject.SetActive(true);
        _gemText.transform.DOMoveY(v3.y + 1.0f, 3.0f).SetEase(Ease.InQuart);
        
        yield return new WaitForSeconds(0.9f);
        TitleScreenManager.Instance.AddGemsCollected(gemAmount);
        
        _gemText.DOFade(0.0f, 2.0f);
        _spriteRenderer.DOFade(0.0f, 2.0f);
        
        Destroy(gameObject, 2.5f);
    }

    public void SetGround(float ground)
    {
        _ground = ground;
    }
}
