/*
 * A selectable bar in the battle results whose width shows one dwarf's share of a battle total,
 * with a tooltip on hover. Start scales the child Bar by that share. A static list of enabled bars
 * lets controller navigation jump between bars when base navigation finds nothing. A shared static
 * flag decides whether bars are interactable; changing it fires OnBarNavigationChanged, which
 * every bar uses to update itself.
 */
using System;
using System.Collections.Generic;
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;

public class StatBar : RewiredSelectable
{
    public string statToDisplay = "damageDealt";
    public DwarfItem dwarfItem;
    private Vector3 _barScale;
    private float _maxValue;
    private SpriteRenderer _renderer;
    private TooltipStats _tooltip;

    /// <summary>
    /// Filled in OnEnable and emptied in OnDisable, so only enabled bars are navigation targets.
    /// </summary>
    private static List<StatBar> _activeInstances = new List<StatBar>();

    public static List<StatBar> ActiveInstances => _activeInstances;
    private static bool _barNavigationEnabled = false;

    public static bool BarNavigationEnabled
    {
        get => _barNavigationEnabled;

        set
        {
            // Setting the same value does nothing, so the event fires only on a real change.
            if (value == _barNavigationEnabled) return;
            _barNavigationEnabled = value;
            OnBarNavigationChanged?.Invoke();
        }
    }
    
    public static event Action OnBarNavigationChanged;

    protected override void Awake()
    {
        // Selectable callbacks can run outside play mode in the editor, and this skips the
        // singleton lookups there.
        if (!Application.isPlaying)
        {
            return;
        }

        _tooltip = FindableManager.Singleton.GetFindable<TooltipStats>();
        // Each new bar resets the shared flag, so bar navigation stays off until something enables
        // it.
        BarNavigationEnabled = false;
        
        interactable = false;
        
        OnBarNavigationChanged += UpdateBarInteractability;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The event is static, so each bar must unsubscribe, or it would still be called after
        // destruction.
        OnBarNavigationChanged -= UpdateBarInteractability;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_activeInstances.Contains(this)) return;
        _activeInstances.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!_activeInstances.Contains(this)) return;
        _activeInstances.Remove(this);
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _barScale = transform.Find("Bar").localScale;
        _maxValue = _barScale.x;
        _renderer = transform.Find("Bar/BarSprite").GetComponent<SpriteRenderer>();
        var maxTotal = MainManager.Instance.totalBattleStats[statToDisplay];
        // The total is held at 1 or more to avoid dividing by zero, and dwarf values below 1 count
        // as 0. For example, 100 of a 400 total scales the bar to a quarter of its prefab width.
        if (maxTotal < 1)
        {
            maxTotal = 1;
        }
        var dwarfActual = dwarfItem.battleStats[statToDisplay];
        if (dwarfActual < 1)
        {
            dwarfActual = 0;
        }
        var statRatio = 1 * dwarfActual / maxTotal;
        _barScale.x = _maxValue * (float)statRatio;
        transform.Find("Bar").localScale = _barScale;
    }

    // When mouse cursor hover component
    public override void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.GenerateBarTooltip(statToDisplay, dwarfItem);
    }
    // When mouse cursor leave component
    public override void OnPointerExit(PointerEventData eventData)
    {
        // Hides the tooltip only when the pointer has left this bar and all its children, not when
        // it moves onto a child.
        if (!eventData.fullyExited)
        {
            return;
        }
        _tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        // Acts only on the selected bar: it turns bar navigation off for every bar and returns
        // focus to the dwarf's panel.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }
        BarNavigationEnabled = false;
        dwarfItem.Select();
    }
    
    private void UpdateBarInteractability()
    {
        interactable = _barNavigationEnabled;
    }

    public override Selectable FindSelectableOnDown()
    {
        var selectableOnDown = base.FindSelectableOnDown();
        // Falls back to the nearest active bar in the rotated direction when the usual navigation
        // finds nothing; the other three directions work the same way.
        return selectableOnDown
            ? selectableOnDown
            : SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.down, _activeInstances);
    }

    public override Selectable FindSelectableOnUp()
    {
        var selectableOnUp = base.FindSelectableOnUp();
        return selectableOnUp
            ? selectableOnUp
            : SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.up, _activeInstances);
    }

    public override Selectable FindSelectableOnRight()
    {
        var selectableOnRight = base.FindSelectableOnRight();
        return selectableOnRight
            ? selectableOnRight
            : SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.right, _activeInstances);
    }

    public override Selectable FindSelectableOnLeft()
    {
        var selectableOnLeft = base.FindSelectableOnLeft();
        return selectableOnLeft
            ? selectableOnLeft
            : SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.left, _activeInstances);
    }
}
