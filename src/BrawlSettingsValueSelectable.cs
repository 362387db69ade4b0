/*
 * Lets a gamepad change one BrawlSettings value, chosen by _targetedSetting, while this selectable
 * is selected. AdditionalButtonsToCheck reads the horizontal axis or the left/right buttons and
 * fires one step when a direction first appears. It then hands off to DetermineTriggerTime, which
 * auto-repeats while the direction is held. OnSelect arms _ignoreFirstTrigger, so the first axis
 * deflection after selection does not change the value.
 */
using Common;
using Common.UI;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;

public class BrawlSettingsValueSelectable : RewiredSelectable
{
    [SerializeField] private BrawlSettings _brawlSettings;
    [SerializeField] private BrawlSettingTarget _targetedSetting;

    private enum BrawlSettingTarget
    {
        Dwarves,
        Targets,
        Weight,
        Speed
    }

    /// <summary>
    /// _directionDetected marks a held direction, _directionChangeDetectedTime accumulates hold
    /// time for repeats, and _stepInterval counts repeats; the timer and the count reset whenever
    /// input returns to the dead zone.
    /// </summary>
    private bool _directionDetected;
    private float _directionChangeDetectedTime;
    private float _direction;
    private int _stepInterval;
    private bool _ignoreFirstTrigger;


    protected override void AdditionalButtonsToCheck(Player player)
    {
        if (currentSelectionState != SelectionState.Selected) return;

        _direction = player.GetAxis(RewiredConsts.Action.UiHorizontal);

        // The digital buttons override the axis at full strength and cancel the ignore flag; if
        // both are held, left wins because it is checked last.
        if (player.GetButton(RewiredConsts.Action.UiRightButton))
        {
            _direction = 1;
            _ignoreFirstTrigger = false;
        };

        if (player.GetButton(RewiredConsts.Action.UiLeftButton))
        {
            _direction = -1;
            _ignoreFirstTrigger = false;
        };

        // Inputs under 0.05 count as released, which ends the hold and resets the repeat timer.
        if (Mathf.Abs(_direction) < 0.05f)
        {
            _directionDetected = false;
            ResetValues();
            return;
        }

        if (_directionDetected == false)
        {
            _directionDetected = true;
            if (_ignoreFirstTrigger == false)
            {
                TriggerEvent();
            }
            _ignoreFirstTrigger = false;
        }

        DetermineTriggerTime();
    }

    private void ResetValues()
    {
        _directionChangeDetectedTime = 0;
        _stepInterval = 0;
    }

    private void TriggerEvent()
    {
        // Any positive value steps up and any negative value steps down; only the single-step
        // methods are called here.
        var right = _direction > 0;

        switch (_targetedSetting)
        {
            case BrawlSettingTarget.Dwarves:
                if (right)
                {
                    _brawlSettings.IncreaseDwarves();
                }
                else
                {
                    _brawlSettings.DecreaseDwarves();
                }
                break;
            case BrawlSettingTarget.Targets:
                if (right)
                {
                    _brawlSettings.IncreaseTargets();
                }
                else
                {
                    _brawlSettings.DecreaseTargets();
                }
                break;
            case BrawlSettingTarget.Weight:
                if (right)
                {
                    _brawlSettings.IncreaseWeight();
                }
                else
                {
                    _brawlSettings.DecreaseWeight();
                }
                break;
            case BrawlSettingTarget.Speed:
                if (right)
                {
                    _brawlSettings.IncreaseSpeed();
                }
                else
                {
                    _brawlSettings.DecreaseSpeed();
                }
                break;
        }
    }

    private void DetermineTriggerTime()
    {
        if (_directionDetected == false) return;

        // count up
        _directionChangeDetectedTime += Time.deltaTime;

        // check how long we had the combination
        if (_directionChangeDetectedTime < 0.5f) return;
        // The first repeat comes after 0.5 s of holding. The timer is then set back to 0.45, so
        // each further repeat needs 0.05 s. From the 10th repeat on it is set to 0.49, so about
        // 0.01 s, and each call fires at most one step.
        _directionChangeDetectedTime = 0.45f;
        _stepInterval++;

        if (_stepInterval >= 10)
        {
            _directionChangeDetectedTime = 0.49f;
        }

        TriggerEvent();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        _ignoreFirstTrigger = true;
    }
}
