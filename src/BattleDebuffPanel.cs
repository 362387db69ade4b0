/*
 * Keeps one icon per active debuff under this panel, driven by the apply and remove events of the
 * linked dwarf's status handler. Each icon is created from a prefab, with its sprite picked by
 * index from the debuff_symbols sheet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleDebuffPanel : MonoBehaviour
{
    public GameObject battleDebuffIconPrefab;
    public DwarfCombat dwarfCombat;

    private Sprite[] _debuffSprites;

    private Dictionary<StatusHandler.Debuff, GameObject> _debuffIcons = new();

    private void Awake()
    {
        _debuffSprites = Resources.LoadAll<Sprite>("icons_ui/debuff_symbols");
    }

    private void Start()
    {
        StartCoroutine(SubscribeDelayed());
    }

    /// <summary>
    /// Waits three frames before reading dwarfCombat.statusHandler, so subscription happens after
    /// other objects' Start. Debuffs applied before then get no icon.
    /// </summary>
    private IEnumerator SubscribeDelayed()
    {
        yield return null;
        yield return null;
        yield return null;
        
        dwarfCombat.statusHandler.OnDebuffApplied += DebuffApplied;
        dwarfCombat.statusHandler.OnDebuffRemoved += DebuffRemoved;
    }

    public void DebuffApplied(object sender, DebuffEventArgs e)
    {
        // Debuffs with no sprite index are not shown, and a debuff that is already shown is not
        // added a second time.
        if (!DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff))
        {
            return;
        }
        
        if (_debuffIcons.ContainsKey(e.debuff))
        {
            return;
        }
        
        var icon = Instantiate(battleDebuffIconPrefab, transform);
        icon.GetComponent<SpriteRenderer>().sprite = _debuffSprites[DwarfDatabase.DEBUFF_SPRITE_NUM[e.debuff]];
        _debuffIcons.Add(e.debuff, icon);
    }

    public void DebuffRemoved(object sender, DebuffEventArgs e)
    {
        // Mirrors DebuffApplied: unknown or unshown debuffs are ignored. Otherwise the icon object
        // is destroyed and dropped from the map, so the debuff can be shown again later.
        if (!DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff))
        {
            return;
        }
        
        if (!_debuffIcons.ContainsKey(e.debuff))
        {
            return;
        }
        
        Destroy(_debuffIcons[e.debuff]);
        _debuffIcons.Remove(e.debuff);
    }
}
