/*
 * Base behaviour for clickable icon buttons that have a delayed hover tooltip and a hotkey the
 * player can assign. Start caches three localized hotkey strings, then asks the subclass to fill
 * _tooltipText through CreateTooltipText. Update counts hover time until ShowTooltip fires, and it
 * polls the key bound to symbolName, sending a press to HotkeyPressed. The pointer callbacks set
 * and clear the hover state. A right click opens hotkey selection, and any other click runs
 * SymbolClicked, which subclasses override.
 */
using System.Collections.Generic;
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class IconButton : RewiredSelectable, IPointerClickHandler
{
    public string symbolName = "";
    public TooltipBase tooltip;

    /// <summary>
    /// Seconds the pointer must stay over the button before the tooltip appears.
    /// </summary>
    public float hoverActivationTime = 1.0f;

    protected bool _isHovering = false;
    protected bool _isSelected = false;

    protected float _hoverTime = 0.0f;
    protected string _tooltipText = "";

    /// <summary>
    /// Keyed by the localization keys themselves; UpdateTooltipText indexes all three entries
    /// directly, so it can only work after Start has filled them.
    /// </summary>
    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _localizedStrings.Add("HOTKEY", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY"));
        _localizedStrings.Add("HOTKEY_NOT_SET", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY_NOT_SET"));
        _localizedStrings.Add("HOTKEY_SET_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY_SET_INFO"));

        CreateTooltipText();
    }

    protected virtual void CreateTooltipText()
    {
        Debug.Log("No tooltip text!");
    }

    protected override void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (_isHovering)
        {
            _hoverTime += Time.deltaTime;

            // Once the threshold is reached, the hover flag is cleared, so the tooltip is shown
            // once per hover rather than every frame.
            if (_hoverTime >= hoverActivationTime)
            {
                ShowTooltip();
                _isHovering = false;
                _hoverTime = 0.0f;
            }
        }

        // An empty symbolName means the button has no hotkey; otherwise the saved binding for it
        // is checked for a key press this frame.
        if (symbolName != "" &&
            SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(symbolName) &&
            Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings[symbolName]))
        {
            // While the user is typing, the method returns before base.Update, so the base update
            // is also skipped for that frame.
            if (MainManager.Instance.userIsTyping == true)
            {
                return;
            }

            HotkeyPressed();
        }

        base.Update();
    }

    protected virtual void HotkeyPressed()
    {
        SymbolClicked();
    }

    protected virtual void ShowTooltip()
    {
        if (_tooltipText == "" || tooltip == null)
        {
            return;
        }

        UpdateTooltipText();
        tooltip.UpdateLayoutAndActivate();
    }

    protected void UpdateTooltipText()
    {
        string tooltipText = _tooltipText;
        // The hotkey line is added only for buttons with a symbolName and when standalone tooltips
        // are enabled; an unbound key or KeyCode.None shows the not-set text instead.
        if (symbolName != "" && MainManager.ShowStandaloneTooltip)
        {
            string keyString = _localizedStrings["HOTKEY_NOT_SET"];
            if (SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(symbolName))
            {
                KeyCode keyCode = SaveDataManager.Instance.playerSettings.keybindings[symbolName];
                if (keyCode != KeyCode.None)
                {
                    keyString = keyCode.ToString();
                }
            }
            tooltipText = tooltipText + "\n\n" +
                "<size=80%><color=#fadd8cff>" + _localizedStrings["HOTKEY"] + ": " +
                keyString + " " + _localizedStrings["HOTKEY_SET_INFO"] + "</color>";
        }

        tooltip.tooltipText.text = tooltipText;
    }

    protected void ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition position)
    {
        if (_tooltipText == "" || tooltip == null)
        {
            return;
        }

        UpdateTooltipText();
        tooltip.UpdateLayoutAndActivate();

        Vector3 xyz = transform.position;

        // The tooltip's rect size is scaled by 1/100 before offsetting; e.g. a 300 by 120 rect at
        // TopLeft moves the tooltip 3 units left and 1.2 up, while BottomRight leaves it at the
        // button's position.
        float width = tooltip.gameObject.transform.GetComponent<RectTransform>().rect.width;
        float height = tooltip.gameObject.transform.GetComponent<RectTransform>().rect.height;

        switch (position)
        {
            case TooltipFollowMouse.TooltipPosition.TopLeft:
                xyz.x -= width / 100.0f;
                xyz.y += height / 100.0f;
                break;
            case TooltipFollowMouse.TooltipPosition.TopRight:
                xyz.y += height / 100.0f;
                break;
            case TooltipFollowMouse.TooltipPosition.BottomLeft:
                xyz.x -= width / 100.0f;
                break;
            case TooltipFollowMouse.TooltipPosition.BottomRight:
                break;
        }
        
        tooltip.gameObject.transform.position = xyz;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Hover state and any open tooltip are reset first, so a click never leaves a pending or
        // visible tooltip behind.
        _isHovering = false;
        tooltip?.gameObject.SetActive(false);
        _hoverTime = 0.0f;

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (symbolName == "")
            {
                return;
            }

            InfoMessageManager.Instance.ShowHotkeySelect(symbolName, gameObject);
        }
        else
        {
            SymbolClicked();
        }
    }

    public override void SymbolClicked()
    {
        Debug.Log("No function provided for click!");
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;

        // When paused, Time.deltaTime is zero and hover time would never grow, so it is preset to
        // the threshold and the tooltip appears on the next Update.
        if (Time.timeScale == 0.0f)
        {
            _hoverTime = hoverActivationTime;
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip?.gameObject.SetActive(false);
        _isHovering = false;
        _hoverTime = 0.0f;
    }
}
