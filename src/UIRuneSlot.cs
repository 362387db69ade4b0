/*
 * Shows one rune in a UI slot and handles clicks on it: selling it, locking it, or swapping it
 * with the shared slot named "SelectedRune". UpdateItem is the single place that sets the rune and
 * redraws the sprite, size, lock icon and outline, so every click path ends by calling it. The
 * selected slot and the tooltip are looked up once, in Awake and Start, and reused on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIRuneSlot : MonoBehaviour
{
    public Rune rune; // Zorg ervoor dat deze publiekelijk toegankelijk is
    public int id = -1;
    public Image borderImage;
    public GameObject lockImageObject;

    private Image spriteImage;
    private UIRuneSlot selectedRune;
    private TooltipInfoRunes _tooltip;
    private Material _outlineMaterial;

    private void Awake()
    {
        spriteImage = GetComponent<Image>();
        // Every slot, including the selected one itself, points at the same GameObject named
        // "SelectedRune", which acts as the cursor for moving runes.
        selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();
        // Copying the material lets each slot set its own outline colour without changing the
        // shared material of every other slot.
        _outlineMaterial = Instantiate(spriteImage.material);
        spriteImage.material = _outlineMaterial;
        UpdateItem(null);
    }

    private void Start()
    {
        // Read in Start, which Unity runs only after every Awake, rather than in Awake.
        _tooltip = RuneCircle.Instance.tooltip;
    }

    public void UpdateItem(Rune rune)
    {
        this.rune = rune;

        if (this.rune != null)
        {
            // A rune put into the selected slot is no longer placed, so its placementPosition is
            // reset to -1.
            if (this == selectedRune)
            {
                this.rune.placementPosition = -1;
            }
            
            var color = spriteImage.rectTransform.localScale;
            spriteImage.rectTransform.localScale = color;
            spriteImage.color = Color.white;
            spriteImage.sprite = this.rune.GetSprite();
            
            var width = spriteImage.sprite.bounds.size.x;
            var height = spriteImage.sprite.bounds.size.y;
            
            // Sprite bounds are in world units, so a sprite 0.64 units wide gives a 64-pixel-wide
            // slot.
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
            // The lock icon is updated only on slots that have a border image.
            if (borderImage != null)
            {
                if (this.rune.locked)
                {
                    lockImageObject.SetActive(true);
                }
                else
                {
                    lockImageObject.SetActive(false);
                }
            }

            switch (rune.runeType)
            {
                case RuneType.Offensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.red);
                    break;
                case RuneType.Defensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.green);
                    break;
                case RuneType.Support:
                    _outlineMaterial.SetColor("_OutlineColor", Color.yellow);
                    break;
                case RuneType.Ultimate:
                    _outlineMaterial.SetColor("_OutlineColor", Color.magenta);
                    break;
                default:
                    _outlineMaterial.SetColor("_OutlineColor", Color.clear);
                    break;
            }
        }
        else
        {
            // A clear colour hides the image while keeping the component and its material.
            spriteImage.color = Color.clear;
            if (borderImage != null)
            {
                lockImageObject.SetActive(false);
                borderImage.color = Color.grey;
            }
        }
    }

    /// <summary>
    /// Returns true only when a rune was present and unlocked; a locked or empty slot is left
    /// unchanged.
    /// </summary>
    public bool SellThisRune()
    {
        if (rune != null && !rune.locked)
        {
            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
            RuneCircle.Instance.SellRune(rune);
            RuneCircleManager.Instance.inventoryRunes.Remove(rune);
            UpdateItem(null);
            return true;
        }

        return false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // With autosell set to "off", right clicks do nothing.
            if (SaveDataManager.Instance.playerSettings.autosell == "off")
            {
                return;
            }

            SellThisRune();
        }
        else if (eventData.button == PointerEventData.InputButton.Left && Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["LockKey"]))
        {
            if (rune != null)
            {
                // Redrawing shows or hides the lock icon to match the new state.
                rune.locked = !rune.locked;
                UpdateItem(rune);
            }
        }
        else
        {
            if (eventData.button == PointerEventData.InputButton.Left && RuneCircle.Instance.IsSellingCursor())
            {
                SellThisRune();
            }
            else
            {
                if (rune != null)
                {
                    SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
                    if (selectedRune.rune != null)
                    {
                        // Taken before the selected slot is overwritten; Find returns null if the
                        // selected rune is not in the inventory list, which would leave this slot
                        // empty.
                        var tempRune = RuneCircleManager.Instance.inventoryRunes.Find(r => r == selectedRune.rune);
                        selectedRune.UpdateItem(rune);
                        UpdateItem(tempRune);      
                    }
                    else
                    {
                        selectedRune.UpdateItem(rune);
                        UpdateItem(null);
                    }
                }
                else
                {
                    // Clicking an empty slot while holding a rune drops it here.
                    if (selectedRune.rune != null)
                    {
                        SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
                        UpdateItem(selectedRune.rune);
                        selectedRune.UpdateItem(null);
                    }
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (rune != null)
        {
            _tooltip.GenerateTooltipRune(rune);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Hides the tooltip on every exit, even when the slot was empty and no tooltip was shown.
        _tooltip.gameObject.SetActive(false);
    }
}
