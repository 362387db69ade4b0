/*
 * Builds the loot part of the battle results: the headline text, one slot per looted item, the
 * mythril panels and the loot's gold value. Awake first adds any raid potion so it is counted and
 * shown like other loot, then fills the view. Update keeps the value label in step with
 * MainManager's loot value. The sell and disassemble buttons empty MainManager.loot, put champion
 * items back, destroy the other slots and move focus to the next control.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LootLayoutCreator : MonoBehaviour
{
    public TMP_Text lootText;
    public GameObject lootItemPrefab;
    public GameObject mythrilPrefab;
    public Transform mythrilPanel;
    public TooltipInfoForge tooltipInfoForge;
    [HideInInspector]
    public bool isLootEmpty = true;

    /// <summary>
    /// Slots destroyed by the buttons stay in this list but compare equal to null under Unity's
    /// object equality, which is why the loops skip null entries.
    /// </summary>
    private List<UILootItem> _lootSlots = new List<UILootItem>();
    private List<GameObject> _mythrilItems = new List<GameObject>();
    private string _lootString = "";
    private int _lootValue;
    [SerializeField]
    private Selectable _nextSelectableAfterAllSelected;
    [SerializeField] private Platforms.Ui.NavigationLayer _navigationLayer;

    void Awake()
    {
        // Runs before the loot is read, so a raid potion counts toward the loot stats and gets its
        // own slot.
        AddRaidLoot();
        _navigationLayer.OnLayerSelected += OnLayerSelected;

        var mainManager = MainManager.Instance;
        var lootCollected = mainManager.loot;

        // check mythril
        var amountMythril = CheckMythril();
        bool isLootMythril = false;
        if (amountMythril > 0)
        {
            isLootMythril = true;
        }

        // Headline priority is a brawl first, then a battle with no exp, then no items and no
        // mythril, and otherwise the loot text.
        if (mainManager.battleType == MainManager.BattleType.Brawl)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "brawl over");
        }
        else if (mainManager.totalBattleStats["exp"] == 0)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "battle retreat");
        }
        else if (lootCollected.Count == 0 && !isLootMythril)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "no loot");
        }
        else
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "loot");
            if (lootCollected.Count > 0)
            {
				isLootEmpty = false;
            }
        }

        if ((lootCollected.Count + amountMythril) > 0)
        {
            // Items and mythril units are reported together, so 2 items and 3 mythril report 5.
            MainManager.PlatformHandler.UpdateOnlineStats("lootAcquired", lootCollected.Count + amountMythril);
        }
		
        // check loot
        foreach (Item item in lootCollected)
        {
            var lootPanel = Instantiate(lootItemPrefab);
            lootPanel.transform.SetParent(transform);
            lootPanel.transform.localScale = new Vector3(1, 1, 1);
            var lootItem = lootPanel.GetComponentInChildren<UILootItem>();
            lootItem.UpdateItem(item);
            _lootSlots.Add(lootItem);
            
            // track collect quest for artifacts
            if (item.type == "Artifact")
            {
                QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, item.title, 1);
            }
        }
        
		_lootValue = mainManager.GetLootValue();
        lootText.text = _lootString;
        // The value suffix is left out here when the value is 0.
        if (_lootValue > 0)
        {
            lootText.text += " (<color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "value")
                             + ": " + _lootValue.ToString() + "</color>)";
        }
        
    }

    private void AddRaidLoot()
    {
        var mainManager = MainManager.Instance;
        // No gold from the battle means no raid potion. Otherwise each raid type adds one potion
        // of a fixed rarity, and other battle types add nothing.
        if (mainManager.GetGoldIncreaseFromBattle() == 0)
        {
            return;
        }
        if (mainManager.battleType == MainManager.BattleType.RaidTroll)
        {
            var potionOfTraits = ArtifactDatabase.Instance.GetConsumable("Potion of Traits", "epic");
            mainManager.loot.Add(potionOfTraits);
        }
        else if (mainManager.battleType == MainManager.BattleType.RaidSpider)
        {
            var potionOfGrowth = ArtifactDatabase.Instance.GetConsumable("Potion of Growth", "mythic");
            mainManager.loot.Add(potionOfGrowth);
        }
        else if (mainManager.battleType == MainManager.BattleType.RaidDragon)
        {
            var potionRebirth = ArtifactDatabase.Instance.GetConsumable("Potion of Rebirth", "legendary");
            mainManager.loot.Add(potionRebirth);
        }
    }
    
    private void OnDestroy()
    {
        _navigationLayer.OnLayerSelected -= OnLayerSelected;
    }

    void Update()
    {
        // Polled every frame. The label is rebuilt only when the value changes, and then it always
        // includes the suffix, even if the new value is 0.
        var lootValue = MainManager.Instance.GetLootValue();
        if (lootValue != _lootValue)
        {
            _lootValue = lootValue;
            lootText.text = _lootString + " (<color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "value")
                            + ": " + _lootValue.ToString() + "</color>)";
        }
    }
    public int CheckMythril()
    {
        var entry = "";
        var amount = 0;
        // Destroy Previous UI Mythril Prefabs
        foreach (GameObject mythrilItem in _mythrilItems)
        {
            Destroy(mythrilItem);
        }
        _mythrilItems.Clear();
        
        // Instantiate new ones
        foreach (var mythril in MainManager.Instance.lootMythril)
        {
            // Zero entries get no panel, so entries of 2, 0 and 1 give two panels and return 3.
            if (mythril.Value != 0)
            {
                amount += mythril.Value;
                entry = mythril.Key;
                var mythrilPanel = Instantiate(mythrilPrefab);
                mythrilPanel.transform.SetParent(this.mythrilPanel);
                mythrilPanel.transform.localScale = new Vector3(1, 1, 1);
                mythrilPanel.GetComponentInChildren<MythrilItem>().rarity = entry;
                mythrilPanel.GetComponentInChildren<MythrilItem>().amount = mythril.Value;
                mythrilPanel.GetComponentInChildren<MythrilItem>().tooltipInfoForge = tooltipInfoForge;
                _mythrilItems.Add(mythrilPanel);
            }
        }

        return amount;
    }

    public void SellAllButton()
    {
        var mainManager = MainManager.Instance;
        // All loot but the champion items (GetLootValue leaves them out) is paid. Champion items are
        // then put back into the loot, and only they are kept.
        mainManager.AddGold(mainManager.GetLootValue());
        mainManager.loot.Clear();

        foreach (var lootSlot in _lootSlots)
        {
            if (lootSlot == null)
            {
                continue;
            }
            if (ItemHelpers.Instance.IsChampionItem(lootSlot.item))
            {
                mainManager.loot.Add(lootSlot.item);
            }
            else
            {
                mainManager.RemovePlayerItem(lootSlot.item);
                lootSlot.UpdateItem(null);
                lootSlot.interactable = false;
                Destroy(lootSlot.gameObject);
            }
        }

        _nextSelectableAfterAllSelected.Select();
    }

    public void DisassembleAllButton()
    {
        var mainManager = MainManager.Instance;
        // Must run before loot.Clear, since it walks the current loot to find what to break down.
        DisassembleLoot();
        mainManager.loot.Clear();

        foreach (var lootSlot in _lootSlots)
        {
            if (lootSlot == null)
            {
                continue;
            }
            if (ItemHelpers.Instance.IsChampionItem(lootSlot.item))
            {
                mainManager.loot.Add(lootSlot.item);
            }
            else
            {
                mainManager.RemovePlayerItem(lootSlot.item);
                lootSlot.UpdateItem(null);
                lootSlot.interactable = false;
                Destroy(lootSlot.gameObject);
            }
        }

        _nextSelectableAfterAllSelected.Select();
    }

    public void DisassembleLoot()
    {
        // Each key in an item's drop list adds one to both lootMythril and mythrilAmount, so a key
        // listed twice counts twice. A key missing from either dictionary makes the indexer throw.
        foreach (var item in MainManager.Instance.loot)
        {
            if (ItemHelpers.Instance.IsChampionItem(item))
            {
                continue;
            }
            var mythrilList = ItemHelpers.Instance.GetMythrilDropList(item);
            foreach (var mythril in mythrilList)
            {
                MainManager.Instance.lootMythril[mythril] += 1;
                MainManager.Instance.mythrilAmount[mythril] += 1;
            }
        }
        // Redraws the mythril panels with the new counts.
        CheckMythril();
    }

    private void OnLayerSelected()
    {
        if (_lootSlots == null)
        {
            return;
        }
        // Focus goes to the first loot slot when the layer is selected; with no slots, nothing is
        // selected.
        if (_lootSlots.Count <= 0)
        {
            return;
        }
        _lootSlots[0].Select();
    }
}
