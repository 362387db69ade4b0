/*
 * Shows one dwarf as layered child images and shows its stats tooltip on hover. Awake gathers
 * every child Image, finds a tooltip if none is assigned, and then clears the display. UpdateDwarf
 * matches each image to an equipment slot through the image's name, and CheckSprite sets or hides
 * that image's sprite.
 */
using Common.UI;
using OPS.AntiCheat.Field;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DetailsDwarfBase : RewiredSelectable
{
    public Dwarf dwarf;

    Image[] _spriteImages;
    public TooltipBaseStats tooltip;
    private DwarfItemBodyAnimation _dwarfBodyAnimation;

    protected override void Awake()
    {
        // Skipped outside play mode, so editor-time calls leave the fields unset.
        if (!Application.isPlaying)
    {
        return;
    }
        _spriteImages = GetComponentsInChildren<Image>();
        if (tooltip == null)
        {
            tooltip = OPS.AntiCheat.PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipBaseStats>();
        }

        _dwarfBodyAnimation = GetComponentInChildren<DwarfItemBodyAnimation>();

        // Starts empty: with no dwarf every image turns transparent.
        UpdateDwarf(null);
    }

    public void UpdateDwarf(Dwarf dwarf)
    {
        this.dwarf = dwarf;

        foreach (var spriteImage in _spriteImages)
        {
            if (this.dwarf == null)
            {
                spriteImage.color = Color.clear;
            }
            else
            {
                // Runs once per child image while the loop is going, with the same dwarf each
                // time.
                _dwarfBodyAnimation.UpdateDwarfBody(dwarf);

                // Matching is by substring, so order matters. An image named "WeaponOffhand" also
                // contains "Offhand". The later WeaponOffhand check overwrites it, and Mainhand
                // and WeaponMainhand work the same way.
                CheckSprite(spriteImage, "Offhand");
                CheckSprite(spriteImage, "WeaponOffhand");
                CheckSprite(spriteImage, "Body");
                CheckSprite(spriteImage, "Face");
                CheckSprite(spriteImage, "Hair");
                CheckSprite(spriteImage, "Helmet");
                CheckSprite(spriteImage, "Mainhand");
                CheckSprite(spriteImage, "WeaponMainhand");
                CheckSprite(spriteImage, "Shoulders");
                CheckSprite(spriteImage, "Shield");
            }
        }
    }

    void CheckSprite(Image spriteImage, string name)
    {
        // Unity's Object.ToString gives "name (Type)", so this tests the GameObject name.
        if (spriteImage.ToString().Contains(name))
        {
            // A null sprite for the slot hides the image instead of showing a blank white one.
            if (dwarf.GetSpriteFromName(name) != null)
            {
                spriteImage.color = Color.white;
                spriteImage.sprite = dwarf.GetSpriteFromName(name);
            }
            else
            {
                spriteImage.color = Color.clear;
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (dwarf != null)
        {
            tooltip.GenerateTooltip(dwarf);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Hides the tooltip even when none was shown.
        tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
    }
}
