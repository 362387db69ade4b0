/*
 * Scrolls one background layer at a fraction of the camera's x and recycles its child sprites
 * endlessly. Awake builds a biome-specific sprite name and decides whether mirroring is allowed.
 * It then loads one or two sprite variants, gives each child renderer a random variant and flip,
 * and takes the tile width and start from the child whose name contains "(0)". Each frame Update
 * moves the whole layer to camera x times parallaxEffect, rounded to hundredths. When the camera's
 * unfollowed distance passes one tile width beyond _startpos, Update moves the rearmost child to
 * the other end.
 */
using UnityEngine;
using System.Collections.Generic;

public class Parallax : MonoBehaviour
{
    /// <summary>
    /// Width of one tile, taken in Awake; it stays 0 if no child name contains "(0)".
    /// </summary>
    private float _length;
    private float _startpos;

    private float _updateLength;

    [Header("Required")]
    public GameObject cam;
    /// <summary>
    /// Layer x is camera x times this value, so 0 keeps the layer fixed in the world and 1 moves it
    /// fully with the camera.
    /// </summary>
    public float parallaxEffect;
    public string bgName;
    /// <summary>
    /// When true, children are always left unmirrored.
    /// </summary>
    private bool notFlipable = false;

    private Sprite _bgSprite1;
    private Sprite _bgSprite2;

    Dictionary<SpriteRenderer, float> _renderers = new Dictionary<SpriteRenderer, float>();

    /// <summary>
    /// Counts the registered children; a recycled child moves by _bgCount times _length, so three
    /// tiles of 3.84 move 11.52.
    /// </summary>
    private int _bgCount = 0;

    /// <summary>
    /// Captured once, so Update changes only x.
    /// </summary>
    private float _stableY;
    private float _stableZ;

    void Awake()
    {
        _stableY = transform.position.y;
        _stableZ = transform.position.z;
        // Forest keeps the base name; other biomes add a suffix, so "bg_far" in MountainPass
        // becomes "bg_far_mountain_pass" and cannot be mirrored.
        MainManager.Biome currentBiome = MainManager.Instance.GetBiome();

        if (currentBiome == MainManager.Biome.Forest)
        {
            if (bgName == "bg_close")
            {
                notFlipable = true;
            }
            if (bgName == "bg_near")
            {
                notFlipable = true;
            }
        }

        if (currentBiome == MainManager.Biome.MountainPass)
        {
            if (bgName == "bg_far")
            {
                notFlipable = true;
            }

            bgName = bgName + "_mountain_pass";
        }

        if (currentBiome == MainManager.Biome.Cave)
        {
            bgName = bgName + "_cave";
        }

        if (currentBiome == MainManager.Biome.Glacier)
        {
            notFlipable = true;
            bgName = bgName + "_glacier";
        }

        if (currentBiome == MainManager.Biome.Ruins)
        {
            notFlipable = true;
            bgName = bgName + "_ruins";
        }

        _bgSprite1 = Resources.Load<Sprite>("Sprites/" + bgName);
        // The second variant is optional; if it is missing, every child uses the first.
        _bgSprite2 = Resources.Load<Sprite>("Sprites/" + bgName + "_2");
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            if (spriteRenderer.name.Contains("foreground"))
            {
                if (currentBiome == MainManager.Biome.Glacier ||
                    currentBiome == MainManager.Biome.MountainPass ||
                    currentBiome == MainManager.Biome.Ruins)
                {
                    spriteRenderer.enabled = false;
                }
                
                // This tests the layer's own GameObject name, not the child's name, so foreground
                // children of a "tile" layer are left out of recycling.
                if (name.Contains("tile"))
                {
                    continue;
                }
            }
            
            UpdateRenderer(spriteRenderer);
            
            _renderers.Add(spriteRenderer, spriteRenderer.transform.position.x);
            
            _bgCount += 1;
            
            if (spriteRenderer.transform.name.Contains("(0)"))
            {
                _length = spriteRenderer.bounds.size.x;
                _startpos = spriteRenderer.transform.position.x;

                if (spriteRenderer.transform.name.Contains("bg_far_colors"))
                {
                    // The bg_far_colors layer uses a fixed width of 3.84 instead of its measured
                    // bounds.
                    _length = 3.84f;
                }
            }
        }
    }

    /// <summary>
    /// When there is no second sprite, it returns before the flip step, so flipX stays as authored.
    /// </summary>
    void UpdateRenderer(SpriteRenderer spriteRenderer)
    {
        if (_bgSprite2 == null)
        {
            spriteRenderer.sprite = _bgSprite1;
            return;
        }
        
        if (Random.Range(0f,1f) < 0.5f)
        {
            spriteRenderer.sprite = _bgSprite1;
        }
        else
        {
            spriteRenderer.sprite = _bgSprite2;
        }

        if (!notFlipable)
        {
            if (Random.Range(0f, 1f) < 0.5f )
            {
                spriteRenderer.flipX = true;
            }
            else
            {
                spriteRenderer.flipX = false;
            }
        }
        else
        {
            spriteRenderer.flipX = false;
        }
    }
    
    /// <summary>
    /// _dist is the share of camera travel the layer does not follow. With parallaxEffect 0.3 and
    /// camera x 10, the layer sits at 3.0 and _dist is 7.0. With _startpos 0 and _length 3.84, 7.0
    /// exceeds 3.84, so _startpos becomes 3.84 and one tile shifts forward. Only one step happens
    /// per frame, so a large camera jump catches up over several frames.
    /// </summary>
    void Update()
    {
        float _dist = (cam.transform.position.x * (1 - parallaxEffect));
        float _displacement = (cam.transform.position.x * parallaxEffect);

        transform.position = new Vector3(Mathf.Round(_displacement * 100f) / 100f, _stableY, _stableZ);

        int _shift = 0;
        
        if (_dist > _startpos + _length)
        {
            _startpos = _startpos + _length;
            _shift = 1;
        }
        else if (_dist < _startpos - _length)
        {
            _startpos = _startpos - _length;
            _shift = -1;
        }

        List<SpriteRenderer> _spriteRenderers = new List<SpriteRenderer>(_renderers.Keys);

        SpriteRenderer _backRenderer = null;
        float _backRendererX = 0f;

        int _index = 0;
        // While shifting, this finds the child with the lowest world x when moving forward, or the
        // highest x when moving back.
        foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
        {
            if (_shift != 0)
            {
                if (_index == 0)
                {
                    _backRendererX = spriteRenderer.transform.position.x;
                    _backRenderer = spriteRenderer;
                }
                else if (_shift > 0)
                {
                    if (spriteRenderer.transform.position.x < _backRendererX)
                    {
                        _backRendererX = spriteRenderer.transform.position.x;
                        _backRenderer = spriteRenderer;
                    }
                }
                else
                {
                    if (spriteRenderer.transform.position.x > _backRendererX)
                    {
                        _backRendererX = spriteRenderer.transform.position.x;
                        _backRenderer = spriteRenderer;
                    }
                }

                _index += 1;
            }
        }

        if (_shift > 0)
        {
            // The move uses localPosition, rounded to hundredths the same way as the layer
            // position.
            Vector3 _pos = _backRenderer.transform.localPosition;

            _renderers[_backRenderer] += _bgCount * _length;
            _backRenderer.transform.localPosition = new Vector3(Mathf.Round((_pos.x + _bgCount * _length)  * 100f) / 100f, _pos.y, _pos.z);
        }
        else if (_shift < 0)
        {
            Vector3 _pos = _backRenderer.transform.localPosition;

            _renderers[_backRenderer] -= _bgCount * _length;
            _backRenderer.transform.localPosition = new Vector3(Mathf.Round((_pos.x - _bgCount * _length) * 100f) / 100f, _pos.y, _pos.z);
        }                    
    }
}
