/*
 * Drives one dwarf slot in the inventory and tavern screens: it shows a Dwarf's body sprites,
 * level text, experience bars, two artifacts and four equipment slots, and turns clicks, drags,
 * drops and gamepad buttons into equipping items, swapping dwarfs and buying levels with beer.
 * Every pointer path ends in OnPointerClick, which hands the item or dwarf held by the scene-wide
 * "SelectedItem" and "SelectedDwarf" holders to DoSwapLogic; after each change UpdateDwarf
 * rebuilds all visuals from the dwarf. Moved dwarfs are kept in step with MainManager's player and
 * tavern lists, and equipped or returned items with its player and storage item lists. Static
 * lists of enabled instances and their item slots are shared by all instances and kept current in
 * OnEnable and OnDisable. Awake must find the named scene objects and the findable tooltips before
 * any other method runs, because nearly every method reads them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Common.UI;

/// <summary>
/// A selectable slot that holds at most one Dwarf; slots that have both artifact widgets assigned
/// get the full panel treatment, and other slots only show the body sprites.
/// </summary>
public class UIDwarf : RewiredSelectable, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler
{
    /// <summary>
    /// BarExp is scaled on x to show progress toward the next level, and BarBattleExp is scaled to
    /// preview where the next battle's experience would reach.
    /// </summary>
    public GameObject BarExp;
    public GameObject BarExpSprite;
    public GameObject BarBackground;
    public GameObject BarBattleExp;
    public GameObject BarBattleExpSprite;
    public GameObject BarExpBorder;

    /// <summary>
    /// Its sprite switches between the normal, veteran and imprinted art, its rect is resized from
    /// that sprite, and its color is dimmed on hover and greyed when empty.
    /// </summary>
    public Image dwarfSlotImage;
    public Image artifactImage1;
    public Image artifactImage2;

    /// <summary>
    /// Slot 1 shows WeaponOffhand, 2 Helmet, 3 Shoulders, and 4 WeaponMainhand, or the Shield when
    /// no main-hand weapon is equipped.
    /// </summary>
    public ItemSlotDisplay itemSlot1;
    public ItemSlotDisplay itemSlot2;
    public ItemSlotDisplay itemSlot3;
    public ItemSlotDisplay itemSlot4;

    public UiDwarfInfoButton UiDwarfInfoButton;

    /// <summary>
    /// Shared by all instances: the item slots of every enabled UIDwarf, each added at most once.
    /// </summary>
    private static List<Selectable> _itemSlotDisplaySelectables = new List<Selectable>();
    public static List<Selectable> ItemSlotDisplaySelectables => _itemSlotDisplaySelectables;
    /// <summary>
    /// Each enabled UIDwarf, added in OnEnable and removed in OnDisable.
    /// </summary>
    private static List<UIDwarf> _activeInstances = new List<UIDwarf>();
    public static List<UIDwarf> ActiveInstances => _activeInstances;
    /// <summary>
    /// Builds a new filtered list on every access, so callers get a snapshot of the slots that hold
    /// a dwarf.
    /// </summary>
    public static List<UIDwarf> InstancesWithDwarf
    {
        get
        {
            return _activeInstances.Where(ui => ui.dwarf != null).ToList();
        }
    }
    /// <summary>
    /// Reads _inventoryOwner without a check, so it needs InventoryOwner to be set; the left and
    /// right navigation methods check that before calling it.
    /// </summary>
    public List<UIDwarf> InventoryOwnerInstancesWithDwarf
    {
        get
        {
            return _inventoryOwner.uIDwarfs.Where(ui => ui.dwarf != null).ToList();
        }
    }

    [Space]
    public int id = -1;
    public Dwarf dwarf;
    public UIArtifact artifact1;
    public UIArtifact artifact2;
    public TMP_Text dwarfExpText;

    /// <summary>
    /// Decides which MainManager list a dwarf placed here belongs to, is passed to ClanManager on
    /// every change after init, and blocks moving the last player dwarf into a tavern slot.
    /// </summary>
    public bool isTavernSlot;

    [Space]
    public Sprite dwarfSlotNormalSprite;
    public Sprite dwarfSlotVeteranSprite;
    public Sprite barExpNormalSprite;
    public Sprite barExpVeteranSprite;

    [Space]
    public Sprite dwarfSlotNormalFrame;
    public Sprite dwarfSlotSpecialFrame;
    public Sprite barExpNormalFrame;
    public Sprite barExpVeteranFrame;
    public Image InfoButtonSelectFrame;
    public Sprite dwarfSlotImprintedSprite;

    /// <summary>
    /// Every Image under this object, captured once in Awake; UpdateDwarf makes all of them
    /// transparent for an empty slot or fills those whose names match a body part.
    /// </summary>
    Image[] spriteImages;

    /// <summary>
    /// The scene-wide holders of whatever the player is carrying; an item or dwarf found in them is
    /// the source of every swap.
    /// </summary>
    UIItem selectedItem;
    UIDwarf selectedDwarf;

    UIInventory _uIInventory;

    TooltipDwarf tooltip;
    TooltipInfo tooltipInfo;
    TooltipBaseStats tooltipBaseStats;
    [HideInInspector]
    bool initDone;

    GameObject detailsPopout;
    DetailsScript detailsScript;
    UIInventoryDwarf _uIInventoryDwarf;
    DwarfItemBodyAnimation _dwarfBodyAnimation;
    /// <summary>
    /// The panel that owns this slot; left and right navigation return null until it is set.
    /// </summary>
    UIInventoryDwarf _inventoryOwner;
    public UIInventoryDwarf InventoryOwner
    {
        get => _inventoryOwner;
        set
        {
            _inventoryOwner = value;
        }
    }

    [Space]
    public Animator tavernLevelUpEffect;

    /// <summary>
    /// Assigned only on full panels in Awake; SetSlotEmpty and the details and tooltip handlers
    /// recolor it.
    /// </summary>
    private Image _barExpBorderImage;
    /// <summary>
    /// Nothing in this class reassigns it, so pointer exit always resets the hover-dimmed slot to
    /// white.
    /// </summary>
    private Color _currentColor = Color.white;

    public UIDwarf SelectedDwarf => selectedDwarf;

    public int InventorySwapPosition { get => id; }
    public Dwarf SwapDwarfTarget { get => dwarf; }

    protected override void Awake()
    {
        // Selectable components also run in edit mode, where the scene lookups below are skipped.
        if (!Application.isPlaying) { return; }
        spriteImages = GetComponentsInChildren<Image>();
        // GameObject.Find only sees active objects, so "SelectedItem" and "SelectedDwarf" must be
        // active when this slot wakes.
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();
        selectedDwarf = GameObject.Find("SelectedDwarf").GetComponentInChildren<UIDwarf>();
        tooltip = FindableManager.Singleton.GetFindable<TooltipDwarf>();
        tooltipInfo = FindableManager.Singleton.GetFindable<TooltipInfo>();
        tooltipBaseStats = FindableManager.Singleton.GetFindable<TooltipBaseStats>();
        detailsScript = FindableManager.Singleton.GetFindable<DetailsScript>();
        detailsPopout = detailsScript.gameObject;
        _dwarfBodyAnimation = GetComponentInChildren<DwarfItemBodyAnimation>();

        // Only full panels wire the exp border and the unequip handlers; each handler returns the
        // item of one equipment slot.
        if (artifact1 != null && artifact2 != null)
        {
            _barExpBorderImage = BarExpBorder.GetComponent<Image>();
            itemSlot1.OnUnequipItem += new System.EventHandler(ReturnOffhandToInventory);
            itemSlot2.OnUnequipItem += new System.EventHandler(ReturnHelmetToInventory);
            itemSlot3.OnUnequipItem += new System.EventHandler(ReturnShouldersToInventory);
            itemSlot4.OnUnequipItem += new System.EventHandler(ReturnMainhandOrShieldToInventory);
        }

        // Runs before initDone is set, so it only resets visuals to the empty state.
        UpdateDwarf(null);

        // The inventory panel is optional; without it _uIInventory stays null and
        // ReturnItemToInventory does nothing.
        if (GameObject.Find("InventoryPanel") != null)
        {
            _uIInventory = GameObject.Find("InventoryPanel").GetComponent<UIInventory>();
        }

        // The character panel must exist; its details events drive the exp border color of every
        // slot.
        _uIInventoryDwarf = GameObject.Find("CharacterPanel").GetComponent<UIInventoryDwarf>();
        _uIInventoryDwarf.OnDetailsClicked += new System.EventHandler(DetailsClicked);
        _uIInventoryDwarf.OnDetailsClosed += new System.EventHandler(DetailsClosed);

        initDone = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AddSlotsToActiveSlots();
        // OnEnable can run many times over the object's life, so the Contains check keeps the
        // shared list free of duplicates.
        if (_activeInstances.Contains(this)) { return; }
        _activeInstances.Add(this);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveSlotsFromActiveSlotsList();
        if (!_activeInstances.Contains(this)) { return; }
        _activeInstances.Remove(this);
    }

    private void AddSlotsToActiveSlots()
    {
        void AddSlot(ItemSlotDisplay slot)
        {
            // Slots are matched by reference, so re-enabling the same UIDwarf adds nothing twice.
            if (_itemSlotDisplaySelectables.Contains(slot)) { return; }
            _itemSlotDisplaySelectables.Add(slot);
        }
        AddSlot(itemSlot1);
        AddSlot(itemSlot2);
        AddSlot(itemSlot3);
        AddSlot(itemSlot4);
    }
    private void RemoveSlotsFromActiveSlotsList()
    {
        void RemoveSlot(ItemSlotDisplay slot)
        {
            if (!_itemSlotDisplaySelectables.Contains(slot)) { return; }
            _itemSlotDisplaySelectables.Remove(slot);
        }
        RemoveSlot(itemSlot1);
        RemoveSlot(itemSlot2);
        RemoveSlot(itemSlot3);
        RemoveSlot(itemSlot4);
    }

    /// <summary>
    /// Stores the dwarf (null empties the slot) and rebuilds every visual from it; every swap,
    /// equip, unequip and beer level calls it after changing the dwarf.
    /// </summary>
    public void UpdateDwarf(Dwarf dwarf)
    {
        this.dwarf = dwarf;

        if (UiDwarfInfoButton != null)
        {
            UiDwarfInfoButton.interactable = dwarf != null;
        }

        if (initDone)
        {
            // Tells ClanManager which side changed, but only after Awake finished.
            ClanManager.Instance.PlayerDwarfChanged(isTavernSlot);
        }

        if (this.dwarf != null)
        {
            // Writes the slot position back into the dwarf so the dwarf records where it sits.
            this.dwarf.Position = id;
            _dwarfBodyAnimation.UpdateDwarfBody(dwarf);

            if (artifact1 != null && artifact2 != null)
            {
                // Runs on every refresh: with the full Golden Set the shield is upgraded unless it
                // is already "Golden Aegis", and without it any shield is downgraded, so equipping
                // or removing a set piece changes the shield on the next refresh.
                if (DwarfHelpers.Instance.GetItemSet(dwarf) == "Golden Set")
                {
                    if (this.dwarf.items["Shield"].title != "Golden Aegis")
                    {
                        this.dwarf.items["Shield"] = ItemHelpers.Instance.GoldenSetUpgrade(this.dwarf.items["Shield"]);
                    }
                }
                else
                {
                    if (this.dwarf.items["Shield"] != null)
                    {
                        this.dwarf.items["Shield"] = ItemHelpers.Instance.GoldenSetDowngrade(this.dwarf.items["Shield"]);
                    }
                }
                // Colors and exp bars are set before the tooltip so the tooltip is built from the
                // new state.
                UpdateVisuals();

                GenerateTooltip(false);

                //Update artifacts
                artifact1.UpdateItem(this.dwarf.items["Artifact1"]);
                artifact2.UpdateItem(this.dwarf.items["Artifact2"]);

                //Update Items
                itemSlot1.UpdateDisplay(this.dwarf.items["WeaponOffhand"], dwarf);
                itemSlot2.UpdateDisplay(this.dwarf.items["Helmet"], dwarf);
                itemSlot3.UpdateDisplay(this.dwarf.items["Shoulders"], dwarf);

                // The main-hand weapon takes slot 4 when present; the shield is shown only when
                // that hand is empty.
                if (this.dwarf.items["WeaponMainhand"] != null)
                {
                    itemSlot4.UpdateDisplay(this.dwarf.items["WeaponMainhand"], dwarf);
                }
                else
                {
                    itemSlot4.UpdateDisplay(this.dwarf.items["Shield"], dwarf);
                }

                //Veteran border and button frame
                if (dwarf.items.ContainsKey("Passive"))
                {
                    _barExpBorderImage.sprite = barExpVeteranSprite;
                    InfoButtonSelectFrame.sprite = barExpVeteranFrame;
                    if (dwarf.statsImprint != null)
                    {
                        dwarfSlotImage.sprite = dwarfSlotImprintedSprite;
                    }
                    else
                    {
                        dwarfSlotImage.sprite = dwarfSlotVeteranSprite;
                    }
                    _selectFrame.sprite = dwarfSlotSpecialFrame;
                }
                else
                {
                    _barExpBorderImage.sprite = barExpNormalSprite;
                    dwarfSlotImage.sprite = dwarfSlotNormalSprite;
                    _selectFrame.sprite = dwarfSlotNormalFrame;
                    InfoButtonSelectFrame.sprite = barExpNormalFrame;
                }

                // The slot is sized from the sprite's bounds times 100, so bounds of 1.2 by 0.8
                // give a 120 by 80 rect.
                float diagDwarfSlotWidth = dwarfSlotImage.sprite.bounds.size.x;
                float diagDwarfSlotHeight = dwarfSlotImage.sprite.bounds.size.y;
                dwarfSlotImage.rectTransform.sizeDelta = new Vector2(diagDwarfSlotWidth * 100, diagDwarfSlotHeight * 100);

                // The details popout is refreshed only when it is already open; ShowDetails opens
                // it.
                if (detailsPopout.activeInHierarchy)
                {
                    //Update details
                    detailsScript.UpdateDetails(dwarf);
                }
            }
        }
        else
        {
            // Artifacts are cleared only on full panels and not during Awake's first reset.
            if (initDone && artifact1 != null && artifact2 != null)
            {
                //Clear artifacts
                artifact1.UpdateItem(null);
                artifact2.UpdateItem(null);
            }
            // dwarfExpText is only present on slots that have the exp bar, border and item slots
            // that SetSlotEmpty touches.
            if (dwarfExpText != null)
            {
                SetSlotEmpty();
            }
        }

        //Update sprites
        foreach (Image spriteImage in spriteImages)
        {
            if (this.dwarf == null)
            {
                spriteImage.color = Color.clear;
            }
            else
            {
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

    /// <summary>
    /// Puts a full slot into its empty look: grey art, empty item slots, normal sprites, dark bar
    /// background, no text and both bars scaled to zero width.
    /// </summary>
    private void SetSlotEmpty()
    {
        //sprites
        dwarfSlotImage.color = Color.grey;
        artifactImage1.color = Color.grey;
        artifactImage2.color = Color.grey;

        //items
        itemSlot1.SetEmpty();
        itemSlot2.SetEmpty();
        itemSlot3.SetEmpty();
        itemSlot4.SetEmpty();

        _barExpBorderImage.sprite = barExpNormalSprite;
        dwarfSlotImage.sprite = dwarfSlotNormalSprite;

        float diagDwarfSlotWidth = dwarfSlotImage.sprite.bounds.size.x;
        float diagDwarfSlotHeight = dwarfSlotImage.sprite.bounds.size.y;
        dwarfSlotImage.rectTransform.sizeDelta = new Vector2(diagDwarfSlotWidth * 100, diagDwarfSlotHeight * 100);

        //text & exp bar
        BarBackground.GetComponent<Image>().color = new Color32(64, 64, 64, 255);
        dwarfExpText.text = "";
        // Scaling x to zero hides a bar while leaving it active.
        Vector3 barScale = BarExp.transform.localScale;
        barScale.x = 0;
        BarExp.transform.localScale = barScale;
        Vector3 barScaleBattle = BarBattleExp.transform.localScale;
        barScaleBattle.x = 0;
        BarBattleExp.transform.localScale = barScaleBattle;
    }

    /// <summary>
    /// Fills the level text and both exp bars. Example: exp 40, next level at 100, battle exp 70
    /// with multiplier 1 gives expFromBattle 70, which covers the 60 missing, so the bar turns
    /// yellow, the text orange, the battle bar gets min(1, 110/100) = 1 and the main bar 0.4.
    /// </summary>
    private void UpdateVisuals()
    {
        //sprites
        dwarfSlotImage.color = Color.white;
        artifactImage1.color = Color.white;
        artifactImage2.color = Color.white;

        //exp bar & text
        Vector3 barScale = BarExp.transform.localScale;
        Vector3 barScaleBattle = BarBattleExp.transform.localScale;

        Image expSprite = BarExpSprite.GetComponent<Image>();
        Image expBattleSprite = BarBattleExpSprite.GetComponent<Image>();

        float currentExp = (float)dwarf.exp;
        float nextExp = (float)dwarf.GetExpForNextLevel();
        // The battle experience is scaled by the dwarf's multiplier and rounded down, so 45 with
        // multiplier 1.5 gives 67.
        int expFromBattle = Mathf.FloorToInt(MainManager.Instance.GetNextBattleExp() * DwarfHelpers.Instance.GetExpMultiplier(dwarf));
        int missingExp = (int)nextExp - (int)currentExp;
        
        string text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "lvl") + " " + dwarf.level;

        // The battle preview and the level-up highlight only show once a battle has been chosen;
        // otherwise the battle bar is hidden.
        if (MainManager.Instance.battleChosen)
        {
            if (expFromBattle >= missingExp)
            {
                expSprite.color = Color.yellow;
                text = "<color=orange>" + text + "</color>";
                expBattleSprite.color = new Color32(255, 255, 170, 255);
            }
            else
            {
                expSprite.color = new Color32(0, 160, 255, 255);
                expBattleSprite.color = new Color32(170, 225, 255, 255);
            }
            barScaleBattle.x = Mathf.Min(1, 1f * (currentExp + expFromBattle) / nextExp);
            BarBattleExp.transform.localScale = barScaleBattle;
        }
        else
        {
            expSprite.color = new Color32(0, 160, 255, 255);
            barScaleBattle.x = 0;
            BarBattleExp.transform.localScale = barScaleBattle;
        }

        dwarfExpText.text = text;
        BarBackground.GetComponent<Image>().color = new Color32(192, 192, 192, 255);
        barScale.x = Mathf.Min(1, 1f * currentExp / nextExp);
        BarExp.transform.localScale = barScale;
    }

    /// <summary>
    /// Matches by the Image's ToString, which for a Unity object contains its GameObject name, so
    /// an image whose name contains "WeaponMainhand" also matches "Mainhand"; the later call in
    /// UpdateDwarf's list wins. A part with no sprite hides the image.
    /// </summary>
    private void CheckSprite(Image spriteImage, string name)
    {
        if (spriteImage.ToString().Contains(name))
        {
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

    /// <summary>
    /// Buys exactly one level: the cost is the experience still missing, so exp 30 of 100 costs 70
    /// beer, and 100 beer leaves 30. With too little beer it shows a message and changes nothing.
    /// </summary>
    private void GainBeerExp()
    {
        int currentExp = (int)dwarf.exp;
        int missingExp = dwarf.GetExpForNextLevel() - currentExp;
        int oldMissingExp = missingExp;

        if (MainManager.Instance.beerExp < missingExp)
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_BEER", gameObject);
            return;
        }
        MainManager.Instance.beerExp -= missingExp;

        Dictionary<string, double> statsBeforeExp = new Dictionary<string, double>();

        int levelsGained = dwarf.GainExpRetirement(oldMissingExp);
        // The dictionary only carries the number of level-ups for the stat growth calculation.
        statsBeforeExp.Add("levelUps", levelsGained);

        int statsGained = dwarf.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarf, statsBeforeExp));
        // Integer division: 7 stats over 2 levels gives 3, which unlocks the growth achievement.
        if (statsGained / levelsGained >= 3)
        {
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_GROWTH, 0);
        }
        UpdateDwarf(dwarf);
        SoundManager.Instance.PlaySound("burp", true, 0.6f, 1.1f);
        tavernLevelUpEffect.gameObject.SetActive(true);
        // Playing from normalized time 0 restarts the effect even when it is still running from
        // the last level.
        tavernLevelUpEffect.Play("tavern_level_up_effect", 0, 0);
    }

    /// <summary>
    /// Order matters: a touch long press is ignored, then tavern beer levels, then retirement with
    /// a sell cursor, and only then the swap logic with whatever the holders carry.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch && TouchController.Instance != null && TouchController.Instance.LongPressActive) { return; }
        
        if (dwarf != null)
        {
            if (TavernManager.Instance != null)
            {
                // A left click buys as many levels as the tavern's beer setting; a right click
                // always buys one. Each GainBeerExp call checks and charges the beer again for the
                // next level.
                int beerLevelGain = TavernManager.Instance.GetBeerExp();
                if (eventData.button == PointerEventData.InputButton.Right)
                {
                    beerLevelGain = 1;
                }
                if (beerLevelGain > 0)
                {
                    for (int i = 0; i < beerLevelGain; i++)
                    {
                        GainBeerExp();
                    }
                    GenerateTooltip(false);
                    return;
                }
            }
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (InventoryManager.Instance != null && InventoryManager.Instance.IsSellingCursor())
                {
                    InventoryManager.Instance.AskRetirement(dwarf, this);
                    return;
                }
                if (TavernManager.Instance != null && TavernManager.Instance.IsSellingCursor())
                {
                    TavernManager.Instance.AskRetirement(dwarf, this);
                    return;
                }
            }
        }

        // Clicking resets the cursor to normal unless the sell cursor is active.
        if (CursorManager.Instance != null && CursorManager.Instance.CurrentCursorType != CursorManager.CursorType.Sell)
        {
            CursorManager.Instance.SetNormalCursor();
        }
        DoSwapLogic(selectedItem.item, selectedItem, selectedDwarf.dwarf, selectedDwarf);
    }

    /// <summary>
    /// Only helmets and shoulders are locked to a profession; items for every profession, an empty
    /// slot or an empty hand always pass.
    /// </summary>
    bool CheckIfItemBelongsToProfession()
    {
        if (dwarf == null)
        {
            return true;
        }

        if (selectedItem.item == null)
        {
            return true;
        }

        if (selectedItem.item.profession != Profession.All)
        {
            if (selectedItem.item.type == "Shoulders" || selectedItem.item.type == "Helmet")
            {
                if (dwarf.GetProfession() != selectedItem.item.profession)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Each stat requirement of the held item must be met by the dwarf's stat growth; a requirement
    /// of 5 against a growth of 4 fails. An item with no requirements passes.
    /// </summary>
    bool CheckProfessionRequirements()
    {
        if (dwarf == null)
        {
            return true;
        }

        if (selectedItem.item == null)
        {
            return true;
        }

        Dictionary<MainStat, int> requirements = ItemHelpers.Instance.GetProfessionRequirements(selectedItem.item);
        if (requirements.Count == 0)
        {
            return true;
        }

        foreach (KeyValuePair<MainStat, int> item in requirements)
        {
            if (dwarf.statsGrowth[item.Key] < item.Value)
            {
                return false;
            }
        }

        return true;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (dwarf == null)
        {
            return;
        }

        // Outlines the held item in red while it hovers over a dwarf who cannot equip it;
        // OnPointerExit restores the rarity color.
        if ((!CheckProfessionRequirements() || !CheckIfItemBelongsToProfession()) && selectedItem.item != null)
        {
            selectedItem.gameObject.GetComponent<Image>().material.SetColor("_OutlineColor", Color.red);
        }

        // On touch, hovering during a drag shows the tooltip, and any other hover that is not a
        // long press just selects the slot, without dimming.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch && TouchController.Instance != null)
        {
            if (TouchController.Instance.DragActive)
            {
                GenerateTooltip(true);
                return;
            }
            else if (!TouchController.Instance.LongPressActive)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
                return;
            }
        }
        // Dims the slot by 0.25 in saturation and value, keeping alpha: white (s 0, v 1) becomes
        // grey with v 0.75.
        Color.RGBToHSV(dwarfSlotImage.color, out float h, out float s, out float v);
        v = Mathf.Clamp01(v - 0.25f);
        s = Mathf.Clamp01(s - 0.25f);
        Color glowColor = Color.HSVToRGB(h, s, v);
        glowColor.a = dwarfSlotImage.color.a;
        dwarfSlotImage.color = glowColor;

        GenerateTooltip(true);
    }

    /// <summary>
    /// The tavern tooltip is used whenever a TavernManager exists, and it ignores isRecruit.
    /// </summary>
    private void GenerateTooltip(bool display, bool isRecruit = false)
    {
        if (TavernManager.Instance != null)
        {
            tooltip.GenerateTooltipTavern(dwarf, display);
        }
        else
        {
            tooltip.GenerateTooltip(dwarf, isRecruit, display);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (dwarf == null)
        {
            return;
        }

        // Uses the same check as OnPointerEnter, so only an outline that was turned red is reset
        // to the item's rarity color.
        if ((!CheckProfessionRequirements() || !CheckIfItemBelongsToProfession()) && selectedItem.item != null)
        {
            selectedItem.gameObject.GetComponent<Image>().material.SetColor("_OutlineColor", ItemHelpers.Instance.GetRarityColor(selectedItem.item.rarity));
        }
        dwarfSlotImage.color = _currentColor;

        tooltip.gameObject.SetActive(false);
    }

    /// <summary>
    /// During the tutorial the popout opens only when the tutorial reports the "details" step as
    /// clicked.
    /// </summary>
    public void ShowDetails()
    {
        if (dwarf == null)
        {
            return;
        }
        if (MainManager.Instance.IsTutorial() && !TutorialManagerInventory.Instance.ButtonClicked("details"))
        {
            return;
        }
        detailsPopout.SetActive(true);
        detailsScript.UpdateDetails(dwarf);
    }

    /// <summary>
    /// Every slot receives the panel's details event; the slot showing the active dwarf turns its
    /// exp border black and all others turn white. Slots without exp text ignore it.
    /// </summary>
    public void DetailsClicked(object sender, System.EventArgs e)
    {
        if (dwarfExpText == null)
        {
            return;
        }

        if (detailsScript.IsActiveDwarf(dwarf))
        {
            _barExpBorderImage.color = Color.black;
        }
        else
        {
            _barExpBorderImage.color = Color.white;
        }
    }
    public void DetailsClosed(object sender, System.EventArgs e)
    {
        if (BarExpBorder != null)
        {
            _barExpBorderImage.color = Color.white;
        }
    }

    /// <summary>
    /// Not shown while the details popout is open, so it cannot override the black border set by
    /// DetailsClicked.
    /// </summary>
    public void ShowTooltipInfo()
    {
        if (dwarf == null)
        {
            return;
        }
        if (detailsPopout.activeSelf)
        {
            return;
        }

        //ExpHint
        tooltipInfo.GenerateExpTooltip(dwarf);

        _barExpBorderImage.color = Color.grey;

        SoundManager.Instance.PlayHoverSound();
    }

    public void CloseTooltipInfo()
    {
        tooltipInfo.gameObject.SetActive(false);

        // Keeps the details border color while the popout is open.
        if (!detailsPopout.activeSelf)
        {
            _barExpBorderImage.color = Color.white;
        }
    }

    /// <summary>
    /// Moves the placed dwarf into the list that matches this slot's kind. By the time this runs,
    /// the holder carries the dwarf that was displaced, and if the list it sits in holds more than
    /// 10 dwarfs, that dwarf is moved to the other list.
    /// </summary>
    void AdjustDwarfLocation(Dwarf adjustDwarf)
    {
        if (isTavernSlot && MainManager.Instance.playerDwarfs.Contains(adjustDwarf))
        {
            MainManager.Instance.tavernDwarfs.Add(adjustDwarf);
            MainManager.Instance.playerDwarfs.Remove(adjustDwarf);
        }
        else if (!isTavernSlot && MainManager.Instance.tavernDwarfs.Contains(adjustDwarf))
        {
            MainManager.Instance.playerDwarfs.Add(adjustDwarf);
            MainManager.Instance.tavernDwarfs.Remove(adjustDwarf);
        }

        if (selectedDwarf.dwarf != null)
        {
            if (MainManager.Instance.playerDwarfs.Count > 10 && MainManager.Instance.playerDwarfs.Contains(selectedDwarf.dwarf))
            {
                MainManager.Instance.tavernDwarfs.Add(selectedDwarf.dwarf);
                MainManager.Instance.playerDwarfs.Remove(selectedDwarf.dwarf);
            }
            if (MainManager.Instance.tavernDwarfs.Count > 10 && MainManager.Instance.tavernDwarfs.Contains(selectedDwarf.dwarf))
            {
                MainManager.Instance.playerDwarfs.Add(selectedDwarf.dwarf);
                MainManager.Instance.tavernDwarfs.Remove(selectedDwarf.dwarf);
            }
        }
    }

    /// <summary>
    /// Unequip handlers: after the return, gamepad focus moves forward from the offhand and helmet
    /// slots and backward from the shoulders and main-hand slots.
    /// </summary>
    public void ReturnOffhandToInventory(object sender, System.EventArgs e)
    {
        ReturnItemToInventory("WeaponOffhand");
        FindNextSelectable(true);
    }
    public void ReturnHelmetToInventory(object sender, System.EventArgs e)
    {
        ReturnItemToInventory("Helmet");
        FindNextSelectable(true);
    }
    public void ReturnShouldersToInventory(object sender, System.EventArgs e)
    {
        ReturnItemToInventory("Shoulders");
        FindNextSelectable(false);
    }
    /// <summary>
    /// Slot 4 shows either the main-hand weapon or the shield, so the one present is returned.
    /// </summary>
    public void ReturnMainhandOrShieldToInventory(object sender, System.EventArgs e)
    {
        if (dwarf == null)
        {
            return;
        }
        //WeaponMainHand is empty so Shield got equipped to Mainhand
        if (dwarf.items["WeaponMainhand"] != null)
        {
            // Removing a two-handed bow also returns Archer shoulders.
            if (dwarf.items["WeaponMainhand"].type.Contains("Bow (2H)") && dwarf.items["Shoulders"] != null && dwarf.items["Shoulders"].profession == Profession.Archer)
            {
                ReturnItemToInventory("Shoulders");
            }
            ReturnItemToInventory("WeaponMainhand");
        }
        else
        {
            if (dwarf.items["Shield"] != null)
            {
                // The shield loses its Golden Set upgrade before it goes back to the inventory.
                dwarf.items["Shield"] = ItemHelpers.Instance.GoldenSetDowngrade((dwarf.items["Shield"]));
            }
            ReturnItemToInventory("Shield");
        }
        FindNextSelectable(false);
    }

    /// <summary>
    /// The item leaves the dwarf only if the inventory accepts it; otherwise it stays equipped and
    /// nothing changes.
    /// </summary>
    public void ReturnItemToInventory(string itemSlot)
    {
        if (dwarf == null) { return; }

        if (dwarf.items[itemSlot] == null) { return; }

        if (_uIInventory == null) { return; }

        if (!_uIInventory.AddNewItem(dwarf.items[itemSlot]))
        {
            return;
        }
        MainManager.Instance.playerItems.Add(dwarf.items[itemSlot]);
        dwarf.items[itemSlot] = null;
        UpdateDwarf(dwarf);
    }

    /// <summary>
    /// A gamepad submit goes through the same path as a left mouse click.
    /// </summary>
    public override void SymbolClicked()
    {
        OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
    }

    /// <summary>
    /// Four cases: an occupied slot with a held item tries to equip it; an occupied slot with a
    /// held dwarf or an empty hand swaps or picks up; an empty slot with a held dwarf places it; an
    /// empty slot with an empty hand does nothing.
    /// </summary>
    void DoSwapLogic(Item selectedItem, UIItem itemSender, Dwarf selectedDwarf, UIDwarf dwarfSender)
    {
        if (dwarf != null)
        {
            if (selectedItem != null)
            {
                DoSwapLogicItem(selectedItem, itemSender);
            }
            else
            {
                DoSwapLogicDwarf(selectedDwarf, dwarfSender);
            }
        }
        else
        {
            if (selectedDwarf != null)
            {
                // The only player dwarf cannot be moved into a tavern slot unless it is already on
                // the tavern list.
                if (isTavernSlot && MainManager.Instance.playerDwarfs.Count == 1 && !MainManager.Instance.tavernDwarfs.Contains(selectedDwarf))
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_MOVE_LAST_DWARF", this.gameObject);
                    return;
                }
                // The dwarf is shown here first, then moved between lists, and only then is the
                // holder emptied, because AdjustDwarfLocation reads the holder.
                UpdateDwarf(selectedDwarf);
                AdjustDwarfLocation(selectedDwarf);
                dwarfSender.UpdateDwarf(null);

                if (MainManager.Instance.IsTutorial())
                {
                    TutorialManagerInventory.Instance.ButtonClicked("moved");
                }

                SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
            }
        }
    }
    
    /// <summary>
    /// GiveItem returns the items the dwarf had to take off. The first stays in the player's hand
    /// through the holder; any others go to the inventory, or to storage when the inventory refuses
    /// them. Each is stripped of its Golden Set upgrade and added to a list only if not already
    /// there.
    /// </summary>
    private void DoSwapLogicItem(Item selectedItem, UIItem itemSender)
    {
        if (!IsDropLegalTarget(selectedItem))
        {
            return;
        }

        List<Item> returnItems = GiveItemToDwarf(selectedItem);

        if (returnItems.Count == 0)
        {
            itemSender.UpdateItem(null);
        }
        else
        {
            returnItems[0] = ItemHelpers.Instance.GoldenSetDowngrade(returnItems[0]);
            itemSender.UpdateItem(returnItems[0]);
            if (!MainManager.Instance.playerItems.Contains(returnItems[0]))
            {
                MainManager.Instance.playerItems.Add(returnItems[0]);
            }
            if (returnItems.Count > 1)
            {
                for (int i = 1; i < returnItems.Count; i++)
                {
                    returnItems[i] = ItemHelpers.Instance.GoldenSetDowngrade(returnItems[i]);
                    if (_uIInventory.AddNewItem(returnItems[i], true))
                    {
                        if (!MainManager.Instance.playerItems.Contains(returnItems[i]))
                        {
                            MainManager.Instance.playerItems.Add(returnItems[i]);
                        }
                    }
                    else
                    {
                        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", this.gameObject);
                        if (!MainManager.Instance.storageItems.Contains(returnItems[i]))
                        {
                            MainManager.Instance.storageItems.Add(returnItems[i]);
                        }
                    }
                }
            }
        }

        UpdateDwarf(dwarf);
    }
    
    /// <summary>
    /// Artifacts are always accepted. Consumables are never equipped here: unless locked, the
    /// player is asked to use them. The profession checks read the held item from selectedItem
    /// rather than itemToDrop.
    /// </summary>
    public bool IsDropLegalTarget(Item itemToDrop)
    {
        if (itemToDrop == null)
        {
            return false;
        }
        if (itemToDrop.type == "Artifact")
        {
            return true;
        }
        if (itemToDrop.type == "Consumable")
        {
            if (itemToDrop.locked)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CONSUMABLE_LOCKED", gameObject);
                return false;
            }
            InventoryManager.Instance.AskConsumable(dwarf, this);
            return false;
        }

        if (!CheckIfItemBelongsToProfession())
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_WRONG_PROFESSION", gameObject);
            return false;
        }
        if (!CheckProfessionRequirements())
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_REQUIREMENTS_NOT_MET", gameObject);
            return false;
        }
        return true;
    }

    /// <summary>
    /// With nothing held the dwarf is picked up: it moves into the holder and this slot empties.
    /// </summary>
    private void DoSwapLogicDwarf(Dwarf selectedDwarf, UIDwarf dwarfSender)
    {
        if (selectedDwarf == null)
        {
            dwarfSender.UpdateDwarf(dwarf);
            UpdateDwarf(null);
            tooltip.gameObject.SetActive(false);

            if (MainManager.Instance.IsTutorial())
            {
                TutorialManagerInventory.Instance.ButtonClicked("pickup");
            }
        }
        else
        {
            InsertDwarf(selectedDwarf, dwarfSender);
        }
    }

    /// <summary>
    /// Swaps: the holder gets this slot's dwarf (or null) and this slot gets the held one. The
    /// dwarf is looked up by id in the player list first and then the tavern list, so the slot
    /// shows the instance the list holds.
    /// </summary>
    private void InsertDwarf(Dwarf selectedDwarf, UIDwarf dwarfSender)
    {
        if (selectedDwarf == null)
        {
            return;
        }
        if (isTavernSlot && MainManager.Instance.playerDwarfs.Count == 1 && !MainManager.Instance.tavernDwarfs.Contains(selectedDwarf))
        {
            return;
        }

        Dwarf tempDwarf;
        tempDwarf = MainManager.Instance.playerDwarfs.Find(dwarf => dwarf.id == selectedDwarf.id);
        // If neither list holds the id, tempDwarf stays null and this slot ends up empty.
        if (tempDwarf == null) { tempDwarf = MainManager.Instance.tavernDwarfs.Find(dwarf => dwarf.id == selectedDwarf.id); }
        

        if (dwarfSender != null)
        {
            dwarfSender.UpdateDwarf(dwarf);
        }
        UpdateDwarf(tempDwarf);

        AdjustDwarfLocation(tempDwarf);

        if (MainManager.Instance.IsTutorial())
        {
            TutorialManagerInventory.Instance.ButtonClicked("swapped");
        }
    }

    private List<Item> GiveItemToDwarf(Item itemToGive)
    {
        List<Item> returnItems = dwarf.GiveItem(itemToGive);
        // The given item leaves the player's list whether or not anything came back.
        MainManager.Instance.playerItems.Remove(itemToGive);
        if (MainManager.Instance.IsTutorial())
        {
            TutorialManagerInventory.Instance.ButtonClicked("equip");
        }
        else if (SaveDataManager.Instance.playerSettings.autosell == "on")
        {
            // With autosell on, returned items whose title contains "Recruit" are dropped from the
            // list and so are put nowhere by DoSwapLogicItem; the tutorial skips this.
            returnItems.RemoveAll(item => item.title.Contains("Recruit"));
        }

        return returnItems;
    }

    [Space()]
    private bool _retireDown = false;
    private bool _upgradeDown;
    private float _upgradeDownTime;
    private int _upgradeAmount;

    protected override void AdditionalButtonsToCheck(Player player)
    {
        // Buttons are only read while this slot is selected.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }

        // Retire logic
        if (Utility.RewiredHelper.CheckActionUp(player, Rewired_Actions.Submit, ref _retireDown))
        {
            if (InventoryManager.Instance != null)
            {
                InventoryManager.Instance.AskRetirement(dwarf, this);
            }
            if (TavernManager.Instance != null)
            {
                TavernManager.Instance.AskRetirement(dwarf, this);
            }
        }

        // Upgrade logic
        if (TavernManager.Instance != null)
        {
            // When cancel is released the ramp count resets and the tooltip is refreshed.
            if (Utility.RewiredHelper.CheckActionUp(player, Rewired_Actions.Cancel, ref _upgradeDown, PressBehaviour.Any, ref _upgradeDownTime, 0.2f, 0.8f))
            {
                _upgradeAmount = 0;
                GenerateTooltip(false);
            }
            TryRampingUpgradeDwarf();
        }

        // While cancel is held, a level is bought each time 0.5 s have passed since
        // _upgradeDownTime; moving the timestamp back 0.04 s makes the next level come 0.46 s
        // later, and from the tenth level on 0.499 s later.
        void TryRampingUpgradeDwarf()
        {
            if (_upgradeDown)
            {
                float now = Time.unscaledTime;
                if (now - _upgradeDownTime >= 0.5f)
                {
                    _upgradeDownTime = now - .04f;
                    _upgradeAmount++;
                    if (_upgradeAmount >= 10)
                    {
                        _upgradeDownTime = now - .001f;
                    }
                    GainBeerExp();
                }
                GenerateTooltip(false);
            }
        }
    }


    /// <summary>
    /// Left and right stay within the owning panel's slots.
    /// </summary>
    public override Selectable FindSelectableOnLeft()
    {
        if (_inventoryOwner == null) { return null; }

        return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.left, GetDwarfSelectables());
    }

    public override Selectable FindSelectableOnRight()
    {
        if (_inventoryOwner == null) { return null; }

        return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.right, GetDwarfSelectables());
    }

    /// <summary>
    /// The condition is true when an item is held or nothing is held, limiting moves to occupied
    /// slots; while a dwarf is carried, empty slots are included so it can be dropped there.
    /// </summary>
    private List<UIDwarf> GetDwarfSelectables()
    {
        bool condition = selectedItem.item != null || selectedItem.item == null && selectedDwarf.dwarf == null;
        return condition ? InventoryOwnerInstancesWithDwarf : _inventoryOwner.uIDwarfs;
    }

    /// <summary>
    /// Down goes to the next dwarf in the tavern. In the inventory, carrying a dwarf blocks it,
    /// carrying an item jumps to the inventory grid, and otherwise the first filled artifact or
    /// equipment slot is selected directly, with null returned so navigation does not move again.
    /// </summary>
    public override Selectable FindSelectableOnDown()
    {
        if (TavernManager.Instance != null)
        {
            return GetNextDwarfSelectable(Vector3.down);
        }

        if (selectedDwarf.dwarf != null) { return null; }

        if (selectedItem.item != null && InventoryManager.Instance != null)
        {
            return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.down, InventoryManager.Instance.UIInventory.InstantiatedSelectables);
        }

        if (CheckAndSelectIfFound(artifact1)) { return null; }
        if (CheckAndSelectIfFound(artifact2)) { return null; }

        if (CheckEquipmentSlots(true)) { return null; }

        if (InventoryManager.Instance != null)
        {
            return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.down, InventoryManager.Instance.UIInventory.InstantiatedSelectablesWithItem);
        }

        return base.FindSelectableOnDown();
    }

    /// <summary>
    /// Carrying a dwarf in the inventory blocks up; in the tavern, a dwarf found in the other list
    /// is taken before the item check.
    /// </summary>
    public override Selectable FindSelectableOnUp()
    {
        if (InventoryManager.Instance != null && selectedDwarf.dwarf != null)
        {
            return null;
        }

        if (TavernManager.Instance != null)
        {
            Selectable foundSelectable = GetNextDwarfSelectable(Vector3.up, false);
            if (foundSelectable != null)
            {
                return foundSelectable;
            }
        }

        if (selectedItem.item != null)
        {
            return null;
        }
        return base.FindSelectableOnUp();
    }

    /// <summary>
    /// While a dwarf is carried or this slot is empty, the search covers every slot of the other
    /// list; otherwise only its active slots, or nothing when the backup search is turned off, as
    /// FindSelectableOnUp does.
    /// </summary>
    private Selectable GetNextDwarfSelectable(Vector3 direction, bool searchForActiveAsBackup = true)
    {
        if (selectedDwarf.dwarf != null || dwarf == null)
        {
            List<UIDwarf> selectableList = TavernManager.Instance.GetOtherDwarfSelectableList(_inventoryOwner);
            return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * direction, selectableList);
        }
        else
        {
            if (!searchForActiveAsBackup) { return null; }
            List<UIDwarf> selectableList = TavernManager.Instance.GetOtherActiveDwarfSelectableList(_inventoryOwner);
            return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * direction, selectableList);
        }
        
    }

    /// <summary>
    /// With a gamepad, focus goes to the next filled equipment slot in the given direction, or back
    /// to this slot if none is filled.
    /// </summary>
    private void FindNextSelectable(bool forward)
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }

        if (CheckEquipmentSlots(forward))
        {
            return;
        }

        Select();
        return;
    }

    public bool CheckEquipmentSlots(bool forward)
    {
        if (forward)
        {
            if (CheckAndSelectIfFound(itemSlot1)) { return true; }
            if (CheckAndSelectIfFound(itemSlot2)) { return true; }
            if (CheckAndSelectIfFound(itemSlot3)) { return true; }
            if (CheckAndSelectIfFound(itemSlot4)) { return true; }
        }
        else
        {
            if (CheckAndSelectIfFound(itemSlot4)) { return true; }
            if (CheckAndSelectIfFound(itemSlot3)) { return true; }
            if (CheckAndSelectIfFound(itemSlot2)) { return true; }
            if (CheckAndSelectIfFound(itemSlot1)) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Selects the slot only when it holds an item; the bool tells the caller to stop searching.
    /// </summary>
    private bool CheckAndSelectIfFound(ItemSlotDisplay slot)
    {
        if (slot.Item != null)
        {
            slot.Select();
            return true;
        }
        return false;
    }

    private bool CheckAndSelectIfFound(UIArtifact slot)
    {
        if (slot.item != null)
        {
            slot.Select();
            return true;
        }
        return false;
    }

    public bool TrySelectArtifacts()
    {
        if (CheckAndSelectIfFound(artifact1)) { return true; }
        if (CheckAndSelectIfFound(artifact2)) { return true; }
        return false;
    }

    public override void SymbolLongPressed()
    {
        GenerateTooltip(true);
    }

    /// <summary>
    /// The event system only sends begin-drag, end-drag and drop to an object that has a drag
    /// handler, so this one exists but does nothing.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Starting a drag acts as a click, picking up this slot's dwarf; Dropped is reset so OnEndDrag
    /// can tell whether a drop target handled the release.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.CurrentCursorType = CursorManager.CursorType.Normal;
        }
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (TouchController.Instance.LongPressActive) { return; }
            TouchController.Instance.SetTouchType(TouchType.Drag);
        }
        if (TouchController.Instance != null)
        {
            TouchController.Instance.Dropped = false;
        }
        OnPointerClick(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch && !TouchController.Instance.DragActive) { return; }
        
        // When no drop was recorded and both holders are empty, an extra click runs before the
        // final one.
        if ((TouchController.Instance == null || !TouchController.Instance.Dropped) && selectedItem.item == null && selectedDwarf.dwarf == null)
        {
            OnPointerClick(eventData);
        }

        OnPointerClick(eventData);
    }

    /// <summary>
    /// On touch, a drop counts only during an active drag. Setting Dropped tells the source slot's
    /// OnEndDrag that a target took the release, and the click here places what is held.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (!TouchController.Instance.DragActive) { return; }
            TouchController.Instance.Dropped = true;
        }
        
        OnPointerClick(eventData);
    }
}
