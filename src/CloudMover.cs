/*
 * Scrolls a row of child sprites as an endless, drifting background strip. Start records each
 * child's base X in _renderers and measures the tile width from the child whose name contains
 * "(0)". Update adds a randomly growing offset, scaled by parallaxEffect, to every base X and
 * wanders the shared Y between Y_MIN and Y_MAX. When the offset crosses a tile boundary, the tile
 * at the far end is moved across the full row width to the other end and given a fresh random
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudMover : MonoBehaviour
{
    private static float Y_MAX = -0.6f;
    private static float Y_MIN = -1.3f;
    
    private string _bgName = "bg_far_mountain_pass";
    private float _length, _startpos, _updateLength;
    private Dictionary<SpriteRenderer, float> _renderers = new();
    private float _ySign = 1;
    private Sprite _bgSprite1;
    private Sprite _bgSprite2;
    
    public float parallaxEffect;
    
    private int _bgCount = 0;
    private float _stableY;
    private float _stableZ;
    private float _movement;

    private void Start()
    {
        _stableY = transform.position.y;
        _stableZ = transform.position.z;

        _bgSprite1 = Resources.Load<Sprite>("Sprites/" + _bgName);
        _bgSprite2 = Resources.Load<Sprite>("Sprites/" + _bgName + "_2");

        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in spriteRenderers)
        {
            UpdateRenderer(spriteRenderer);
            _renderers.Add(spriteRenderer, spriteRenderer.transform.position.x);
            _bgCount += 1;
            if (spriteRenderer.transform.name.Contains("(0)"))
            {
                _length = spriteRenderer.bounds.size.x;
                _startpos = spriteRenderer.transform.position.x;
            }
        }
    }

    private void Update()
    {
        // The speed is random each frame, from 0 to 0.8 units per second. _movement only
        // decreases, so a positive parallaxEffect moves the strip left.
        _movement -= Time.deltaTime * Random.Range(0.0f, 0.8f);
        float parallaxMoveMountains = _movement * parallaxEffect;
        
        // Roughly one frame in 2000 flips the vertical drift, and roughly one in ten nudges Y by
        // 0.25 units per second of frame time, reversing at either limit.
        float rando = Random.Range(0f, 1f);
        if (rando < 0.0005f)
        {
            _ySign = -_ySign;
        }
        else if (rando > 0.9f)
        {
            _stableY += Time.deltaTime * 0.25f * _ySign;

            if (_stableY > Y_MAX)
            {
                _stableY = Y_MAX;
                _ySign = -_ySign;
            }
            else if (_stableY < Y_MIN)
            {
                _stableY = Y_MIN;
                _ySign = -_ySign;
            }
        }
        
        //infinite scroller check
        int direction = 0; // 0 = none, 1 = move to the left, -1 = move to the right
        // _startpos tracks the current tile boundary and moves at most one tile per frame.
        // Example: with _startpos 0 and _length 4, an offset of -4.1 moves _startpos to -4 and
        // sets direction to -1.
        if (parallaxMoveMountains > _startpos + _length)
        {
            _startpos = _startpos + _length;
            direction = 1;
        }
        else if (parallaxMoveMountains < _startpos - _length)
        {
            _startpos = _startpos - _length;
            direction = -1;
        }
        
        //move and find the most outer objects that should be moved
        List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>(_renderers.Keys);
        SpriteRenderer mostOuterSprite = null;
        float outerPosX = 0;
        int i = 0;
        
        foreach (var spriteRenderer in spriteRenderers)
        {
            // Every tile is placed at its stored base X plus the shared offset, so wrapping a tile
            // only changes its dictionary value.
            Vector3 newPosition = new Vector3(_renderers[spriteRenderer] + parallaxMoveMountains, 
                _stableY, _stableZ);
            
            spriteRenderer.transform.position = newPosition;
            
            if (direction == 0)
            {
                continue;
            }

            // The first tile seeds the search. After that, the largest X is kept when direction is
            // 1 and the smallest when it is -1.
            if (i == 0)
            {
                outerPosX = spriteRenderer.transform.position.x;
                mostOuterSprite = spriteRenderer;
            } 
            else if (direction > 0)
            {
                if (spriteRenderer.transform.position.x > outerPosX)
                {
                    outerPosX = spriteRenderer.transform.position.x;
                    mostOuterSprite = spriteRenderer;
                }
            }
            else if (spriteRenderer.transform.position.x < outerPosX)
            {
                outerPosX = spriteRenderer.transform.position.x;
                mostOuterSprite = spriteRenderer;
            }

            i++;
        }
        
        //reposition only the most outer
        if (direction > 0)
        {
            // Shifting by tile count times tile width sends the tile past the opposite end; with 3
            // tiles of width 4 that is 12 units.
            _renderers[mostOuterSprite] -= _bgCount * _length;
            UpdateRenderer(mostOuterSprite);
        }
        else if (direction < 0)
        {
            _renderers[mostOuterSprite] += _bgCount * _length;
            UpdateRenderer(mostOuterSprite);
        }
    }

    private void UpdateRenderer(SpriteRenderer spriteRenderer)
    {
        // Without the second sprite every tile uses the first; otherwise each pick is an even coin
        // toss between the two.
        if (_bgSprite2 == null)
        {
            spriteRenderer.sprite = _bgSprite1;
            return;
        }

        if (Random.Range(0f, 1f) < 0.5f)
        {
            spriteRenderer.sprite = _bgSprite1;
            return;
        }
        
        spriteRenderer.sprite = _bgSprite2;
    }
}
