/*
 * Each frame, scales a child "Bar" transform vertically to the owner's current share of health,
 * relative to the y scale the bar had at start.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public DwarfCombat dwarfCombat;
    private Vector3 _barScale;
    private Transform _bar;
    private float _maxValue;
    private SpriteRenderer _renderer;

    // Start is called before the first frame update
    void Start()
    {
        _bar = transform.Find("Bar");
        _barScale = _bar.localScale;
        // The starting y scale stands for full health.
        _maxValue = _barScale.y;
        _renderer = transform.Find("Bar/BarSprite").GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(dwarfCombat.combatStats == null)
        {
            return;
        }
        
        float percentage = dwarfCombat.combatStats.GetHealthPerc();
        // A starting y of 1.2 at half health gives 0.6.
        _barScale.y = _maxValue * percentage;
        _bar.localScale = _barScale;
    }
}
