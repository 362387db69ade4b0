/*
 * Drives one advanced-profession button in the rune circle. The button unlocks only while two
 * required rune arms each hold at least 15 invested points, and it holds a single purchasable
 * point. Clicks buy that point from RuneCircle or refund it when downgrading. UpdateProgress
 * refunds the point automatically whenever the requirements stop being met. Initialize must run
 * before any redraw, because redraws use the material copy it makes. Update keeps a DOTween color
 * pulse running on that copy, and GlowUp briefly overrides the pulse with a bright flash.
 */
using Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdvancedClassButton : RuneSelectable
{
    public Profession profession;
    /// <summary>
    /// Both arms must reach 15 invested points for CanUpgrade to pass, and their
    /// OnMainButtonClicked events redraw this button.
    /// </summary>
    public RuneArm runeArmReq1;
    public RuneArm runeArmReq2;

    public Image glowButton;
    public Image glowNW;
    public Image glowNE;
    public Image glowSE;
    public Image glowSW;
    public Material materialDefault;
    private Color _colorDefault;

    public Image professionSymbolNW;
    public Image professionSymbolNE;
    public Image professionSymbolSE;
    public Image professionSymbolSW;

    /// <summary>
    /// Clicks keep this at 0 or 1, while SetInvestedPoints and UpgradeRuneShowcase can set other
    /// values; redraws treat any value of 1 or more as unlocked.
    /// </summary>
    private int _investedPoints;
    /// <summary>
    /// Copy of glowButton's material, shared by every glowing image of this button, so tweening its
    /// color leaves the original asset alone.
    /// </summary>
    private Material _materialRune;
    private Color _colorRuneGlow;
    private bool _pulseUp;
    private bool initialized;

    private Image _upgradeImage;

    protected override void Awake()
    {
        if (!Application.isPlaying)
            return;
        Initialize();
        _upgradeImage = transform.GetChild(0).gameObject.GetComponent<Image>();
    }

    private void OnDowngradeStateChanged()
    {
        _upgradeImage.sprite =  RuneCircle.Instance.GetLargeDownOrUpgradeIcon;
    }


    protected override void OnDestroy()
    {
        if (RuneCircle.Instance != null)
        {
            RuneCircle.Instance.OnDowngradeStateChanged -= OnDowngradeStateChanged;
        }
    }
    
    protected override void Start()
    {
        if(!Application.isPlaying)
            return;
        // The first UpdateProgress draws the initial state and may already refund points if the
        // arm requirements are not met.
        RuneCircle.Instance.OnDowngradeStateChanged += OnDowngradeStateChanged;
        UpdateProgress();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        TouchController.OnLongPressDetected -= OnLongPressDetected;
    }

    void Initialize()
    {
        if (initialized) return;
            runeArmReq1.OnMainButtonClicked += RuneArm1InvestedPointsChanged;
            runeArmReq2.OnMainButtonClicked += RuneArm2InvestedPointsChanged;
            
        _materialRune = Instantiate(glowButton.material);
        _colorRuneGlow = glowButton.color;
        _colorDefault = Color.gray;

        initialized = true;
    }

    public void RuneArm1InvestedPointsChanged(object sender, System.EventArgs e)
    {
        UpdateProgress();
    }
    
    public void RuneArm2InvestedPointsChanged(object sender, System.EventArgs e)
    {
        UpdateProgress();
    }

    void Update()
    {
        if (!Application.isPlaying)
            return;
        // A new pulse starts only once the previous tween has finished. It alternates between the
        // full glow color and a copy scaled to 25–50%, lasting 0.5–1.5 seconds each; a factor of
        // 0.4 scales every channel, alpha included, to 40%.
        if (!DOTween.IsTweening(_materialRune))
        {
            if (_pulseUp)
                _materialRune.DOColor(_colorRuneGlow, "_Color", Random.Range(0.5f, 1.5f));
            else
                _materialRune.DOColor(_colorRuneGlow * Random.Range(0.25f, 0.5f),
                    "_Color", Random.Range(0.5f, 1.5f));
            _pulseUp = !_pulseUp;
        }
        
        CheckControllerInput();
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        // On touch, a click counts only while the TouchController reports an active press.
        if (MainManager.CurrentControlScheme == EControlScheme.Touch && 
            TouchController.Instance != null && !TouchController.Instance.PressActive)
            return;

        if (!CanUpgrade())
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_REQUIREMENTS_NOT_MET", gameObject);
            return;
        }
        
        // A right click or the circle's downgrade mode refunds the point at the current advanced
        // cost, but only when a point is invested and RuneCircle allows resets.
        if (eventData.button == PointerEventData.InputButton.Right || RuneCircle.Instance.IsDowngrading)
        {
            if (_investedPoints > 0)
            {
                if (RuneCircle.Instance.canReset)
                {
                    RuneCircle.Instance.ReturnRunePoints(RuneCircle.Instance.GetAdvancedProfessionUpgradeCost());
                    _investedPoints--;
                }
            }
        }
        else if(_investedPoints < 1)
        {
            // Buying is capped at one point; if BuyRuneCircleUpgrade cannot take the cost, only
            // the message is shown.
            if (RuneCircle.Instance.BuyRuneCircleUpgrade(RuneCircle.Instance.GetAdvancedProfessionUpgradeCost()))
            {
                _investedPoints++;
            }
            else
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GEMS", gameObject);
            }
        }

        // GlowUp ends on the full glow color, so resetting the direction makes the pulse after the
        // flash dim first.
        _pulseUp = false;
        UpdateProgress();
        UpdateAndShowTooltip();
        GlowUp(3);
    }
    
    /// <summary>
    /// Adds a point without paying RuneCircle or checking the arm requirements, then flashes
    /// brighter than a click.
    /// </summary>
    public void UpgradeRuneShowcase()
    {
        _investedPoints++;
        _pulseUp = false;
        UpdateProgress();
        GlowUp(5);
    }

    private bool CanUpgrade()
    {
        return (runeArmReq1.GetInvestedPoints() >= 15 && runeArmReq2.GetInvestedPoints() >= 15);
    }

    public void GlowUp(float intensity)
    {
        // Jumps to white scaled by 2^intensity and tweens back to the glow color over one second;
        // intensity 3 starts at 8x white, and 5 at 32x.
        _materialRune.DOColor(_colorRuneGlow, "_Color", 1).From(Color.white * Mathf.Pow(2, intensity), true, false);
    }

    private void UpdateProgress()
    {
        // When the requirements fail, each invested point is refunded at the current cost (two
        // points return the cost twice), and the count drops to 0.
        bool canUpgrade = CanUpgrade();
        if(!canUpgrade)
        {
            if (_investedPoints > 0)
            {
                for (int i = _investedPoints; i > 0 ; i--)
                {
                    RuneCircle.Instance.ReturnRunePoints(RuneCircle.Instance.GetAdvancedProfessionUpgradeCost());
                }
            }

            _investedPoints = 0;
        }
        
        // The center glow shows that the requirements are met; the corner glows and the profession
        // symbols show an invested point.
        SetRuneActive(glowButton, canUpgrade);
        
        SetRuneActive(glowNW, _investedPoints >= 1);
        SetRuneActive(glowNE, _investedPoints >= 1);
        SetRuneActive(glowSE, _investedPoints >= 1);
        SetRuneActive(glowSW, _investedPoints >= 1);

        SetProfessionSymbolActive(professionSymbolNW, _investedPoints >= 1);
        SetProfessionSymbolActive(professionSymbolNE, _investedPoints >= 1);
        SetProfessionSymbolActive(professionSymbolSE, _investedPoints >= 1);
        SetProfessionSymbolActive(professionSymbolSW, _investedPoints >= 1);
    }

    private void SetRuneActive(Image runeImage, bool active)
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

    private void SetProfessionSymbolActive(Image runeImage, bool active)
    {
        if (active)
        {
            runeImage.color = Color.white;
        }
        else
        {
            runeImage.color = Color.black;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Touch has no hover, so the tooltip waits for a long press; OnPointerExit and OnDisable
        // remove the handler.
        if (MainManager.CurrentControlScheme == EControlScheme.Touch)
        {
            TouchController.OnLongPressDetected += OnLongPressDetected;
            return;
        }
        UpdateAndShowTooltip();
    }

    protected override void UpdateAndShowTooltip()
    {
        RuneCircle.Instance.tooltip.GenerateTooltipAdvancedProfession(profession, _investedPoints,
            RuneCircle.Instance.GetAdvancedProfessionUpgradeCost(), runeArmReq1, runeArmReq2);
    }

    public override void OnPointerExit(PointerEventData eventData)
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
        // Before Initialize the value is only stored, since a redraw needs the material copy;
        // Start redraws it later.
        _investedPoints = amount;
        if(initialized)
            UpdateProgress();
    }
    
    private void OnLongPressDetected()
    {
        UpdateAndShowTooltip();
    }
}
