/*
 * One equip slot of the rune circle. It shows its rune's sprite or turns clear when empty, and
 * opening it (a click, or Confirm on gamepad) asks the shared selection panel to list runes for
 * its tier and type. Its id, tier and type are set by a RuneUpgradeButton, and the one found among
 * its parents supplies the slot's upgrade points and glow. While the slot is selected on gamepad,
 * MenuLeft and MenuRight send left and right clicks to that button and refresh the tooltip. On
 * touch the tooltip waits for a long press; otherwise it shows on hover or selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RuneSlot : Selectable, IPointerClickHandler
{
    public Rune rune;

    [HideInInspector]
    public int id;
    [HideInInspector]
    public int tier;
    [HideInInspector]
    public RuneType runeType;

    /// <summary>
    /// Set by the upgrade button: true once it holds at least one point.
    /// </summary>
    [HideInInspector]
    public bool activated;

    RuneUpgradeButton _upgradeButton;
    
    Image spriteImage;

    UIRuneSlot selectedRune;

    TooltipInfoRunes _tooltip;

    [SerializeField]
    private bool _onlyActivateWhenLayerActive;

    [SerializeField]
    private Platforms.Ui.NavigationLayer _navigationLayer;

    /// <summary>
    /// Per-button state passed by ref to CheckActionUp; all of it is reset on deselect.
    /// </summary>
    bool _upgradeDown;
    bool _downgradeDown;
    bool _submitDown;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;

        spriteImage = GetComponent<Image>();

        // Finds the scene object named "SelectedRune" by name, so it must exist when this slot
        // wakes.
        var go = GameObject.Find("SelectedRune");
        selectedRune = go.GetComponent<UIRuneSlot>();

        _upgradeButton = GetComponentInParent<RuneUpgradeButton>();
    }

    protected override void Start()
    {
        if (!Application.isPlaying) return;

        _tooltip = RuneCircle.Instance.tooltip;
    }

    private void Update()
    {
        if (!Application.isPlaying) return;

        CheckControllerInput();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Drops a long-press subscription left over from a touch hover that never exited.
        TouchController.OnLongPressDetected -= OnLongPressDetected;
    }

    public void UpdateRune(Rune rune)
    {
        this.rune = rune;

        if (this.rune != null)
        {
            _upgradeButton.GlowUp(5.0f);

            this.rune.placementPosition = id;

            Vector3 scale = spriteImage.rectTransform.localScale;
            spriteImage.rectTransform.localScale = scale;

            spriteImage.color = Color.white;
            spriteImage.sprite = this.rune.GetSprite();
            float w = spriteImage.sprite.bounds.size.x;
            float h = spriteImage.sprite.bounds.size.y;
            // Scales the sprite's bounds by 100 for the rect size, e.g. bounds of 0.64 by 0.64
            // give a 64 by 64 rect.
            spriteImage.rectTransform.sizeDelta = new Vector2(w * 100, h * 100);
        }
        else
        {
            // An empty slot keeps its old sprite but is drawn fully transparent.
            spriteImage.color = Color.clear;
        }
    }

    public void GlowUp(float intensity)
    {
        _upgradeButton.GlowUp(intensity);
    }

    #region Pointer Handlers

    public void OnPointerClick(PointerEventData eventData)
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            // On touch, a click only counts while the touch controller reports an active press.
            if (TouchController.Instance != null && !TouchController.Instance.PressActive) return;
        }
        RuneCircle.Instance.runeSelectionPanel.CreateSelectableRunesForSlot(this);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            // On touch the tooltip waits for a long press; the subscription is dropped on exit or
            // disable.
            TouchController.OnLongPressDetected += OnLongPressDetected;
        }
        else
        {
            UpdateAndShowTooltip();
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        TouchController.OnLongPressDetected -= OnLongPressDetected;

        _tooltip.gameObject.SetActive(false);

        var secondaryTooltip = _tooltip.SecondaryTooltip;
        if(secondaryTooltip != null)
        {
            secondaryTooltip.gameObject.SetActive(false);
        }
    }

    private void UpdateAndShowTooltip()
    {
        var upgradeCostCurrentGlow = _upgradeButton.GetInvestedPoints();
        int upgradeCostNextGlow = RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, upgradeCostCurrentGlow);

        if (upgradeCostCurrentGlow >= 5)
        {
            // At 5 points the slot is maxed, and -1 is passed in place of a next cost.
            upgradeCostNextGlow = -1;
        }

        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            // On gamepad the upgrade button fills the secondary tooltip beside this one; other
            // schemes hide the secondary tooltip.
            _upgradeButton.UpdateAndShowTooltip();
        }
        else
        {
            var secondaryTooltip = RuneCircle.Instance.tooltip.SecondaryTooltip;
            if (secondaryTooltip != null)
            {
                secondaryTooltip.gameObject.SetActive(false);
            }
        }
        // A filled slot describes its rune; an empty one describes the tier, type and arm
        // requirement.
        if (rune != null)
        {
            RuneCircle.Instance.tooltip.GenerateTooltipRune(rune, upgradeCostCurrentGlow, upgradeCostNextGlow, _upgradeButton.requiredRunePoints, _upgradeButton.runeArm.GetInvestedPoints(), _upgradeButton.runeArm, "RuneSlot");
        }
        else
        {
            RuneCircle.Instance.tooltip.GenerateTooltipEmpty(_upgradeButton.requiredRunePoints, _upgradeButton.runeArm, tier, runeType, upgradeCostCurrentGlow, upgradeCostNextGlow);
        }
    }

    #endregion

    void CheckControllerInput()
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            // With layer gating on, gamepad input counts only while that layer is current.
            if (_onlyActivateWhenLayerActive && Platforms.Ui.NavigationLayer.CurrentLayer != _navigationLayer) return;
            var p = Rewired.ReInput.players.GetPlayer(0);
            if (currentSelectionState == SelectionState.Selected)
            {
                if (Utility.RewiredHelper.CheckActionUp(p, (int)Utility.RewiredHelper.EAction.Confirm, ref _submitDown))
                {
                    RuneCircle.Instance.runeSelectionPanel.CreateSelectableRunesForSlot(this);
                }
                if (Utility.RewiredHelper.CheckActionUp(p, (int)Utility.RewiredHelper.EAction.MenuRight, ref _downgradeDown))
                {
                    // MenuRight sends a right click, which the upgrade button treats as a
                    // downgrade; the tooltip is then refreshed with the new points.
                    _upgradeButton.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right });
                    UpdateAndShowTooltip();
                }

                if (Utility.RewiredHelper.CheckActionUp(p, (int)Utility.RewiredHelper.EAction.MenuLeft, ref _upgradeDown))
                {
                    // MenuLeft sends a left click, which upgrades unless the circle is in
                    // downgrade mode.
                    _upgradeButton.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
                    UpdateAndShowTooltip();
                }
            }
        }        
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        UpdateAndShowTooltip();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        // Hides both tooltips and drops the long-press subscription, then clears button state so
        // no release carries into the next selection.
        OnPointerExit(null);
        _upgradeDown = false;
        _submitDown = false;
        _downgradeDown = false;
    }

    private void OnLongPressDetected()
    {
        UpdateAndShowTooltip();
    }
}
