/*
 * Recipes button for the forge: its tooltip describes the recipe list, and a click fades the
 * recipes popout in or out.
 */
using UnityEngine;

public class IconRecipesForge : IconButton
{
    public GameObject recipesPopout;

    private ObjectFadeInOutAnimations _recipePopoutAnimations;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _recipePopoutAnimations = recipesPopout.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RECIPES_FORGE_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        // The popout's active state picks the direction, so each click reverses the previous one.
        if (recipesPopout.activeSelf)
        {
            _recipePopoutAnimations.PanelFadeOut();
        }
        else
        {
            _recipePopoutAnimations.PanelFadeIn();
        }
    }
}
