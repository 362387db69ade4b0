/*
 * Applies the same endless recycling as Parallax to LightBase children, using a fixed tile width
 * of 3.84 and a fixed count of 5. Start records each child's base x. Each frame Update places
 * every child at that base x plus the camera displacement, rather than moving the parent. When the
 * camera's unfollowed distance passes one width from startpos, the rearmost child's stored x moves
 * by 5 times 3.84, which is 19.2, and that child is passed to UpdateLightBase.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxLightBases : MonoBehaviour
{
    private float length;
    private float startpos;

    [Header("Required")]
    public GameObject cam;
    public float parallaxEffect;

    private Sprite _bgSprite1;
    private Sprite _bgSprite2;

    Dictionary<LightBase, float> _lightBases = new Dictionary<LightBase, float>();

    /// <summary>
    /// Fixed at 5 rather than counted from the children, so every recycle moves a light base 19.2
    /// units.
    /// </summary>
    private int _bgCount = 5;

    private float _stableY;
    private float _stableZ;
    
    void Start()
    {
        _stableY = transform.position.y;
        _stableZ = transform.position.z;
        MainManager.Biome currentBiome = MainManager.Instance.GetBiome();

        LightBase[] lightBases = GetComponentsInChildren<LightBase>();

        foreach (LightBase lightBase in lightBases)
        {
            _lightBases.Add(lightBase, lightBase.transform.position.x);
        }

        length = 3.84f;
        // Width and start are fixed here rather than measured from the children.
        startpos = 0;
    }

    void Update()
    {
        float _dist = (cam.transform.position.x * (1 - parallaxEffect));
        float _displacement = (cam.transform.position.x * parallaxEffect);

        int _shift = 0;
        
        if (_dist > startpos + length)
        {
            startpos = startpos + length;
            _shift = 1;
        }
        else if (_dist < startpos - length)
        {
            startpos = startpos - length;
            _shift = -1;
        }

        List<LightBase> _lightBases = new List<LightBase>(this._lightBases.Keys);

        LightBase _backLightBase = null;
        float _backLightBaseX = 0f;

        int _index = 0;
        foreach (LightBase lightBase in _lightBases)
        {
            // Position always comes from the stored x, so changing the stored value below is what
            // moves a recycled light base; the move shows on the next frame.
            lightBase.transform.position = new Vector3(this._lightBases[lightBase] + _displacement, _stableY, _stableZ);
            
            if (_shift != 0)
            {
                if (_index == 0)
                {
                    _backLightBaseX = lightBase.transform.position.x;
                    _backLightBase = lightBase;
                }
                else if (_shift > 0)
                {
                    if (lightBase.transform.position.x < _backLightBaseX)
                    {
                        _backLightBaseX = lightBase.transform.position.x;
                        _backLightBase = lightBase;
                    }
                }
                else
                {
                    if (lightBase.transform.position.x > _backLightBaseX)
                    {
                        _backLightBaseX = lightBase.transform.position.x;
                        _backLightBase = lightBase;
                    }
                }

                _index += 1;
            }
        }

        if (_shift > 0)
        {
            // The rearmost light base is chosen from positions set this frame, then its stored x
            // is pushed forward by the full span.
            this._lightBases[_backLightBase] += _bgCount * length;
            
            UpdateLightBase(_backLightBase);
        }
        else if (_shift < 0)
        {
            this._lightBases[_backLightBase] -= _bgCount * length;
            
            UpdateLightBase(_backLightBase);
        }                    
    }

    void UpdateLightBase(LightBase LightBase)
    {
    }
}
