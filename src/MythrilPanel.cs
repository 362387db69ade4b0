/*
 * Keeps one MythrilItem for each mythril rarity the player holds, following
 * MainManager.Instance.mythrilAmount. UpdateValues destroys items whose amount dropped to 0 and
 * creates items for newly held rarities. It then reorders the items into the fixed rarity order
 * and refreshes their counts. It runs on Awake and can be called again when amounts change.
 */
using System.Collections.Generic;
using UnityEngine;

public class MythrilPanel : MonoBehaviour {
    /// <summary>
    /// Maps each rarity to its live item; _mythrilItemList holds the same items in creation order.
    /// </summary>
    private Dictionary<string, MythrilItem> _mythrilItems = new Dictionary<string, MythrilItem>();
    public  GameObject                      mythrilPrefab;
    public  TooltipInfoForge                tooltipInfoForge;

    /// <summary>
    /// Fixed rarity order; it is also the display order and the set of keys read from
    /// mythrilAmount.
    /// </summary>
    private List<string> _mythrilRarityList = new List<string> { "normal", "good", "rare", "epic", "legendary", "mythic" };
    private List<MythrilItem> _mythrilItemList = new List<MythrilItem>();
    public List<MythrilItem> MythrilItemList => _mythrilItemList;


    private void Awake() {
        UpdateValues();
    }


    public void UpdateValues() {
        foreach (string rarity in _mythrilRarityList) {
            if (MainManager.Instance.mythrilAmount[rarity] == 0) {
                if (_mythrilItems.ContainsKey(rarity)) {
                    // The item is removed from both collections before it is destroyed, so neither
                    // keeps a reference to it.
                    _mythrilItemList.Remove(_mythrilItems[rarity]);
                    Destroy(_mythrilItems[rarity].gameObject);
                    _mythrilItems.Remove(rarity);
                    continue;
                }
            } else {
                if (!_mythrilItems.ContainsKey(rarity)) {
                    // New items are enabled for upgrading and share this panel's tooltip.
                    GameObject        mythrilItem = Instantiate(mythrilPrefab);
                    mythrilItem.transform.SetParent(transform);
                    mythrilItem.transform.localScale = new Vector3(1f, 1f, 1f);
                    MythrilItem       newMythril  = mythrilItem.GetComponentInChildren<MythrilItem>();

                    _mythrilItems.Add(rarity, newMythril);
                    _mythrilItems[rarity].rarity = rarity;
                    _mythrilItems[rarity].tooltipInfoForge = tooltipInfoForge;
                    _mythrilItems[rarity].canUpgrade = true;
                    _mythrilItemList.Add(newMythril);
                }
            }
        }

        // Sibling order follows the rarity list; for example, holding only rare and mythic puts
        // rare at index 0 and mythic at 1.
        int siblingIndex = 0;
        foreach (string rarity in _mythrilRarityList) {
            if (_mythrilItems.ContainsKey(rarity)) {
                _mythrilItems[rarity].transform.SetSiblingIndex(siblingIndex);
                _mythrilItems[rarity].UpdateAmountText(MainManager.Instance.mythrilAmount[rarity]);
                siblingIndex++;
            }
        }
    }
}
