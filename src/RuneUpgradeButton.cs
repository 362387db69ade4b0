/*
 * Holds the upgrade points, 0 to 5, invested in one rune slot, and draws them as up to six glowing
 * images in a color chosen by rune type. The slot unlocks once its arm's invested points reach
 * requiredRunePoints. Clicks then buy a point through the rune circle or, on right click or in
 * downgrade mode, refund one. Whenever the arm's points change, UpdateProgress checks the lock
 * again and refunds every point if the slot has become locked. A private copy of the glow material
 * pulses between bright and dim tweens, and GlowUp flashes it from white.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RuneUpgradeButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RuneType runeType;
    public int id;
    public int tier;

    public int requiredRunePoints;

    public RuneArm runeArm;
    public RuneSlot runeSlot;

    // Glow images
    public Image glowMain;
    public Image glowButton;
    public Image glowUpgrade1;
    public Image glowUpgrade2;
    public Image glowUpgrade3;
    public Image glowUpgrade4;

    public Material materialDefault;
    /// <summary>
    /// Dim idle color: a quarter of the type's glow color, with alpha set back to 1.
    /// </summary>
    Color _colorDefault;
    public Image runePlus;
    
    /// <summary>
    /// Points in this slot; clicks keep it within 0 to 5, and each point lights one more glow
    /// image.
    /// </summary>
    int _investedPoints = 0;

    Material _materialRune;
    Color _colorRuneGlow;

    bool _pulseUp = false;

    /// <summary>
    /// Guards Initialize against running twice, and lets SetInvestedPoints skip UpdateProgress
    /// before setup.
    /// </summary>
    bool initialized;

    private void Awake()
    {
        Initialize();
    }

    void OnDowngradeStateChanged()
    {
        runePlus.sprite = RuneCircle.Instance.GetSmallDownOrUpgradeIcon;
    }

    private void OnDestroy()
    {
        RuneCircle.Instance.OnDowngradeStateChanged -= OnDowngradeStateChanged;
    }

    private void Start()
    {
        // Subscribes in Start and unsubscribes in OnDestroy, so the icon follows downgrade mode
        // for the button's lifetime.
        RuneCircle.Instance.OnDowngradeStateChanged += OnDowngradeStateChanged;
        UpdateProgress();
    }

    private void Initialize()
    {
        if (initialized) return;
        
        runeArm.OnMainButtonClicked += RuneArmInvestedPointsChanged;

        // Uses a copy of the material, so pulsing this button does not tint other images that
        // share the original.
        _materialRune = Instantiate(glowButton.material);
        _colorRuneGlow = glowButton.color;

        switch (runeType)
        {
            case RuneType.Offensive:
                _colorRuneGlow = Color.red;
                // Color times a float scales alpha too, e.g. red (1,0,0,1) times 0.25 gives
                // (0.25,0,0,0.25); alpha is reset to 1 below.
                _colorDefault = _colorRuneGlow * 0.25f;
                break;
            case RuneType.Defensive:
                _colorRuneGlow = Color.green;
                _colorDefault = _colorRuneGlow * 0.25f;
                break;
            case RuneType.Support:
                _colorRuneGlow = Color.yellow;
                _colorDefault = _colorRuneGlow * 0.25f;
                break;
            case RuneType.Ultimate:
                _colorRuneGlow = Color.magenta;
                _colorDefault = _colorRuneGlow * 0.25f;
                break;
        }
        _colorDefault.a = 1;

        runeSlot.runeType = runeType;
        runeSlot.tier = tier;
        runeSlot.id = id;

        initialized = true;
    }

    public void RuneArmInvestedPointsChanged(object sender, EventArgs e)
    {
        UpdateProgress();
    }
    void Update()
    {
        // Starts a new tween only when the previous one has finished, alternating bright (1 to 4
        // times the glow) and dim (0.25 to 0.5 times) over 1 to 2.5 seconds.
        if (!DOTween.IsTweening(_materialRune))
        {
            if (_pulseUp)
            {
                _materialRune.DOColor(_colorRuneGlow * UnityEngine.Random.Range(1.0f, 4f), "_Color", UnityEngine.Random.Range(1.0f, 2.5f));
            }
            else
            {
                _materialRune.DOColor(_colorRuneGlow * UnityEngine.Random.Range(0.25f, 0.5f), "_Color", UnityEngine.Random.Range(1.0f, 2.5f));
            }

            _pulseUp = !_pulseUp;
        }
    }

    private void OnDisable()
    {
        TouchController.OnLongPressDetected -= OnLongPressDetected;
    }
    #region Pointer Handlers

    public void OnPointerClick(PointerEventData eventData)
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (TouchController.Instance != null && !TouchController.Instance.PressActive) return;
        }

        // A locked slot accepts no clicks and shows a message instead.
        if (runeArm.GetInvestedPoints() < requiredRunePoints)
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_REQUIREMENTS_NOT_MET", gameObject);
            return;
        }
        
        // Downgrade
        if (eventData.button == PointerEventData.InputButton.Right || RuneCircle.Instance.IsDowngrading)
        {
            // A refund needs a point to remove and the circle to allow resets; it returns the cost
            // of the level removed, e.g. going from 3 to 2 refunds GetRuneSlotUpgradeCost(tier,
            // 2).
            if (_investedPoints > 0 && RuneCircle.Instance.canReset)
            {
                // Get reverted points for the next degrade
                RuneCircle.Instance.ReturnRunePoints(RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, _investedPoints - 1));                        
                --_investedPoints;
            }
        }
        // Upgrade
        else if (_investedPoints < 5)
        {
            // Buys the next level at the cost for the current count, e.g. going from 0 to 1 costs
            // GetRuneSlotUpgradeCost(tier, 0); a false result shows the not-enough-gems message.
            if (RuneCircle.Instance.BuyRuneCircleUpgrade(RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, _investedPoints), true))
            {
                ++_investedPoints;
            }
            else
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GEMS", gameObject);
            }
        }
        // Resets the pulse so that the first tween after the flash is a dim one.
        _pulseUp = false;
        UpdateProgress();

        UpdateAndShowTooltip();
        GlowUp(3);
    }
    public void UpgradeRuneShowcase()
    {
        // Adds a point with no cost, lock or cap check, then redraws and flashes.
        ++_investedPoints;
        _pulseUp = false;
        UpdateProgress();

        GlowUp(3);
    }

    public void GlowUp(float intensity)
    {
        // Flashes from white times 2 to the power of intensity, e.g. 3 gives 8, easing back to the
        // glow color over one second.
        _materialRune.DOColor(_colorRuneGlow, "_Color", 1.0f).From(Color.white * Mathf.Pow(2, intensity), true);
    }

    #region Tooltip creation
    void UpdateProgress()
    {
        bool runeIsActive = runeArm.GetInvestedPoints() >= requiredRunePoints;

        // Revert invested points if the user upgrades all the way down and gets locked back again. Otherwise they will get leftover points
        if(!runeIsActive)
        {
            if (_investedPoints > 0)
            {
                // Refunds each level from the top down, e.g. 3 points return the costs for levels
                // 2, 1 and 0.
                for(int i = _investedPoints; i > 0; --i)
                {
                    RuneCircle.Instance.ReturnRunePoints(RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, i - 1));
                }
            }
            _investedPoints = 0;
        }

        // The button glow follows the unlock; each further image needs one more point, so 5 points
        // light all of them.
        SetRuneActive(glowButton, runeIsActive);
        SetRuneActive(glowMain, _investedPoints >= 1);
        SetRuneActive(glowUpgrade1, _investedPoints >= 2);
        SetRuneActive(glowUpgrade2, _investedPoints >= 3);
        SetRuneActive(glowUpgrade3, _investedPoints >= 4);
        SetRuneActive(glowUpgrade4, _investedPoints >= 5);

        if (_investedPoints >= 1)
        {
            runeSlot.activated = true;
        }
        else
        {
            runeSlot.activated = false;
        }
    }

    void SetRuneActive(Image runeImage, bool active)
    {
        if (active)
        {
            runeImage.color = _colorRuneGlow;
            runeImage.material = _materialRune;
        }
        else
        {
            runeImage.color = _colorDefault;
            runeImage.material = materialDefault;
        }
    }

    #endregion

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Ignores the event unless the pointer entered this object itself rather than a child.
        if(eventData.pointerEnter != gameObject)
        {
            return;
        }
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            TouchController.OnLongPressDetected += OnLongPressDetected;
        }
        else
        {
            UpdateAndShowTooltip();
        }
    }

    public void UpdateAndShowTooltip()
    {
        // -1 replaces the next cost at 5 points; on gamepad the secondary tooltip is filled
        // instead of the main one.
        int upgradeCostNextGlow = RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, _investedPoints);

        if (_investedPoints >= 5)
        {
            upgradeCostNextGlow = -1;
        }
        TooltipInfoRunes tooltip = RuneCircle.Instance.tooltip;
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            tooltip = tooltip.SecondaryTooltip;
        }
        tooltip.GenerateTooltipUpgradeButton(requiredRunePoints, runeArm, tier, runeType, _investedPoints, upgradeCostNextGlow);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TouchController.OnLongPressDetected -= OnLongPressDetected;
        RuneCircle.Instance.tooltip.gameObject.SetActive(false);
    }

    public int GetInvestedPoints()
    {
        return _investedPoints;
    }

    public void SetInvestedPoints(int amount)
    {
        _investedPoints = amount;

        // If this is called before Awake, the value is only stored, and the UpdateProgress call in
        // Start applies it later.
        if (initialized)
        {
            UpdateProgress();
        }
    }

    private void OnLongPressDetected()
    {
        UpdateAndShowTooltip();
    }

    #endregion
}
