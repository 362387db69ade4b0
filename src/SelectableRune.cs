/*
 * Shows one rune as a selectable entry in a rune selection panel. UpdateRune binds the entry to a
 * rune and a RuneSlot, then restyles the border, the icon and a per-instance outline material by
 * unlock state, rune type and uniqueness. Mouse clicks and controller submits share one path: it
 * opens the rune's variations, places an unlocked rune into the slot, or asks the panel to buy a
 * locked one. Hover and navigation selection share the tooltip show and hide handlers.
 */
using static SpriteOutline;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SelectableRune : Selectable, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
{
    public Rune rune;
    public Image borderImage;
    public Image spriteImage;
    public Sprite selectedBorderSprite;
    public Sprite normalBorderSprite;
    public Sprite ownedBorderSprite;
    /// <summary>
    /// Hidden from the Inspector, so it has to be set from code; the click and hover handlers
    /// dereference it.
    /// </summary>
    [HideInInspector] public RuneSelectionPanel runeSelectionPanel;

    private TooltipInfoRunes _tooltip;
    private Material _outlineMaterial;
    private RuneSlot _runeSlot;
    private bool _isUnlocked;
    /// <summary>
    /// Border shown when the entry is not selected; ResetSelection restores it, and UpdateRune
    /// switches it between normalBorderSprite and ownedBorderSprite by rune sub type.
    /// </summary>
    private Sprite _defaultSprite;


    protected override void Awake()
    {
        // Returns early outside play mode, so no material copy is created while editing.
        if (!Application.isPlaying) return;

        // Copies the material so the outline color and thickness changes below affect only this
        // rune's image, not every image sharing the original material.
        _outlineMaterial = Instantiate(spriteImage.material);
        spriteImage.material = _outlineMaterial;


        _defaultSprite = normalBorderSprite;
    }


    protected override void Start()
    {
        if (!Application.isPlaying) return;

        _tooltip = RuneCircle.Instance.tooltip;
    }


    public void UpdateRune(Rune rune, RuneSlot runeSlot)
    {
        this.rune = rune;
        _runeSlot = runeSlot;


        // color
        spriteImage.color = Color.white;

        // sprite
        spriteImage.sprite = this.rune.GetSprite();
        var spriteSizeX = spriteImage.sprite.bounds.size.x;
        var spriteSizeY = spriteImage.sprite.bounds.size.y;
        // Sizes the image from the sprite's bounds scaled by 100: a sprite 0.32 units wide and
        // 0.48 tall gets a 32 by 48 rect.
        spriteImage.rectTransform.sizeDelta = new Vector2(spriteSizeX * 100, spriteSizeY * 100);

        // Locked runes get a grey outline, border and icon, and _isUnlocked set to false later
        // routes clicks to TryToBuyRune instead of placing the rune.
        if (!RuneCircle.Instance.IsRuneUnlocked(this.rune))
        {
            // set locked color
            _outlineMaterial.SetColor("_OutlineColor", Color.grey);
            _isUnlocked = false;

            borderImage.color = Color.grey;
            spriteImage.color = Color.grey;
        }
        else
        {
            // Scales the type color: with factor 0.8, Color.red becomes (0.8, 0, 0, 0.8), because
            // Unity's Color multiply also scales alpha. When every variation is unlocked, factor 2
            // gives (2, 0, 0, 2) and the outline thickness goes to 2.
            var changeColorFactor = 0.8f;
            var allUnlocked = CheckAllVariationsUnlocked();
            if (allUnlocked)
            {
                changeColorFactor = 2f;
                _outlineMaterial.SetFloat(ShaderProperties.OutlineThickness, 2f);
            }
            else
            {
                _outlineMaterial.SetFloat(ShaderProperties.OutlineThickness, 1f);
            }

            _isUnlocked = true;

            borderImage.color = Color.white;

            switch (rune.runeType)
            {
                case RuneType.Offensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.red * changeColorFactor);
                    break;
                case RuneType.Defensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.green * changeColorFactor);
                    break;
                case RuneType.Support:
                    _outlineMaterial.SetColor("_OutlineColor", Color.yellow * changeColorFactor);
                    break;
                case RuneType.Ultimate:
                    _outlineMaterial.SetColor("_OutlineColor", Color.magenta * changeColorFactor);
                    break;
                default:
                    _outlineMaterial.SetColor("_OutlineColor", Color.clear);
                    break;
            }

            // Applied after the type color, so a rune that CheckUnique flags for this slot id
            // shows black whatever its type; the same check blocks clicking and SetSelection.
            if (RuneCircle.Instance.CheckUnique(this.rune, _runeSlot.id))
            {
                // set color for unique runes to black
                _outlineMaterial.SetColor("_OutlineColor", Color.black);
            }
        }

        // Specific runes use the normal border and all other sub types the owned border; those
        // other sub types are also the ones whose click first tries to open variations.
        if (this.rune.runeSubType == RuneSubType.Specific)
        {
            _defaultSprite = normalBorderSprite;
        }
        else
        {
            _defaultSprite = ownedBorderSprite;
        }

        // keep a selected border, otherwise show the default border
        if (borderImage.sprite != selectedBorderSprite)
        {
            borderImage.sprite = _defaultSprite;
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Non-Specific runes first try to open their variations; if ShowRuneVariations returns
        // true, the tooltip is hidden and nothing is selected or bought. If it returns false, the
        // click falls through to the select or buy path.
        if (rune.runeSubType != RuneSubType.Specific)
        {
            if (runeSelectionPanel.ShowRuneVariations(rune))
            {
                _tooltip.gameObject.SetActive(false);
                return;
            }
        }

        // if rune is unlocked -> select it and return to main panel
        if (_isUnlocked)
        {
            if (RuneCircle.Instance.CheckUnique(rune, _runeSlot.id))
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_UNIQUE_RUNE_ALREADY_PLACED", gameObject);

                return;
            }
            // Support runes can only be swapped while RuneCircleManager.canReset is true.
            if (rune.runeType == RuneType.Support && !RuneCircleManager.Instance.canReset)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_SUPPORT_RUNE_CANNOT_CHANGE", gameObject);

                return;
            }


            // Clears the panel's selected borders before this entry marks itself, so the previous
            // selection's border does not stay visible.
            runeSelectionPanel.ResetAllSelections();

            borderImage.sprite = selectedBorderSprite;
            // The slot is updated first and the panel is told second; only then is the variations
            // view left for the panel's main list.
            _runeSlot.UpdateRune(rune);
            runeSelectionPanel.UpdateCurrentRune(rune);

            if (runeSelectionPanel.IsVariationsPanel())
            {
                runeSelectionPanel.RestoreSelectionPanel();
            }
        }

        // else try to buy this rune
        else
        {
            runeSelectionPanel.TryToBuyRune(rune);
        }
    }


    public void ResetSelection()
    {
        borderImage.sprite = _defaultSprite;
    }


    public void SetSelection()
    {
        // Mirrors the click rules: locked runes and runes blocked by CheckUnique never get the
        // selected border.
        if (!_isUnlocked) return;
        if (RuneCircle.Instance.CheckUnique(rune, _runeSlot.id)) return;

        borderImage.sprite = selectedBorderSprite;
    }


    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (rune != null)
        {
            // The tag picks the tooltip flavor, UnlockedRune for owned runes and BuyableRune for
            // locked ones; slot is passed as -2 instead of -1 while the panel shows variations.
            var tag = "UnlockedRune";
            if (!_isUnlocked) tag = "BuyableRune";

            int slot = -1;
            if (runeSelectionPanel.IsVariationsPanel())
            {
                slot = -2;
            }

            if (_tooltip == null)
            {
                return;
            }
            _tooltip.GenerateTooltipRune(rune, slot, 0, 0, 0, null, tag);
        }
    }


    public override void OnPointerExit(PointerEventData eventData)
    {
        _tooltip.gameObject.SetActive(false);
    }


    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        // Keyboard or controller navigation reuses the hover handlers, and OnDeselect likewise
        // hides the tooltip; null is passed because neither handler reads its event data.
        OnPointerEnter(null);
    }


    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        OnPointerExit(null);
    }


    public void OnSubmit(BaseEventData eventData)
    {
        // Submit runs the same path as a click; OnPointerClick never reads its event argument, so
        // null is passed.
        OnPointerClick(null);
    }


    /// <summary>
    /// Returns true only if every variation from RuneDatabase is unlocked; an empty variation list
    /// also yields true, giving the brighter, thicker outline.
    /// </summary>
    private bool CheckAllVariationsUnlocked()
    {
        var runeVariations = RuneDatabase.Instance.GetRuneVariations(rune);
        foreach (var r in runeVariations)
        {
            if (!RuneCircle.Instance.IsRuneUnlocked(r))
            {
                return false;
            }
        }

        return true;
    }
}
