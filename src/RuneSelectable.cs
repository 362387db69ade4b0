/*
 * Abstract base for rune UI selectables. While the element is selected on a gamepad, it turns
 * MenuRight and MenuLeft releases into right and left pointer clicks, and it shows a tooltip
 * whenever the element is selected. Subclasses supply the tooltip and may check extra buttons.
 * They must call CheckControllerInput themselves, since the base never does.
 */
using Common;
using Platforms.Ui;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public abstract class RuneSelectable : Selectable, IPointerClickHandler
{
    [SerializeField]
    protected bool _onlyActivateWhenLayerActive;

    [SerializeField]
    protected NavigationLayer _navigationLayer;

    /// <summary>
    /// Per-button state passed by ref to CheckActionUp; it is reset on deselect so stale state does
    /// not carry over to the next selection.
    /// </summary>
    bool _rightButtonDown;
    bool _leftButtonDown;

    protected abstract void UpdateAndShowTooltip();

    protected void CheckControllerInput()
    {
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            // With layer gating on, input is ignored unless that navigation layer is current.
            if (_onlyActivateWhenLayerActive && NavigationLayer.CurrentLayer != _navigationLayer) return;
            var p = ReInput.players.GetPlayer(0);
            if (currentSelectionState == SelectionState.Selected)
            {
                // Subclass buttons are checked before MenuRight and MenuLeft.
                AdditionalButtonsToCheck(p);

                if (Utility.RewiredHelper.CheckActionUp(p, (int)Utility.RewiredHelper.EAction.MenuRight, ref _rightButtonDown))
                {
                    OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right });
                }

                if (Utility.RewiredHelper.CheckActionUp(p, (int)Utility.RewiredHelper.EAction.MenuLeft, ref _leftButtonDown))
                {
                    OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
                }
            }
        }
    }

    protected virtual void AdditionalButtonsToCheck(Player player)
    {
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        UpdateAndShowTooltip();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnPointerExit(null);
        _leftButtonDown = false;
        _rightButtonDown = false;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }
}
