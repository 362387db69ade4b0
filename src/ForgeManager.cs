/*
 * Runs the forge screen, where an anvil slot and three ingredient slots are used to upgrade an
 * item, disassemble one item into mythril, or reforge three items into a new one. ItemsChanged
 * reads the slot contents, picks the mode, sets the hammer cost and asks HammerButton(false) for a
 * status key. A real press calls HammerButton(true), which applies the result and starts
 * HammerAndAnvilAnimationRoutine. While that routine runs, the _coroutineAllowed flag makes
 * ItemsChanged and CanNavigate back off, and the routine calls ItemsChanged itself at the end.
 * Reforge results come from GetReforgeItem, which rolls a rarity from GetReforgeRarities and then
 * tries forge recipes, two class-specific recipes and finally a type-based random pick. Selling,
 * disassembling straight from inventory, quick-swapping and gamepad cancel all work on the held
 * item in _selectedItem and on the inventory storage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Platforms.Ui;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using Platforms.Desktop.Rewired_Integration;

/// <summary>
/// Meant as a single scene instance reached through Instance. It holds the slots and panels wired
/// in the Inspector and the rules for every forge mode.
/// </summary>
public class ForgeManager : MonoBehaviour
{

  /// <summary>
  /// Set by the first Awake to run; any later copy destroys its own GameObject.
  /// </summary>
  public static ForgeManager Instance;
  [SerializeField]
  private NavigationLayer _navigationLayer;
  public UIItemForge anvilItem;
  public UIItemForge ingredientItem1;
  public UIItemForge ingredientItem2;
  public UIItemForge ingredientItem3;
  public TMP_Text forgeModeText;
  public GameObject upgradePanel;
  public GameObject animationPanel;
  public GameObject forgePanel;
  public MythrilPanel mythrilPanel;
  public GameObject mythrilPrefab;
  public GameObject mythrilDropPanel;
  public UIInventoryStorage uIInventoryStorage;
  public HammerButtonForge hammerButton;
  public MythrilIconForge mythrilIconForge1;
  public MythrilIconForge mythrilIconForge2;
  public MythrilIconForge mythrilIconForge3;
  public GameObject confirmDisassemblePopout;
  public UpgradeInfoPanel upgradeInfoPanel;

  /// <summary>
  /// Gold charged for an upgrade. ItemsChanged resets it to 0 and only sets it while the anvil
  /// holds an item, so reforging and disassembling in the forge cost no gold.
  /// </summary>
  [HideInInspector]
  public int hammerCost = 0;
  /// <summary>
  /// Written only by ItemsChanged; it mirrors the label shown in forgeModeText.
  /// </summary>
  [HideInInspector]
  public ForgeMode forgeMode = ForgeMode.idle;
  /// <summary>
  /// The item currently picked up and held. While it holds something, SetItemAsIngredient refuses
  /// and a controller cancel only puts that item back.
  /// </summary>
  private UIItemStorage _selectedItem;
  /// <summary>
  /// Kept between frames and passed by reference to RewiredHelper.CheckActionUp for the cancel
  /// action.
  /// </summary>
  private bool _cancelUp;
  /// <summary>
  /// Filled once in Awake under the keys "upgrade", "reforge" and "disassemble", which ItemsChanged
  /// indexes directly.
  /// </summary>
  private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
  /// <summary>
  /// False only while the animation routine runs with animations enabled; it blocks ItemsChanged
  /// and CanNavigate.
  /// </summary>
  private bool _coroutineAllowed = true;
  /// <summary>
  /// Drop icons spawned during the disassembly animation; the routine destroys them and clears the
  /// list before it ends.
  /// </summary>
  private List<MythrilItem> _mythrilItems = new List<MythrilItem>();
  /// <summary>
  /// Static list of the four forge slot Selectables (anvil first, then ingredients 1 to 3),
  /// replaced on each successful Awake.
  /// </summary>
  private static List<Selectable> _activeForgeItemInstances = new List<Selectable>();

  public enum ForgeMode
  {
    idle,
    upgrade,
    disassemble,
    reforge
  }

  /// <summary>
  /// Read-only access to the slot Selectables that Awake collected.
  /// </summary>
  public static List<Selectable> ActiveForgeItemInstances => _activeForgeItemInstances;

  public List<SlotBase> StorageSlots
  {
    get {
      return uIInventoryStorage.Slots;
    }
  }

  /// <summary>
  /// A second instance destroys itself and skips all setup, so the first instance keeps its
  /// references and cached strings.
  /// </summary>
  private void Awake()
  {
    if (Instance != null)
    {
      Destroy(gameObject);
    }
    else
    {
      Instance = this;
      // The held-item slot is looked up by GameObject name, so a scene object called
      // "SelectedItem" with a UIItemStorage must exist.
      _selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
      _activeForgeItemInstances = new List<Selectable>
      {
        anvilItem.GetComponentInParent<Selectable>(),
        ingredientItem1.GetComponentInParent<Selectable>(),
        ingredientItem2.GetComponentInParent<Selectable>(),
        ingredientItem3.GetComponentInParent<Selectable>(),
      };
      // The labels are fetched once from the "Battle Preparation" table; later language changes
      // are not picked up here.
      _localizedStrings.Add("upgrade", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade"));
      _localizedStrings.Add("reforge", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge"));
      _localizedStrings.Add("disassemble", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble"));
      // Hidden at start; ItemsChanged also hides it each time and only fills it in upgrade mode.
      upgradeInfoPanel.gameObject.SetActive(false);
    }
  }

  private void Update()
  {
    // A right click drops any sell or disassemble cursor mode back to the normal cursor.
    if (Input.GetMouseButtonDown(1))
    {
      CursorManager.Instance.SetNormalCursor();
    }
    CheckControllerInput();
  }

  public bool IsSellingCursor()
  {
    return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Sell;
  }

  public bool IsDisassemblingCursor()
  {
    return CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Disassemble;
  }

  /// <summary>
  /// Navigation is blocked during the hammer animation and whenever the forge panel is not active
  /// in the hierarchy.
  /// </summary>
  public bool CanNavigate()
  {
    if (!_coroutineAllowed)
    {
      return false;
    }

    if (!forgePanel.gameObject.activeInHierarchy)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Recomputes mode, label, hammer cost, mythril icons and the hammer button state from the
  /// current slots; it does nothing while the animation lock is set.
  /// </summary>
  public void ItemsChanged()
  {
    if (!_coroutineAllowed)
    {
      return;
    }
    // Starts false and becomes true only for a full ingredient set or a valid disassembly; it is
    // forced back to false when gold is short.
    bool costAffordable = false;

    hammerCost = 0;
    upgradeInfoPanel.gameObject.SetActive(false);
    // "Full" here also counts mythril that can stand in for missing ingredients of the anvil item.
    if (AreIngredientsFull())
    {
      costAffordable = true;
    }
    // With the anvil empty, the mythril cost icons are hidden and the anvil preview is cleared
    // before any reforge preview is drawn.
    if (anvilItem.item == null)
    {
      mythrilIconForge1.gameObject.SetActive(false);
      mythrilIconForge2.gameObject.SetActive(false);
      mythrilIconForge3.gameObject.SetActive(false);
      anvilItem.UpdateItem(null, isPreview: true);
    }

    // The modes are tried in priority order: an anvil item means upgrade; otherwise a lone
    // non-normal ingredient means disassemble; otherwise three ingredients mean reforge.
    if (anvilItem.item != null)
    {
      forgeModeText.text = _localizedStrings["upgrade"];
      forgeMode = ForgeMode.upgrade;
      // The upgrade price comes from ItemHelpers.GetItemTotalCost for the anvil item.
      hammerCost = ItemHelpers.Instance.GetItemTotalCost(anvilItem.item);
      // Each of the three icons shows the per-slot mythril cost of 1 + forgeLevel at the anvil
      // item's rarity.
      mythrilIconForge1.SetSpriteAndCost(anvilItem.item.rarity, GetMythrilCost());
      mythrilIconForge2.SetSpriteAndCost(anvilItem.item.rarity, GetMythrilCost());
      mythrilIconForge3.SetSpriteAndCost(anvilItem.item.rarity, GetMythrilCost());
      upgradeInfoPanel.CreateInfoText(MainManager.Instance.currentBiome, anvilItem.item);
    }
    else if (CanDisassembleItem() == true)
    {
      // Disassembly is always marked affordable because hammerCost stays 0 when the anvil is
      // empty.
      costAffordable = true;
      forgeModeText.text = _localizedStrings["disassemble"];
      forgeMode = ForgeMode.disassemble;

    }
    else if (AreIngredientsFull())
    {
      forgeModeText.text = _localizedStrings["reforge"];
      forgeMode = ForgeMode.reforge;
      // Preview only: the argument keeps unlock saving and forging and crafting quest tracking from
      // firing, and only "Same" or recipe results are returned, so no random item is shown in advance.
      Item reforgeOutput = GetReforgeItem(true);
      // A null result means the outcome is random and nothing can be shown in advance, so the
      // anvil stays empty.
      if (reforgeOutput != null)
      {
        anvilItem.UpdateItem(reforgeOutput, isPreview: true);
      }
    }
    else
    {
      forgeModeText.text = "";
      forgeMode = ForgeMode.idle;
    }

    // This check applies in every mode, but only the upgrade mode can set a nonzero hammerCost.
    if (hammerCost > MainManager.Instance.GetCurrentGold()) {
      costAffordable = false;
    }

    // The button gets both the affordability flag and the message key from a dry run of
    // HammerButton, so the displayed status matches what a press would do.
    hammerButton.ForgeConfigurationChanged(costAffordable, HammerButton(false));
  }

  /// <summary>
  /// Counts the occupied ingredient slots. In upgrade mode, mythril of the anvil item's rarity also
  /// fills missing slots.
  /// </summary>
  public bool AreIngredientsFull()
  {
    int numIngredients = 0;
    if (ingredientItem1.item != null)
    {
      numIngredients += 1;
    }
    if (ingredientItem2.item != null)
    {
      numIngredients += 1;
    }
    if (ingredientItem3.item != null)
    {
      numIngredients += 1;
    }
    if (numIngredients < 3 && anvilItem.item != null)
    {
      numIngredients += Mathf.FloorToInt(MainManager.Instance.mythrilAmount[anvilItem.item.rarity] / (anvilItem.item.forgeLevel + 1));
    }

    if (numIngredients >= 3)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// True when no ingredient slot holds an item; the anvil is not considered.
  /// </summary>
  public bool AreIngredientsEmpty()
  {
    return (ingredientItem1.item == null && ingredientItem2.item == null && ingredientItem3.item == null);
  }

  /// <summary>
  /// True only when exactly one ingredient slot is filled and its rarity is not "normal". Because
  /// there is only one item, the last rarity read is that item's rarity.
  /// </summary>
  public bool CanDisassembleItem()
  {
    int numIngredients = 0;
    // The "normal" default makes the zero-ingredient case fail the rarity test as well.
    string firstRarity = "normal";
    if (ingredientItem1.item != null)
    {
      firstRarity = ingredientItem1.item.rarity;
      numIngredients += 1;
    }
    if (ingredientItem2.item != null)
    {
      firstRarity = ingredientItem2.item.rarity;
      numIngredients += 1;
    }
    if (ingredientItem3.item != null)
    {
      firstRarity = ingredientItem3.item.rarity;
      numIngredients += 1;
    }
    if (numIngredients == 1 && firstRarity != "normal")
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// True as soon as any single filled ingredient slot holds an Artifact; the order of slots does
  /// not matter.
  /// </summary>
  public bool AreIngredientsArtifacts()
  {
    if (ingredientItem1.item != null && ingredientItem1.item.type == "Artifact")
    {
      return true;
    }
    if (ingredientItem2.item != null && ingredientItem2.item.type == "Artifact")
    {
      return true;
    }
    if (ingredientItem3.item != null && ingredientItem3.item.type == "Artifact")
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Any filled ingredient slot holding a champion item, as ItemHelpers judges it, makes this
  /// return true. HammerButton uses it to block reforging.
  /// </summary>
  private bool CheckIfChampionItemIsIngredient()
  {

    if (ingredientItem1.item != null && ItemHelpers.Instance.IsChampionItem(ingredientItem1.item))
    {
      return true;
    }
    if (ingredientItem2.item != null && ItemHelpers.Instance.IsChampionItem(ingredientItem2.item))
    {
      return true;
    }
    if (ingredientItem3.item != null && ItemHelpers.Instance.IsChampionItem(ingredientItem3.item))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// An Artifact on the anvil is at its maximum once it is mythic. Otherwise only the first
  /// ingredient slot's rarity is checked.
  /// </summary>
  private bool CheckMaxUpgradeLevel()
  {
    if (anvilItem.item != null && anvilItem.item.type == "Artifact")
    {
      if (anvilItem.item.rarity == "mythic")
      {
        return true;
      }
      return false;
    }
    if (ingredientItem1.item != null)
    {
      if (ingredientItem1.item.rarity == "mythic")
      {
        return true;
      }
      return false;
    }
    return false;
  }

  /// <summary>
  /// Returns a message key describing the outcome. With pressed false it changes nothing and serves
  /// as a dry run. With pressed true it also performs the action. The checks run in a fixed order,
  /// and the first match decides.
  /// </summary>
  public string HammerButton(bool pressed)
  {
    if (AreIngredientsEmpty() && anvilItem.item == null)
    {
      return "FORGE_NO_ITEM_PLACED";
    }
    // Disassembly is checked before the ingredient-count test, because it needs only a single
    // ingredient.
    if (CanDisassembleItem() == true && anvilItem.item == null)
    {
      if (pressed == true)
      {
        //Check if any of the selected ingredients is locked, then show confirm popout
        if ((GetDissassemblyItem().locked))
        {
          // A locked item is not disassembled directly; the confirmation popout takes over.
          confirmDisassemblePopout.SetActive(true);
        }
        else
        {
          DisassembleItem();
        }
      }
      // The success key is returned even when only the confirmation popout was opened.
      return "FORGE_DISASSEMBLE_SUCCESS";
    }
    if (!AreIngredientsFull() == true)
    {
      return "FORGE_NOT_ENOUGH_INGREDIENTS";
    }
    if (hammerCost > MainManager.Instance.GetCurrentGold())
    {
      return "FORGE_NOT_ENOUGH_GOLD";
    }
    if (CheckMaxUpgradeLevel() == true)
    {
      return "FORGE_MAX_UPGRADE";
    }
    // An empty anvil at this point means three real ingredients, so this is a reforge.
    if (anvilItem.item == null)
    {
      if (CheckIfChampionItemIsIngredient() == true)
      {
        return "INFO_MESSAGE_CANNOT_DO_THAT";
      }
      if (pressed == true)
      {
        // StartCoroutine runs the routine up to its first yield at once. When animations are on,
        // the lock and the panel switch therefore take effect before the slots are rewritten
        // below.
        StartCoroutine(HammerAndAnvilAnimationRoutine());
        // The real roll, with quest tracking and recipe unlock saving. The result may differ from
        // the preview, which skips random outcomes.
        anvilItem.item = GetReforgeItem(false);
        MainManager.Instance.playerItems.Add(anvilItem.item);
        anvilItem.UpdateItem(anvilItem.item);
        ingredientItem1.RemoveItem();
        ingredientItem2.RemoveItem();
        ingredientItem3.RemoveItem();
        // The achievement is reported with points taken from the new item's rarity.
        CheckAchievement(anvilItem.item.rarity);
      }
      return "FORGE_REFORGE_SUCCESS";
    }
    if (pressed == true)
    {
      // Gold is taken as soon as the upgrade is pressed, before any modifier is chosen.
      MainManager.Instance.ReduceGold(hammerCost);
      if (anvilItem.item.type != "Artifact")
      {
        // Non-artifacts switch to the upgrade panel. Mythril and the level change are then applied
        // by AddStatModifier or AddMythicModifier.
        forgePanel.SetActive(false);
        upgradePanel.SetActive(true);
      }
      else
      {
        // Artifacts need no modifier choice, so mythril is spent and the item upgraded right away.
        RemoveMythrilAndUpgradeItem();
        StartCoroutine(HammerAndAnvilAnimationRoutine());
      }
    }
    return "FORGE_UPGRADE_SUCCESS";
  }

  /// <summary>
  /// Only swaps the panels back; hammerCost and anvil contents stay as they are.
  /// </summary>
  public void CancelForge()
  {
    forgePanel.SetActive(true);
    upgradePanel.SetActive(false);
  }

  /// <summary>
  /// Spends mythril for all three slots at the per-slot cost. For example, at forgeLevel 2 this is
  /// 3 × 3 = 9 of the anvil item's rarity. The anvil item is then upgraded.
  /// </summary>
  void RemoveMythrilAndUpgradeItem()
  {
    int mythrilCost = 3 * GetMythrilCost();
    if (mythrilCost > 0)
    {
      // The cost must be read before UpgradeItem, since the cost is derived from the current
      // forgeLevel.
      MainManager.Instance.mythrilAmount[anvilItem.item.rarity] = MainManager.Instance.mythrilAmount[anvilItem.item.rarity] - mythrilCost;
      UpdateMythrilDisplay();
    }
    anvilItem.UpgradeItem();
  }

  /// <summary>
  /// Per-slot mythril cost: 0 with an empty anvil, otherwise 1 + forgeLevel. At level 0 that is 1
  /// per slot.
  /// </summary>
  public int GetMythrilCost()
  {
    if (anvilItem.item == null)
    {
      return 0;
    }
    return 1 + anvilItem.item.forgeLevel;
  }

  public void UpdateMythrilDisplay()
  {
    mythrilPanel.UpdateValues();
  }

  /// <summary>
  /// Converts 4 × multiplier mythril of one rarity into multiplier mythril of the next rarity. For
  /// example, multiplier 3 turns 12 into 3. Mythic has no higher rarity and is left alone.
  /// </summary>
  public void UpgradeMythrilRarity(string rarity, int multiplier = 1)
  {
    if (rarity == "mythic")
    {
      return;
    }
    // If the stock is short, nothing converts, but the display and forge state below are still
    // refreshed.
    if (MainManager.Instance.mythrilAmount[rarity] >= (4 * multiplier))
    {
      var nextRarity = ItemHelpers.Instance.GetNextRarity(rarity);
      MainManager.Instance.mythrilAmount[rarity] = MainManager.Instance.mythrilAmount[rarity] - (4 * multiplier);
      MainManager.Instance.mythrilAmount[nextRarity] = MainManager.Instance.mythrilAmount[nextRarity] + (1 * multiplier);
    }
    UpdateMythrilDisplay();
    // The mythril stock feeds AreIngredientsFull, so the forge mode may change after a conversion.
    ItemsChanged();
  }

  /// <summary>
  /// Spends mythril and upgrades the anvil item, then adds value to the named stat or creates the
  /// entry. The animation follows.
  /// </summary>
  public void AddStatModifier(string identifier, int value)
  {
    RemoveMythrilAndUpgradeItem();
    if (anvilItem.item.statModifiers.ContainsKey(identifier))
    {
      anvilItem.item.statModifiers[identifier] += value;
    }
    else
    {
      anvilItem.item.statModifiers.Add(identifier, value);
    }
    // The checksum is rebuilt after the stat dictionary changes, so it matches the new contents.
    anvilItem.item.InitChecksum();
    StartCoroutine(HammerAndAnvilAnimationRoutine());
  }

  /// <summary>
  /// Same flow as AddStatModifier, applied to mythicModifiers.
  /// </summary>
  public void AddMythicModifier(string identifier, int value)
  {
    RemoveMythrilAndUpgradeItem();
    if (anvilItem.item.mythicModifiers.ContainsKey(identifier))
    {
      anvilItem.item.mythicModifiers[identifier] += value;
    }
    else
    {
      anvilItem.item.mythicModifiers.Add(identifier, value);
    }
    anvilItem.item.InitChecksum();
    StartCoroutine(HammerAndAnvilAnimationRoutine());
  }

  /// <summary>
  /// Plays the forge animation. With a drop list it shows the mythril drops in three timed batches.
  /// It finally restores the forge panel, lifts the lock and refreshes the forge state.
  /// </summary>
  IEnumerator HammerAndAnvilAnimationRoutine(List<string> mythrilDrops = null)
  {
    // With animations turned off, only the panels are switched back; the lock and the closing
    // ItemsChanged call below are not reached.
    if (SaveDataManager.Instance.playerSettings.forgeAnimation == "off")
    {
      upgradePanel.SetActive(false);
      forgePanel.SetActive(true);
      yield break;
    }
    // From here on, ItemsChanged and CanNavigate return early until the end of the routine.
    _coroutineAllowed = false;
    forgePanel.SetActive(false);
    upgradePanel.SetActive(false);

    SoundManager.Instance.PlaySound("forge");
    animationPanel.SetActive(true);
    if (mythrilDrops == null)
    {
      // Plain hammer stroke: 1.7 seconds without drops.
      yield return new WaitForSeconds(1.7f);
    }
    else
    {
      // The drops are split into exactly three groups, one per hammer hit, so indexes 0 to 2
      // always exist.
      List<Dictionary<string, int>> mythrilDropsConverted = ConvertMythrilDropList(mythrilDrops);
      yield return new WaitForSeconds(0.2f);
      // The drop timings are 0.2, 0.6, 0.6 and 0.3 seconds, which adds up to the same 1.7 seconds
      // as the plain stroke.
      DisplayMythrilDrop(mythrilDropsConverted[0], 1);
      yield return new WaitForSeconds(0.6f);
      DisplayMythrilDrop(mythrilDropsConverted[1], 2);
      yield return new WaitForSeconds(0.6f);
      DisplayMythrilDrop(mythrilDropsConverted[2], 3);
      yield return new WaitForSeconds(0.3f);
      // All spawned drop icons are destroyed so the next disassembly starts with an empty panel.
      foreach (var item in _mythrilItems)
      {
        Destroy(item.gameObject);
      }
      _mythrilItems.Clear();
    }

    animationPanel.SetActive(false);
    forgePanel.SetActive(true);
    _coroutineAllowed = true;
    // The slots were rewritten while the lock was set, so the forge state is recomputed only now.
    ItemsChanged();
  }

  /// <summary>
  /// Counts each rarity string in the drop list, then spreads the distinct rarities over three
  /// groups as evenly as possible, earlier groups taking the remainder. For example,
  /// ["rare","rare","good"] gives {rare:2, good:1}, and with two types the group sizes are 1, 1 and
  /// 0.
  /// </summary>
  private List<Dictionary<string, int>> ConvertMythrilDropList(List<string> mythrilDrops)
  {
    Dictionary<string, int> convertedMythril = new Dictionary<string, int> { };
    foreach (var drop in mythrilDrops)
    {
      if (convertedMythril.ContainsKey(drop))
      {
        convertedMythril[drop] += 1;
      }
      else
      {
        convertedMythril.Add(drop, 1);
      }
    }

    List<Dictionary<string, int>> finalMythrilDrops = new List<Dictionary<string, int>>
    {
      new Dictionary<string, int>(),
      new Dictionary<string, int>(),
      new Dictionary<string, int>()
    };

    int totalTypes = convertedMythril.Count;
    int[] targetGroupSizes = new int[3];

    for (int i = 0; i < 3; i++)
    {
      // Size of group i is totalTypes / 3, plus 1 for the first totalTypes % 3 groups. For
      // example, 4 types give sizes 2, 1 and 1, and 0 types leave all three groups empty.
      targetGroupSizes[i] = totalTypes / 3 + (i < totalTypes % 3 ? 1 : 0);
    }

    int currentGroup = 0;
    int currentCount = 0;

    foreach (var pair in convertedMythril)
    {
      finalMythrilDrops[currentGroup].Add(pair.Key, pair.Value);

      currentCount++;
      // The sizes add up to the number of types, so the group index never passes 2 while pairs
      // remain.
      if (currentCount >= targetGroupSizes[currentGroup])
      {
        currentGroup++;
        currentCount = 0;
      }
    }

    return finalMythrilDrops;
  }

  /// <summary>
  /// Spawns one icon per rarity entry in the group; each icon carries the count for that rarity.
  /// </summary>
  private void DisplayMythrilDrop(Dictionary<string, int> mythrilDrops, int hammerCounter)
  {
    foreach (var item in mythrilDrops)
    {
      InstantiateMythrilPrefab(item.Key, item.Value);
    }
  }

  /// <summary>
  /// Creates a drop icon under the drop panel and records its MythrilItem, so the animation routine
  /// can destroy it later.
  /// </summary>
  private void InstantiateMythrilPrefab(string rarity, int amount = 1)
  {
    var itemGameObject = Instantiate(mythrilPrefab);
    itemGameObject.transform.SetParent(mythrilDropPanel.transform);
    // SetParent keeps the world transform by default, so the local scale is reset to 1 under the
    // new parent.
    itemGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    _mythrilItems.Add(itemGameObject.GetComponentInChildren<MythrilItem>());
    _mythrilItems[_mythrilItems.Count - 1].rarity = rarity;
    _mythrilItems[_mythrilItems.Count - 1].amount = amount;
  }

  /// <summary>
  /// Inventory disassembly, independent of the forge slots. ItemHelpers performs the work, and a
  /// null result is treated by DisassembleButton as "cannot disassemble".
  /// </summary>
  public List<string> DisassembleItem(Item item)
  {
    List<string> mythrilDropList = ItemHelpers.Instance.DisassembleItem(item);
    UpdateMythrilDisplay();
    return mythrilDropList;
  }

  /// <summary>
  /// Removes the first filled ingredient and returns its normal-rarity base version for the anvil,
  /// carrying over the lock flag. Null means nothing was found or nothing comes back.
  /// </summary>
  public Item DisassembleAndReturnBaseItem()
  {
    // The slots are emptied in order 1, 2, 3, matching GetDissassemblyItem, so the item removed is
    // the one whose drops were granted.
    var reforgeItem = ingredientItem1.RemoveItem();
    if (reforgeItem == null)
    {
      reforgeItem = ingredientItem2.RemoveItem();
    }
    if (reforgeItem == null)
    {
      reforgeItem = ingredientItem3.RemoveItem();
    }
    if (reforgeItem != null)
    {
      QuestManager.Instance.TrackQuest(Quest.QuestType.Disassembling, reforgeItem.rarity, 1);
      if (reforgeItem.type == "Artifact")
      {
        // These two artifacts return no base item at all.
        if (reforgeItem.title == "Mythril Motherlode" || reforgeItem.title == "Mythril Lode")
        {
          return null;
        }
        Item resArtifact = ArtifactDatabase.Instance.GetArtifact(reforgeItem.title, "normal");
        resArtifact.locked = reforgeItem.locked;
        return resArtifact;
      }
      else
      {
        Item resItem = ItemHelpers.Instance.GetItem(reforgeItem.title, "normal");
        resItem.locked = reforgeItem.locked;
        //Special unique item cases BEGIN
        if (reforgeItem.title == "Tailpipe Shoulders" || reforgeItem.title == "Eagle Talon") //This saves the special stat state of the disassembled item
        {
          // The special stats are copied into a new dictionary and the checksum rebuilt, because
          // the fresh item's stored values changed.
          resItem.specialStats = new Dictionary<string, int>(reforgeItem.specialStats);
          resItem.damageType = reforgeItem.damageType;
          resItem.InitChecksum();
        }
        //Special unique item cases END
        return resItem;
      }
    }

    Debug.Log("DisassembleItem: Did not find any ingredient item!");

    return null;
  }

  /// <summary>
  /// Forge disassembly of the single ingredient: grants its mythril drops, animates them, and puts
  /// the base item on the anvil and into the player's items.
  /// </summary>
  public void DisassembleItem()
  {
    // The drop list must be read before DisassembleAndReturnBaseItem empties the ingredient slot.
    List<string> mythrilDropList = ItemHelpers.Instance.GetMythrilDropList(GetDissassemblyItem());
    foreach (string item in mythrilDropList)
    {
      // One mythril is added for each entry in the list, so repeated rarities add up.
      MainManager.Instance.mythrilAmount[item] += 1;
    }
    StartCoroutine(HammerAndAnvilAnimationRoutine(mythrilDropList));
    // The result may be null, for example for the Mythril Lode artifacts, which leaves the anvil
    // empty.
    anvilItem.item = DisassembleAndReturnBaseItem();
    if (anvilItem.item != null)
    {
      MainManager.Instance.playerItems.Add(anvilItem.item);
    }
    anvilItem.UpdateItem(anvilItem.item);
    UpdateMythrilDisplay();
  }

  /// <summary>
  /// Expected mythril from disassembling the current ingredient, one less than its forge points.
  /// For example, 4 points give 3.
  /// </summary>
  public int GetMythrilAmountFromDisassembly()
  {
    Item item = GetDissassemblyItem();
    return ItemHelpers.Instance.GetItemForgePoints(item) - 1;
  }

  /// <summary>
  /// First filled ingredient slot in order 1, 2, 3, or null with an error log when all are empty.
  /// </summary>
  public Item GetDissassemblyItem()
  {
    Item item = ingredientItem1.item;
    if (item != null)
    {
      return item;
    }
    item = ingredientItem2.item;
    if (item != null)
    {
      return item;
    }
    item = ingredientItem3.item;
    if (item != null)
    {
      return item;
    }
    Debug.LogError("GetDisassemblyItem: Did not find any ingredient item!");
    return null;
  }

  /// <summary>
  /// Builds the reforge result from three filled ingredients. The rarity roll comes first, then the
  /// result is tried in order: forge recipes, the Eagle Talon recipe, the Tailpipe Shoulders
  /// recipe, then a type-based pick. With checkOnlyForgeRecipes true, saves and quest tracking are
  /// skipped, and random outcomes give null.
  /// </summary>
  public Item GetReforgeItem(bool checkOnlyForgeRecipes = false)
  {
    (string lowRarity, string highRarity, float technicalAverage) = GetReforgeRarities();
    string outputRarity = "normal";
    // technicalAverage here is the chance of the higher rarity. For example, 0.25 means a
    // one-in-four chance of highRarity.
    if (Random.Range(0f, 1f) < technicalAverage)
    {
      outputRarity = highRarity;
    }
    else
    {
      outputRarity = lowRarity;
    }

    // Forging is tracked with the rolled rarity for every real reforge, before the recipe checks.
    if (!checkOnlyForgeRecipes)
    {
      QuestManager.Instance.TrackQuest(Quest.QuestType.Forging, outputRarity, 1);
    }
    foreach (var recipe in DwarfDatabase.ForgeRecipeItems)
    {
      List<string> ingredients = new List<string>() { ingredientItem1.item.title, ingredientItem2.item.title, ingredientItem3.item.title };
      // A recipe matches when every title it lists is among the three ingredient titles. For
      // example, a recipe of A and B matches ingredients A, B and C. The first matching recipe
      // wins.
      if (recipe.Value.All(ingredients.Contains))
      {
        if (!checkOnlyForgeRecipes)
        {
          // A newly matched recipe is recorded once in global data and saved right away.
          if (!SaveDataManager.Instance.globalData.unlockedForgeRecipes.Contains(recipe.Key))
          {
            SaveDataManager.Instance.globalData.unlockedForgeRecipes.Add(recipe.Key);
            SaveDataManager.Instance.SaveProgress(true);
          }
        }
        // The recipe result is looked up first as a regular item, then as an artifact, at the
        // rolled rarity.
        Item resItem = ItemHelpers.Instance.GetItem(recipe.Key, outputRarity);
        if (resItem == null)
        {
          resItem = ArtifactDatabase.Instance.GetArtifact(recipe.Key, outputRarity);
        }
        if (!checkOnlyForgeRecipes)
        {
          QuestManager.Instance.TrackQuest(Quest.QuestType.Crafting, recipe.Key);
        }
        return resItem;
      }
    }
    // Both class recipes build randomized items, yet they are returned in preview mode too.
    Item beastmasterOffhand = GetBeastmasterReforgeOffhand();
    if (beastmasterOffhand != null)
    {
      if (!checkOnlyForgeRecipes)
      {
        QuestManager.Instance.TrackQuest(Quest.QuestType.Crafting, beastmasterOffhand.title);
      }
      return beastmasterOffhand;
    }
    Item cannoneerShoulders = GetCannoneerReforgeShoulders();
    if (cannoneerShoulders != null)
    {
      if (!checkOnlyForgeRecipes)
      {
        QuestManager.Instance.TrackQuest(Quest.QuestType.Crafting, cannoneerShoulders.title);
      }
      return cannoneerShoulders;
    }


    // The candidate pool is limited to the items ItemHelpers lists as available for the current
    // shop tier.
    List<string> availableItemNames = ItemHelpers.Instance.GetAvailableItemList((int)MainManager.Instance.shopTier);
    List<Item> allowedItems = ItemDatabase.Instance.items.Where(obj => availableItemNames.Contains(obj.title)).ToList();

    // These pools match by substring, while GetReforgeType compares whole type strings.
    List<Item> shoulderItems = allowedItems.FindAll((Item i) => { return i.type.Contains("Shoulders"); });
    List<Item> helmetItems = allowedItems.FindAll((Item i) => { return i.type.Contains("Helmet"); });
    // Everything that is neither shoulders nor helmet counts as a weapon for this pool.
    List<Item> weaponItems = allowedItems.Except(shoulderItems).Except(helmetItems).ToList();

    string selectedName = "";
    string outputType = GetReforgeType();
    switch (outputType)
    {
      case "Artifact":
        // A random artifact cannot be previewed.
        if (checkOnlyForgeRecipes)
        {
          return null;
        }
        // The artifact is drawn for the player's level and then created at the rolled rarity.
        Item thisArtifact = ArtifactDatabase.Instance.GetRandomArtifactForLevel((int)MainManager.Instance.level);
        return ArtifactDatabase.Instance.CreateNewArtifact(thisArtifact, outputRarity);
      case "Shoulders":
        // Each case picks a title uniformly from its pool; the item itself is created below at the
        // rolled rarity.
        selectedName = shoulderItems[UnityEngine.Random.Range(0, shoulderItems.Count)].title;
        break;
      case "Helmet":
        selectedName = helmetItems[UnityEngine.Random.Range(0, helmetItems.Count)].title;
        break;
      case "Weapon":
        selectedName = weaponItems[UnityEngine.Random.Range(0, weaponItems.Count)].title;
        break;
      case "Random":
        selectedName = allowedItems[UnityEngine.Random.Range(0, allowedItems.Count)].title;
        break;
      case "Same":
        // Three identical titles keep that title, and only the rarity changes.
        selectedName = ingredientItem1.item.title;
        if (ingredientItem1.item.type == "Artifact")
        {
          return ArtifactDatabase.Instance.CreateNewArtifact(ArtifactDatabase.Instance.GetArtifact(selectedName, "random"), outputRarity);
        }
        break;
    }

    // Only "Same" is predictable enough to preview; every other type returns null in preview mode.
    if (checkOnlyForgeRecipes == true && outputType != "Same")
    {
      return null;
    }

    return ItemHelpers.Instance.GetItem(selectedName, outputRarity);
  }

  /// <summary>
  /// Picks the reforge category. It gives "Same" for three identical titles. It gives the shared
  /// type when all three are Shoulders, Helmet or Artifact. It gives "Weapon" when none is one of
  /// those types. Any other mix, such as two helmets and a sword, gives "Random".
  /// </summary>
  public string GetReforgeType()
  {

    if ((ingredientItem1.item.title == ingredientItem2.item.title) && (ingredientItem2.item.title == ingredientItem3.item.title))
    {
      return "Same";
    }
    else if ((ingredientItem1.item.type == ingredientItem2.item.type) && (ingredientItem2.item.type == ingredientItem3.item.type))
    {
      if (ingredientItem1.item.type == "Shoulders" || ingredientItem1.item.type == "Helmet" || ingredientItem1.item.type == "Artifact")
      {
        return ingredientItem1.item.type;
      }
    }
    // This is reached when the types are mixed or all equal but not one of the three named ones.
    // All-equal weapon types therefore also end up here.
    if (ingredientItem1.item.type != "Shoulders" && ingredientItem1.item.type != "Helmet" && ingredientItem1.item.type != "Artifact" &&
    ingredientItem2.item.type != "Shoulders" && ingredientItem2.item.type != "Helmet" && ingredientItem2.item.type != "Artifact" &&
    ingredientItem3.item.type != "Shoulders" && ingredientItem3.item.type != "Helmet" && ingredientItem3.item.type != "Artifact")
    {
      return "Weapon";
    }

    return "Random";
  }

  /// <summary>
  /// Tries each ingredient slot in turn as the Eagle Talon, with the other two as passive sources.
  /// The first match wins. A new Item is built from the match and randomized with the chosen
  /// passive, and its checksum is rebuilt.
  /// </summary>
  public Item GetBeastmasterReforgeOffhand()
  {
    Item resultItem = null;
    string passiveName = "None";
    (resultItem, passiveName) = CheckBeastmasterForgeRecipe(ingredientItem1.item, ingredientItem2.item, ingredientItem3.item);
    if (passiveName == "None")
    {
      (resultItem, passiveName) = CheckBeastmasterForgeRecipe(ingredientItem2.item, ingredientItem1.item, ingredientItem3.item);
    }
    if (passiveName == "None")
    {
      (resultItem, passiveName) = CheckBeastmasterForgeRecipe(ingredientItem3.item, ingredientItem1.item, ingredientItem2.item);
    }

    if (resultItem == null)
    {
      return null;
    }
    // The randomized values go into a new Item instance rather than into the ingredient reference.
    Item tempItem = new(resultItem);
    ItemHelpers.Instance.RandomizeBeastmasterOffhand(tempItem, passiveName);
    tempItem.InitChecksum();
    return tempItem;
  }

  /// <summary>
  /// With Eagle Talon as the first argument, it returns the passive name from the other two items.
  /// Neither may be a Beastmaster item. They match when both are off-hand or one-handed with the
  /// same first special stat among the allowed options, when both are Spirit of the Kakapo, or when
  /// they share one of six damage types.
  /// </summary>
  private (Item, string) CheckBeastmasterForgeRecipe(Item beastmasterReforgeItem, Item passiveItem1, Item passiveItem2)
  {
    string beastmasterHasReforgeRecipeName = "Eagle Talon";
    if (beastmasterReforgeItem.title != beastmasterHasReforgeRecipeName)
    {
      return (null, "None");
    }

    // One Beastmaster passive item rules out every later rule, not just the special-stat rule.
    if (passiveItem1.profession == Profession.Beastmaster || passiveItem2.profession == Profession.Beastmaster)
    {
      return (null, "None");
    }

    if ((passiveItem1.type.Contains("(off-hand)") || passiveItem1.type.Contains("(1H)")) && (passiveItem2.type.Contains("(off-hand)") || passiveItem2.type.Contains("(1H)")))
    {

      if (passiveItem1.specialStats.Count > 0 && passiveItem2.specialStats.Count > 0)
      {
        // Only the first key of each specialStats dictionary is compared.
        string firstSpecialStat = passiveItem1.specialStats.Keys.First();
        string secondSpecialStat = passiveItem2.specialStats.Keys.First();
        if (firstSpecialStat == secondSpecialStat)
        {
          if (ItemHelpers.beastmasterOffhandPassiveOptions.ContainsKey(firstSpecialStat))
          {
            return (beastmasterReforgeItem, firstSpecialStat);
          }
        }
      }
    }

    if (passiveItem1.title == passiveItem2.title)
    {
      if (passiveItem1.title == "Spirit of the Kakapo")
      {
        return (beastmasterReforgeItem, "Rimu Harvest");
      }
    }

    // Equal damage types outside the six listed fall through to "None".
    if (passiveItem1.damageType == passiveItem2.damageType)
    {
      switch (passiveItem1.damageType)
      {
        case DamageType.Poison:
          return (beastmasterReforgeItem, "Poison Blade");
        case DamageType.Fire:
          return (beastmasterReforgeItem, "Burning Blade");
        case DamageType.Ice:
          return (beastmasterReforgeItem, "Frost Blade");
        case DamageType.Thunder:
          return (beastmasterReforgeItem, "Static Blade");
        case DamageType.Holy:
          return (beastmasterReforgeItem, "Epiphany");
        case DamageType.Dark:
          return (beastmasterReforgeItem, "Retaliation");
      }
    }
    return (null, "None");
  }

  /// <summary>
  /// Same search as GetBeastmasterReforgeOffhand, with Tailpipe Shoulders as the base item and
  /// shell passives as the result.
  /// </summary>
  public Item GetCannoneerReforgeShoulders()
  {
    Item resultItem = null;
    string passiveName = "None";
    (resultItem, passiveName) = CheckCannoneerForgeRecipe(ingredientItem1.item, ingredientItem2.item, ingredientItem3.item);
    if (passiveName == "None")
    {
      (resultItem, passiveName) = CheckCannoneerForgeRecipe(ingredientItem2.item, ingredientItem1.item, ingredientItem3.item);
    }
    if (passiveName == "None")
    {
      (resultItem, passiveName) = CheckCannoneerForgeRecipe(ingredientItem3.item, ingredientItem1.item, ingredientItem2.item);
    }

    if (resultItem == null)
    {
      return null;
    }
    Item tempItem = new(resultItem);
    ItemHelpers.Instance.RandomizeCannoneerShoulders(tempItem, passiveName);
    tempItem.InitChecksum();
    return tempItem;
  }


  /// <summary>
  /// With Tailpipe Shoulders as the first argument, the matching first special stats of the other
  /// two pick a shell passive. Failing that, a shared damage type picks it. No profession check
  /// applies here.
  /// </summary>
  private (Item, string) CheckCannoneerForgeRecipe(Item cannoneerReforgeItem, Item passiveItem1, Item passiveItem2)
  {
    if (cannoneerReforgeItem.title != "Tailpipe Shoulders")
    {
      return (null, "None");
    }
    // Arrow and blade versions of the same element map to the same shell, so mixing them still
    // matches.
    if (passiveItem1.specialStats.Count > 0 && passiveItem2.specialStats.Count > 0)
    {
      string firstSpecialStat = passiveItem1.specialStats.Keys.First();
      string secondSpecialStat = passiveItem2.specialStats.Keys.First();
      if (firstSpecialStat == secondSpecialStat)
      {
        switch (firstSpecialStat)
        {
          case "Poison Arrows":
          case "Poison Blade":
            return (cannoneerReforgeItem, "Corrosive Shells");
          case "Fire Arrows":
          case "Burning Blade":
            return (cannoneerReforgeItem, "Incendiary Shells");
          case "Ice Arrows":
          case "Frost Blade":
            return (cannoneerReforgeItem, "Subzero Shells");
          case "Explosive Arrows":
            return (cannoneerReforgeItem, "Explosive Shells");
          case "Bleeding Blade":
            return (cannoneerReforgeItem, "Shrapnel Shells");
          case "Static Blade":
            return (cannoneerReforgeItem, "Galvanic Shells");
        }
      }
    }
    //Check just damage type if nothing special happened
    if (passiveItem1.damageType == passiveItem2.damageType)
    {
      // Some shells are reachable only through this damage-type rule, and some only through the
      // special-stat rule.
      switch (passiveItem1.damageType)
      {
        case DamageType.Poison:
          return (cannoneerReforgeItem, "Corrosive Shells");
        case DamageType.Fire:
          return (cannoneerReforgeItem, "Incendiary Shells");
        case DamageType.Ice:
          return (cannoneerReforgeItem, "Subzero Shells");
        case DamageType.Holy:
          return (cannoneerReforgeItem, "Shattering Shells");
        case DamageType.Dark:
          return (cannoneerReforgeItem, "Disruptor Shells");
        case DamageType.Thunder:
          return (cannoneerReforgeItem, "Galvanic Shells");
      }
    }
    return (null, "None");
  }

  /// <summary>
  /// Gives the low and high output rarity and the chance of the high one. It averages the three
  /// forge point values and adds 0.5. Because the points are whole numbers, the fractional part is
  /// never 0. For example, 2, 3 and 3 give 3.167: rare, epic, and a 0.167 chance of epic.
  /// </summary>
  public (string, string, float) GetReforgeRarities()
  {
    float technicalAverage = ((ItemHelpers.Instance.GetItemForgePoints(ingredientItem1.item) + ItemHelpers.Instance.GetItemForgePoints(ingredientItem2.item) + ItemHelpers.Instance.GetItemForgePoints(ingredientItem3.item)) / 3f) + 0.5f;
    int floor = Mathf.FloorToInt(technicalAverage);
    int ceiling = Mathf.CeilToInt(technicalAverage);
    float remainder = technicalAverage - floor;

    // Once the floor reaches mythic, the higher rarity is always chosen.
    if (floor >= 6)
    {
      remainder = 1;
    }

    //Force the higher output just if all three items are the exact same
    if (ingredientItem1.item.title == ingredientItem2.item.title && ingredientItem2.item.title == ingredientItem3.item.title
    && ingredientItem1.item.rarity == ingredientItem2.item.rarity && ingredientItem2.item.rarity == ingredientItem3.item.rarity)
    {
      // Three items with the same title and the same rarity always get the higher rarity, so their
      // result is fixed.
      remainder = 1;
    }

    return (GetRarityFromPoints(floor), GetRarityFromPoints(ceiling), remainder);
  }

  /// <summary>
  /// Maps points 1 to 7 to rarities. Both 6 and 7 mean mythic, so an average above 6.5 still has a
  /// valid ceiling. Anything out of range falls back to "normal".
  /// </summary>
  public string GetRarityFromPoints(int points)
  {
    switch (points)
    {
      case 1: return "normal";
      case 2: return "good";
      case 3: return "rare";
      case 4: return "epic";
      case 5: return "legendary";
      case 6: return "mythic";
      case 7: return "mythic";
      default: return "normal";
    }
  }

  /// <summary>
  /// Sells the held item if it is unlocked. With nothing held, the cursor is toggled between sell
  /// mode and normal.
  /// </summary>
  public void SellButton()
  {
    if (_selectedItem.item != null)
    {
      if (_selectedItem.item.locked)
      {
        // A held locked item ends the call without toggling the cursor.
        return;
      }

      if (SellItem(_selectedItem.item))
      {
        // Calling UpdateItem without arguments follows a successful sale, emptying the held slot.
        _selectedItem.UpdateItem();
        return;
      }
    }

    if (!IsSellingCursor())
    {
      CursorManager.Instance.SetSellCursor();
    }
    else
    {
      CursorManager.Instance.SetNormalCursor();
    }
  }

  /// <summary>
  /// Adds the sell value to gold and removes the item from player and storage items wherever it is
  /// found. Returns false for null or locked items.
  /// </summary>
  public bool SellItem(Item item)
  {
    if (item != null)
    {
      if (!item.locked)
      {
        SoundManager.Instance.PlaySound("sell");
        MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(item));
        if (MainManager.Instance.playerItems.Contains(item))
        {
          MainManager.Instance.playerItems.Remove(item);
        }
        if (MainManager.Instance.storageItems.Contains(item))
        {
          MainManager.Instance.storageItems.Remove(item);
        }
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Disassembles the held item straight from inventory. With nothing held, the cursor is toggled
  /// between disassemble mode and normal. Unlike SellButton, holding an item never toggles the
  /// cursor.
  /// </summary>
  public void DisassembleButton()
  {
    if (_selectedItem.item != null)
    {
      if (_selectedItem.item.locked)
      {
        return;
      }
      // A null drop list means the item cannot be disassembled, so it stays held and a message is
      // shown.
      if (DisassembleItem(_selectedItem.item) == null)
      {
        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
        return;
      }
      SoundManager.Instance.PlaySound("anvil");
      MainManager.Instance.playerItems.Remove(_selectedItem.item);
      _selectedItem.UpdateItem();
    }
    else
    {
      if (!IsDisassemblingCursor())
      {
        CursorManager.Instance.SetDisassembleCursor();
      }
      else
      {
        CursorManager.Instance.SetNormalCursor();
      }
    }
  }

  public void DisassembleAll()
  {
    uIInventoryStorage.DisassembleAll();
  }

  /// <summary>
  /// Places the item into the first empty ingredient slot, in order 1, 2, 3. It refuses while
  /// another item is held or when all slots are full.
  /// </summary>
  public bool SetItemAsIngredient(Item item)
  {
    if (_selectedItem.item != null)
    {
      return false;
    }

    if (ingredientItem1.item == null)
    {
      return ingredientItem1.PlaceItem(item);
    }
    if (ingredientItem2.item == null)
    {
      return ingredientItem2.PlaceItem(item);
    }
    if (ingredientItem3.item == null)
    {
      return ingredientItem3.PlaceItem(item);
    }

    return false;
  }

  /// <summary>
  /// Unlocks ACH_FORGE_GOOD with points set by the rarity, from good = 1 up to mythic = 5. Normal
  /// and unknown rarities keep the default of 1.
  /// </summary>
  public void CheckAchievement(string rarity)
  {
    int points = 1;
    switch (rarity)
    {
      case "good":
        points = 1;
        break;
      case "rare":
        points = 2;
        break;
      case "epic":
        points = 3;
        break;
      case "legendary":
        points = 4;
        break;
      case "mythic":
        points = 5;
        break;
    }
    MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_FORGE_GOOD, points);
  }

  /// <summary>
  /// Quick-swap from inventory: moves the caller's item into a free ingredient slot and clears the
  /// caller. Once all three slots are full, focus moves to the hammer button. It always returns
  /// null.
  /// </summary>
  public Selectable DoBestQuickSwapTarget(UIItemStorage caller)
  {
    if ((!IngredientFull) && SetItemAsIngredient(caller.item))
    {
      caller.UpdateItem();
    }
    if (IngredientFull)
    {
      hammerButton.Select();
    }
    return null;
  }

  /// <summary>
  /// Quick-swap back from a forge slot: tries to put the item into inventory storage and only
  /// clears the caller on success. The slot it landed in is returned in slot.
  /// </summary>
  public bool DoBestQuickSwapTarget(UIItemForge caller, out bool isLastItem, out UIItemStorage slot)
  {
    bool success = uIInventoryStorage.AddNewItem(caller.item, out slot);
    // The count is taken before the caller is cleared, so a value of 1 or less means this was the
    // last ingredient. The anvil slot is not counted.
    isLastItem = (NumIngredients <= 1);
    if (success == false)
    {
      return false;
    }
    caller.UpdateItem();
    return true;
  }

  /// <summary>
  /// Runs only under the gamepad scheme and acts when the UI cancel action is released on player 0.
  /// </summary>
  private void CheckControllerInput()
  {
    if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
    {
      return;
    }
    if (RewiredHelper.CheckActionUp(ReInput.players.GetPlayer(0),
                              (int)KeyboardControlAction.UI_Cancel,
                              ref _cancelUp))
    {
      TryCancelControllerAction();
    }
  }

  public void AddItemToInventory(Item item)
  {
    uIInventoryStorage.AddNewItem(item);
  }


  /// <summary>
  /// Handles cancel in three stages. A held item goes back to its stored position, or to a new
  /// storage slot. Otherwise, forge slots are emptied back into inventory. With nothing to undo,
  /// the current context is closed. Returns true when something was put back.
  /// </summary>
  public bool TryCancelControllerAction()
  {

    if (_selectedItem.item != null)
    {
      // Just unselect: Put back item
      Item selected = _selectedItem.item;
      // The held slot is cleared first; the item then returns to its previous inventory position.
      _selectedItem.UpdateItem();
      selected.ReturnToPreviousPosition();
      if (!uIInventoryStorage.TryUpdateSlot(selected.InventoryPosition, selected))
      {
        // Store position not free anymore, add it to a new free slot in storage
        uIInventoryStorage.AddNewItem(selected);
      }
      return true;
    }

    // Get items from input slots back into inventory.
    bool selectStorageItemInstance = false;
    bool anvilOccupied = (anvilItem.item != null);
    bool anyIngredientOccupied = (HasAnyIngredient);
    if (anyIngredientOccupied)
    {
      // After emptying a full ingredient set, focus jumps to inventory; a partial set keeps the
      // current focus.
      selectStorageItemInstance = IngredientFull;
      ingredientItem1.UpdateItem(null);
      ingredientItem2.UpdateItem(null);
      ingredientItem3.UpdateItem(null);
    }
    if (anvilOccupied)
    {
      selectStorageItemInstance = true;
      anvilItem.UpdateItem(null);
    }
    // The focus target is the first free storage slot, because the moved items are placed by the
    // reload below.
    if (selectStorageItemInstance)
    {
      // Not just unselect: Select first (of above tried-to-move) free Inventory slot.
      UIItemStorage firstFree = uIInventoryStorage.GetFirstFreeSlot();
      if (firstFree != null)
      {
        Selectable selectable = firstFree.GetComponentInParent<Selectable>();
        if (selectable != null)
        {
          selectable.Select();
        }
      }
    }
    // If changes have been made: Reload the whole inventory to get proper visual order of instances.
    if (anyIngredientOccupied || anvilOccupied)
    {
      // The inventory is reloaded, which also draws the items just taken from the forge slots in
      // their proper order.
      uIInventoryStorage.LoadItemsFromInventory();
      return true;
    }
    // Regular close.
    if (NavigationLayer.CurrentLayer == _navigationLayer)
    {
      // The forge context is closed only when its navigation layer is the current one.
      IconGemClose.TryCloseCurrentContext(gameObject);
    }
    return false;
  }

  /// <summary>
  /// True when at least one ingredient slot is filled.
  /// </summary>
  private bool HasAnyIngredient
  {
    get {
      return (ingredientItem1.item != null
           || ingredientItem2.item != null
           || ingredientItem3.item != null);
    }
  }

  private bool IngredientFull
  {
    get {
      return (ingredientItem1.item != null
           && ingredientItem2.item != null
           && ingredientItem3.item != null);
    }
  }

  private int NumIngredients
  {
    get {
      int count = 0;
      count += (ingredientItem1.item == null) ? 0 : 1;
      count += (ingredientItem2.item == null) ? 0 : 1;
      count += (ingredientItem3.item == null) ? 0 : 1;
      return count;
    }
  }
}
