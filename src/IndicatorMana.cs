/*
 * Shows this sprite once the character has more than three quarters of its mana and has an
 * ultimate.
 */
using UnityEngine;

public class IndicatorMana : MonoBehaviour
{
    public DwarfStats characterStats;
    private SpriteRenderer _renderer;
    private Animator _animator;

    void Awake()
    {
        _renderer = this.gameObject.GetComponent<SpriteRenderer>();
        _animator = this.gameObject.GetComponent<Animator>();
        _renderer.color = Color.clear;
    }

    // Update is called once per frame
    void Update()
    {
        var manaPerc = characterStats.getManaPerc();
        // Reads DwarfStats directly; a character whose ultimate is "None" never shows the
        // indicator.
        if(manaPerc > 0.75f && characterStats.ultimate != "None")
        {
            _renderer.color = Color.white;
        }
        else
        {
            _renderer.color = Color.clear;
        }
    }
}
