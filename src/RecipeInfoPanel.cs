/*
 * Info panel that lists every forge recipe in DwarfDatabase.ForgeRecipeItems as a
 * ForgeRecipeEntry, marked unlocked or locked from the save data. Each UpdateInfo destroys the
 * previous entries and rebuilds the full list, then forces a layout rebuild one frame later.
 * OnEnable resets the page index to 0 and sets the page count at three recipes per page. The
 * previous and next buttons wrap that index and rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



public class RecipeInfoPanel : MonoBehaviour {
    public TMPro.TMP_Text               titleText;
    public GameObject                   recipeEntryPrefab;
    public GameObject                   recipeEntryPanel;
    public TooltipItem                   tooltip;
    public RectTransform                contentPanel;
    /// <summary>
    /// Only index 0 is filled, with the localized title, in Awake.
    /// </summary>
    private List<string>                _localizedTitles   = new List<string>();
    private List<GameObject>            _recipeEntries     = new List<GameObject>();
    private ObjectFadeInOutAnimations   _fadeAnimations;
    private int                         infoSite;
    private int                         infoSiteMax;

    
    private void Awake() {
        _fadeAnimations       = GetComponent<ObjectFadeInOutAnimations>();
        
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_RECIPES_TITLE"));
    }


    private void OnEnable() {
        infoSite = 0;
        // Three recipes per page, rounded up; for example, 7 recipes give 3 pages.
        infoSiteMax = Mathf.CeilToInt(DwarfDatabase.ForgeRecipeItems.Count / 3f);

        UpdateInfo();
    }


    public void ButtonOk() {
        _fadeAnimations.PanelFadeOut();
    }


    public void UpdateInfo() {
        titleText.text = _localizedTitles[0];

        foreach (var entry in _recipeEntries) {
            Destroy(entry.gameObject);
        }
        _recipeEntries.Clear();

        // A recipe name in this collection marks its entry as unlocked.
        var unlockedRecipes = SaveDataManager.Instance.globalData.unlockedForgeRecipes;

        // ToList snapshots the keys; entries appear in the dictionary's key order.
        foreach (var itemName in DwarfDatabase.ForgeRecipeItems.Keys.ToList()) {
            GameObject                  recipeItem          = Instantiate(recipeEntryPrefab);
            recipeItem.transform.SetParent(recipeEntryPanel.transform);
            recipeItem.transform.localScale                 = new Vector3(1f, 1f, 1f);
            ForgeRecipeEntry                  recipeEntry     = recipeItem.GetComponentInChildren<ForgeRecipeEntry>();
            recipeEntry.tooltip = tooltip;

            if (unlockedRecipes.Contains(itemName) ) {
                recipeEntry.UpdateRecipeEntry(itemName, true);
            } else {
                recipeEntry.UpdateRecipeEntry(itemName, false);
            }

            _recipeEntries.Add(recipeItem);
        }

        StartCoroutine(WairForRebuild());
    }


    /// <summary>
    /// Waits one frame, then forces contentPanel's layout to recalculate with the new entries.
    /// </summary>
    private IEnumerator WairForRebuild() {
        yield return null;
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentPanel);
    }


    /// <summary>
    /// Stepping back from page 0 wraps to the last page, infoSiteMax - 1.
    /// </summary>
    public void ButtonPrev() {
        infoSite -= 1;
        if (infoSite < 0) {
            infoSite = infoSiteMax - 1;
        }
        UpdateInfo();
    }


    public void ButtonNext() {
        // Stepping past the last page wraps to 0.
        infoSite += 1;
        if (infoSite > infoSiteMax - 1) {
            infoSite = 0;
        }
        UpdateInfo();
    }
}
