/*
 * Each frame, scales the child "Bar" vertically to the character's mana fraction, using the bar's
 * starting y scale as the full value.
 */
using UnityEngine;

public class ManaBar : MonoBehaviour
{
    Vector3 _barScale;
    Transform _bar;
    float _maxValue;

    SpriteRenderer _renderer;

    public DwarfStats characterStats;

    void Start()
    {
        _bar = transform.Find("Bar");
        _barScale = _bar.localScale;
        _maxValue = _barScale.y;
        _renderer = transform.Find("Bar/BarSprite").GetComponent<SpriteRenderer>();

        var tempPos = (Vector2)transform.position;
        // The bar is pinned at a world height of -1.15 and keeps its x; the cast to Vector2 sets z
        // to 0.
        tempPos.y = -1.15f;
        transform.position = tempPos;
    }

    void Update()
    {
        var charManaPerc = characterStats.getManaPerc();
        _barScale.y = _maxValue * charManaPerc;
        _bar.localScale = _barScale;
    }
}
