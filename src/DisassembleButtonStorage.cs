/*
 * Runs the storage screen's disassemble button. A click disassembles the held item. Holding the
 * pointer down disassembles everything in the inventory. Pressing down shows a progress bar, and
 * Update fills it over DISASSEMBLE_TIME seconds. When the bar is full, Update calls
 * StorageManager.DisassembleAll and sets a flag, so the click that follows the release is
 * swallowed and does not also run a single disassemble. While enabled, the button follows
 * CursorManager so its outline shows whether the disassemble cursor is active.
 */
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DisassembleButtonStorage : IconButton, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Seconds the pointer must stay down before everything is disassembled. At 1.5 the bar is half
    /// full after 0.75 s.
    /// </summary>
    private static float DISASSEMBLE_TIME = 1.5f;
    // --------------------------------------------------
    // Editor
    // --------------------------------------------------
    public Image imageBar;
    public GameObject progressBar;
    private bool _isPointerDown;
    private float _pointerDownTimer;
    /// <summary>
    /// Set when a hold completes, so the next SymbolClicked, raised on release, returns without
    /// acting. SymbolClicked clears it again.
    /// </summary>
    private bool _disableCurrentButton;

    private UISymbol _uiSymbol;

    protected override void Awake()
    {
        base.Awake();
        if (!Application.isPlaying)
        {
            return;
        }
        _uiSymbol = GetComponent<UISymbol>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!Application.isPlaying)
        {
            return;
        }
        CursorManager.OnCursorChanged += OnCursorChanged;
        // Applies the current cursor state at once, because the event only reports later changes.
        OnCursorChanged(CursorManager.Instance.CurrentCursorType);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!Application.isPlaying)
        {
            return;
        }
        CursorManager.OnCursorChanged -= OnCursorChanged;
    }

    void OnCursorChanged(CursorManager.CursorType type)
    {
        SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Disassemble);
    }

    protected override void CreateTooltipText()
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Mobile", "DISASSEMBLE_SYMBOL_DESCRIPTION");
        }
        else if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Switch", "DISASSEMBLE_SYMBOL_DESCRIPTION");
        }
        else
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "DISASSEMBLE_SYMBOL_DESCRIPTION");
        }
    }

    public override void SymbolClicked()
    {
        if (_disableCurrentButton)
        {
            _disableCurrentButton = false;
            return;
        }
        StorageManager.Instance.DisassembleButton();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        base.Update();
        if (_isPointerDown)
        {
            _pointerDownTimer += Time.deltaTime;
            // Fill is the elapsed fraction of the hold. For example, 0.6 s / 1.5 s gives a bar 0.4
            // full.
            imageBar.fillAmount = _pointerDownTimer / DISASSEMBLE_TIME;
            if (_pointerDownTimer >= DISASSEMBLE_TIME)
            {
                StorageManager.Instance.DisassembleAll();
                // Resetting the timer and the down flag here stops DisassembleAll from running
                // again on following frames while the pointer is still held.
                _pointerDownTimer = 0;
                _isPointerDown = false;
                progressBar.SetActive(false);
                _disableCurrentButton = true;
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        _isPointerDown = true;
        progressBar.SetActive(true);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        _isPointerDown = false;
        // Releasing early resets the timer, so the next press starts from an empty bar.
        _pointerDownTimer = 0;
        progressBar.SetActive(false);
    }

    public override void SymbolLongPressed()
    {
        StorageManager.Instance.DisassembleAll();
    }
}
