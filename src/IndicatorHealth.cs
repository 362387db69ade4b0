/*
 * Shows this sprite as a low-health warning: white below a quarter of health, invisible otherwise.
 */
using UnityEngine;

public class IndicatorHealth : MonoBehaviour
{
    public DwarfCombat dwarfCombat;
    private SpriteRenderer _renderer;
    private Animator _animator;

    void Awake()
    {
        _renderer = this.gameObject.GetComponent<SpriteRenderer>();
        _animator = this.gameObject.GetComponent<Animator>();
        // Stays hidden until an Update that has combat stats sees low health.
        _renderer.color = Color.clear;
    }
    // Update is called once per frame
    void Update()
    {
        if (dwarfCombat.combatStats == null)
        {
            return;
        }
        var healthPerc = dwarfCombat.combatStats.GetHealthPerc();
        // The test is strictly below 0.25, so a health share of exactly 0.25 stays hidden.
        if (healthPerc < 0.25f)
        {
            _renderer.color = Color.white;
        }
        else
        {
            _renderer.color = Color.clear;
        }
    }
}
