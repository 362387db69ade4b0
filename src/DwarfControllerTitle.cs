/*
 * Drives a dwarf crossing the title screen that may carry a gem chest. When gemAmount is nonzero,
 * Start loads the chest prefab and, if a click drop chance is set, attaches a lasting sparkle
 * effect. The chest drops once, either when the dwarf passes chestDropLocationX or at random on a
 * Jump click. Past X 8.5 the dwarf is counted as sent to war by TitleScreenManager and destroyed.
 */
using UnityEngine;

public class DwarfControllerTitle : MonoBehaviour
{
    [HideInInspector] public int gemAmount;
    public float chestDropChanceOnClick = 0f;
    /// <summary>
    /// Values at or below -10 turn off the position trigger in Update.
    /// </summary>
    public float chestDropLocationX = -1000f;
    
    private Rigidbody2D _rb;
    private DwarfCombat _dwarfCombat;
    private GameObject _gemChestPrefab;
    private GameObject _specialEffectPrefab;
    private bool _hasDroppedChest;
    /// <summary>
    /// DropGemChest does nothing outside this X range and leaves _hasDroppedChest false, so a later
    /// trigger can still drop the chest.
    /// </summary>
    private float minX = -4.5f;
    private float maxX = 4.5f;
    
    private GameObject _sparkleEffect;
    private AudioClip _attackClip;
    private AudioSource _attackAudio;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _dwarfCombat = GetComponent<DwarfCombat>();
        _attackAudio = transform.Find("AttackAudio").GetComponent<AudioSource>();
        _attackAudio.volume = SoundManager.Instance.soundVolume;
        _attackClip = Resources.Load("Sounds/swing_1h") as AudioClip;
    }

    private void Start()
    {
        if (gemAmount == 0)
        {
            // Marking the chest as already dropped makes both drop triggers skip this dwarf.
            _hasDroppedChest = true;
            return;
        }
        
        _gemChestPrefab = Resources.Load("Prefabs/IdleGemChest") as GameObject;

        if (chestDropChanceOnClick > 0)
        {
            _specialEffectPrefab = Resources.Load("Prefabs/SpecialEffect") as GameObject;

            var v3 = transform.position;
            v3.y += 0.1f;
            v3.x -= 0.1f;
            
            _sparkleEffect = Instantiate(_specialEffectPrefab, v3, Quaternion.identity);
            _sparkleEffect.transform.parent = transform;
            var renderer = _sparkleEffect.GetComponent<SpriteRenderer>();
            int outfitLayer = GetComponent<DwarfOutfitter>().GetDrawingLayer();
            // Puts the sparkle on the dwarf's sorting layer; for example, drawing layer 2 maps to
            // "Char 2".
            renderer.sortingLayerID = SortingLayer.NameToID("Char " + outfitLayer);
            var behavior = _sparkleEffect.GetComponent<SpecialEffectBehavior>();
            behavior.aliveTime = 1000; //forever
            behavior.Init("buff_holy");
        }
    }

    private void Update()
    {
        if (chestDropLocationX > -10.0f && !_hasDroppedChest && transform.position.x > chestDropLocationX)
        {
            DropGemChest();
        }
        
        if (transform.position.x > 8.5f)
        {
            TitleScreenManager.Instance.AddDwarfSentToWar();
            Destroy(gameObject);
        }
    }

    public void Jump()
    {
        // Pushes the dwarf up and back to the left; the attack sound's pitch is randomized between
        // 0.6 and 1.3 on every jump.
        _rb.AddForce(new Vector2(-100, 250));
        if (_attackAudio.clip == null)
        {
            _attackAudio.clip = _attackClip;
        }

        _attackAudio.pitch = Random.Range(0.6f, 1.3f);
        _attackAudio.Play();
        
        // Example: a chance of 0.25 drops the chest on about one click in four.
        if (!_hasDroppedChest && Random.value < chestDropChanceOnClick)
        {
            DropGemChest();
        }
    }

    private void DropGemChest()
    {
        // Switch has no gems yet
        if (MainManager.CurrentPlatform == EPlatform.Switch)
            return;
        
        if (transform.position.x < minX || transform.position.x > maxX)
        {
            return;
        }
        
        _hasDroppedChest = true;
        var v3 = transform.position;
        var gameObject = Instantiate(_gemChestPrefab, v3, Quaternion.identity);
        var outfit = GetComponent<DwarfOutfitter>();
        var renderer = gameObject.GetComponent<SpriteRenderer>();
        int outfitLayer = outfit.GetDrawingLayer();
        renderer.sortingLayerID = SortingLayer.NameToID("Char " + outfitLayer);
        var behavior = gameObject.GetComponent<IdleGemChest>();
        behavior.gemAmount = gemAmount;
        // The chest comes to rest 0.2 below the dwarf's ground height, and the sparkle is removed
        // once the chest exists.
        behavior.SetGround(_dwarfCombat.dwarfStats.GetGround() - 0.2f);

        if (_sparkleEffect != null)
        {
            Destroy(_sparkleEffect);
        }
    }
}
