/*
 * Builds and shows an item tooltip as TextMeshPro rich text, with a title, type and growth line,
 * set info, a section chosen by item kind, stat modifiers, a price and input hints. Awake caches
 * localized strings and ability sprites, then hides the object. GenerateTooltip fills both text
 * fields, sets the two icon images and shows the object. It also saves its arguments in the _last
 * fields, so that Update can rebuild the same tooltip when the details key is pressed or released.
 * Whether details show is decided on each rebuild from a player setting or from the held key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipItem : FindableBaseTooltip
{
    /// <summary>
    /// Filled once in Awake, so GenerateTooltip can use plain lookups. Because Dictionary.Add
    /// throws on a duplicate key, each key may be added only once.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    public GameObject borderObject;
    public Image iconImage1;
    public Image iconImage2;
    private TMP_Text _tooltipText;
    private TMP_Text _tooltipTitle;
    /// <summary>
    /// These three maps go from an ability key to a sprite and are filled in Awake from the
    /// DwarfDatabase index tables. GenerateTooltip indexes them directly, so any ultimate or
    /// passive key shown must be present in them.
    /// </summary>
    private Dictionary<string, Sprite> _basicSprites = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> _ultimateSprites = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> _passiveSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Holds whether the details key was down in the previous frame, so Update can rebuild only
    /// when the key goes down or comes up.
    /// </summary>
    private bool _detailsKeyPressed = false;
    
    // Store state for re-rendering
    private Item _lastItem;
    private bool _lastShowUpgrade;
    private bool _lastShowClickInfo;
    private int _lastSetCount;
    private bool _lastShowUnequipInfo;
    private float _lastDropChance;
    private int _lastShopTier;
    /// <summary>
    /// -1 means no buy price, so the tooltip shows the sell value. Any value of 0 or more switches
    /// it to a buy price.
    /// </summary>
    private int _lastPrice = -1;
  
    protected override void Awake()
    {
        base.Awake();
        // Both text fields are looked up by child name under borderObject. GenerateTooltip writes
        // into them, so Awake must run before it.
        _tooltipText = borderObject.transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = borderObject.transform.Find("TooltipTitle").GetComponent<TMP_Text>();
      
        // Add items to localization dictionary for faster lookups
        _localizedStrings.Add("sell for", Localize("Battle Preparation", "sell for"));
        _localizedStrings.Add("buy for", Localize("Battle Preparation", "buy for"));
        _localizedStrings.Add("requires growth", Localize("Battle Preparation", "requires growth"));
        _localizedStrings.Add("damage", Localize("Battle Preparation", "damage"));
        _localizedStrings.Add("no ultimate", Localize("Battle Preparation", "no ultimate"));
        _localizedStrings.Add("ultimate", Localize("Battle Preparation", "ultimate"));
        _localizedStrings.Add("passive", Localize("Battle Preparation", "passive"));
        _localizedStrings.Add("bucket description", Localize("Battle Preparation", "bucket description"));
        
        _localizedStrings.Add("Block Chance", Localize("Classes and Stats", "blockChance"));
        _localizedStrings.Add("Attack Speed", Localize("Classes and Stats", "attackSpeed"));
        _localizedStrings.Add("Damage Type", Localize("Classes and Stats", "Damage Type"));
        
        _localizedStrings.Add("LOCK_ITEM_INFO", Localize("Battle Preparation", "LOCK_ITEM_INFO"));
        _localizedStrings.Add("SEND_TO_STORAGE_INFO", Localize("Battle Preparation", "SEND_TO_STORAGE_INFO"));
        _localizedStrings.Add("PLACE_ITEM_AS_INGREDIENT_INFO", Localize("Battle Preparation", "PLACE_ITEM_AS_INGREDIENT_INFO"));
        _localizedStrings.Add("DROP_CHANCE", Localize("Battle Preparation", "DROP_CHANCE"));
        _localizedStrings.Add("HOLD_KEY_FOR_DETAILS_INFO", Localize("Battle Preparation", "HOLD_KEY_FOR_DETAILS_INFO"));
        _localizedStrings.Add("CHAMPION", Localize("Battle Preparation", "CHAMPION"));
        _localizedStrings.Add("SHOP_TIER", Localize("Battle Preparation", "shop tier"));
        _localizedStrings.Add("VICTORIES", Localize("Battle Preparation", "battles won"));
        _localizedStrings.Add("CONSUMABLE_INFO", Localize("Battle Preparation", "CONSUMABLE_INFO"));
        _localizedStrings.Add("GROWTH_ON_LEVEL_UP", Localize("Battle Preparation", "GROWTH_ON_LEVEL_UP"));
        
        // The unequip hint is chosen once, from the control scheme active at Awake, and is not
        // looked up again if the scheme changes later.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedStrings.Add("UNEQUIP_ITEM_INFO", Localize("Switch", "UNEQUIP_ITEM_INFO"));
        }
        else
        {
            _localizedStrings.Add("UNEQUIP_ITEM_INFO", Localize("Battle Preparation", "UNEQUIP_ITEM_INFO"));
        }


      
        _localizedStrings.Add("WeaponDamage", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "WeaponDamage"));
        _localizedStrings.Add("Stamina", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Stamina"));
        _localizedStrings.Add("Strength", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
        _localizedStrings.Add("DamageMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "DamageMultiplier"));
        _localizedStrings.Add("HealMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "HealMultiplier"));
      
      
        // Each DwarfDatabase index table maps a key to a position in the array of sprites loaded
        // from that folder. An index past the end of the loaded array throws here.
        var basicSprites = Resources.LoadAll<Sprite>("abilities/icons_abilities_basic");
        foreach (var spriteIndex in DwarfDatabase.BasicAttackSpriteIndex)
        {
            _basicSprites.Add(spriteIndex.Key, basicSprites[spriteIndex.Value]);
        }
        var ultimateSprites =
            Resources.LoadAll<Sprite>("abilities/icons_abilities_ultimate");
        foreach (var spriteIndex in DwarfDatabase.UltimateSpriteIndex)
        {
            _ultimateSprites.Add(spriteIndex.Key, ultimateSprites[spriteIndex.Value]);
        }
        var passiveSprites = Resources.LoadAll<Sprite>("abilities/icons_abilities_passive");
        foreach (var spriteIndex in DwarfDatabase.PassiveSpriteIndex)
        {
            _passiveSprites.Add(spriteIndex.Key, passiveSprites[spriteIndex.Value]);
        }
      
        // turn off by default
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Calls GenerateTooltip with only the price set, so the footer reads "buy for" instead of the
    /// sell value. A price of 0 still counts as a buy price and shows "buy for: 0".
    /// </summary>
    public void GenerateBuyTooltip(Item item, int price)
    {
        GenerateTooltip(item, false, false, 0, false, 0, 0, price);
    }
    /// <summary>
    /// Each call rebuilds both text fields from scratch and shows the object. The content is chosen
    /// by checks in a fixed order: first a positive AttackMin marks a weapon, then the type text is
    /// checked for Shield, Artifact and Consumable, then any special stats, then the Bucket title,
    /// and otherwise a plain list of stats.
    /// </summary>
    public void GenerateTooltip(Item item, bool showUpgrade = false, bool showClickInfo = false, int setCount = 0,
        bool showUnequipInfo = false, float dropChance = 0f, int shopTier = 0, int price = -1)
    {
        // Store state for re-rendering
        _lastItem = item;
        _lastShowUpgrade = showUpgrade;
        _lastShowClickInfo = showClickInfo;
        _lastSetCount = setCount;
        _lastShowUnequipInfo = showUnequipInfo;
        _lastDropChance = dropChance;
        _lastShopTier = shopTier;
        _lastPrice = price;
        
        // Details are on if the saved setting is "on" or if the configured key is held at the
        // moment of the call. Update relies on the second part when it rebuilds on press and
        // release.
        var showDetails = SaveDataManager.Instance.playerSettings.showItemDetails == "on" ||
                          Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);
        
        string details = "<line-height=85%>";
        int minDamage = 0, maxDamage = 0, speed = 0;
        // If the item has no positive AttackMana stat, the mana cost shown next to an ultimate
        // defaults to 100.
        int manaCost = 100;
        // The icons and the title margin are reset on every call. Only the weapon, shield and
        // passive branches set them again, so an item of another kind shows no icons left over
        // from the previous tooltip.
        iconImage1.color = Color.clear;
        iconImage2.color = Color.clear;
        _tooltipTitle.margin = new Vector4(0, 0, 0, 0);

        Dictionary<MainStat, int> upgradeDiff = null;
        if (showUpgrade)
        {
            // When showUpgrade is true, this dictionary is indexed by every positive non-attack
            // stat key, and the weapon branch also indexes it by AttackMin and AttackMax. Those
            // keys must therefore be in the result.
            upgradeDiff= ItemHelpers.Instance.GetUpgradeChanges(item);
        }
        
        // Item.Stats - Increases Dwarf Stats
        if (item.stats.Count > 0)
        {
            // Only stats with a positive value are considered. Stats whose name contains "Attack"
            // are not listed; the matching else-if branches store them for the weapon section
            // instead. For example, AttackSpeed 125 ends up as speed and is later shown as "1.25".
            foreach (var stat in item.stats)
            {
                if (stat.Value > 0)
                {
                    // All Stats but AttackMin or AttackMax
                    if (!stat.Key.ToString().Contains("Attack"))
                    {
                        details += Localize("Classes and Stats", stat.Key.ToString());
                        details += ":<indent=140>" + stat.Value + "</indent>";
                        if (showUpgrade && upgradeDiff[stat.Key] > 0)
                        {
                            details += "<indent=220><color=green>+" + upgradeDiff[stat.Key] + "</color></indent>";
                        } 
                        details += "\n";
                    }
                    else if (stat.Key.ToString().Contains("AttackMin"))
                        minDamage = stat.Value;
                    else if (stat.Key.ToString().Contains("AttackMax"))
                        maxDamage = stat.Value;
                    else if (stat.Key.ToString().Contains("AttackSpeed"))
                        speed = stat.Value;
                    else if (stat.Key.ToString().Contains("AttackMana"))
                        manaCost = stat.Value;
                }
            }

            details += "</line-height>";
        }

        // The sell value is the default footer. A price of 0 or more replaces it with the buy
        // line.
        string sellings = "<align=right><color=yellow>" + _localizedStrings["sell for"] + ": " + UIHelpers.NumberToDisplayString(ItemHelpers.Instance.GetItemSellValue(item)) + "</color>";
        if (price >= 0)
        {
            sellings = "<align=right><color=yellow>" + _localizedStrings["buy for"] + ": " + UIHelpers.NumberToDisplayString(price) + "</color>";
        }
        string setinfo = "";

        var type = Localize("Items", item.type);
        var rarity = Localize("Items", item.rarity);
        
        // Drop chance takes priority over shop tier, and either one replaces the rarity line under
        // the title. With the "0.0%" format, 0.125 shows as "12.5%". A negative shopTier is a
        // victory count, so -3 shows as 3.
        if (dropChance > 0)
        {
            rarity = _localizedStrings["DROP_CHANCE"] + ": " + dropChance.ToString("0.0%");
        }
        else if (shopTier != 0)
        {
            if (shopTier < 0)
            {
                rarity = _localizedStrings["VICTORIES"] + ": " + (-1 * shopTier);
            }
            else
            {
                rarity = _localizedStrings["SHOP_TIER"] + ": " + shopTier;
            }
        }
        
        var profession = Localize("Classes and Stats", item.profession.ToString());
        var (canUse, jobreq) = ItemHelpers.Instance.GetProfessionRequirementsDisplay(item);
        // If there is a growth requirement, it is put in front of the type line: green if the item
        // can be used, red if not.
        if (jobreq != "")
        {
            type = "<size=80%>" + (canUse ? "<color=green>" : "<color=red>") +
                   _localizedStrings["requires growth"] + ": </color>" + jobreq + "</size>\n" + type;
        }
      
        
        var title = "";
        // Artifacts and consumables take their title from the Artifacts table and never show a
        // forge level. Other items get " +N" added, so forgeLevel 2 gives "Title +2".
        bool isArtifactOrConsumable = item.type.Contains("Artifact") || item.type.Contains("Consumable");
        if (isArtifactOrConsumable)
        {
            title = Localize("Artifacts", item.title);
        }
        else
        {
            title = Localize("Items", item.title);
            if (item.forgeLevel > 0)
            {
                title += " +" + item.forgeLevel;
            }
        }
        
        var ultimateName = Localize("Ultimates and Passives", item.ultimate);
        // The title and the rarity or drop line are both tinted with the rarity colour taken from
        // item.rarity, even when that line shows a drop chance or a shop tier.
        var titlestring = "<color=" + ItemHelpers.Instance.GetRarityColorHex(item.rarity)  + "><line-height=90%><b>{0}</b>\n<size=80%>{1}</size></color>";
        _tooltipTitle.text = string.Format(titlestring, title, rarity);
        
        if (ItemHelpers.Instance.IsChampionItem(item))
        {
            setinfo = UIHelpers.goldColorString + "<line-height=90%><b>" + _localizedStrings["CHAMPION"] + "</b>\n";
            setinfo += string.Format("{0} - {1}", type, profession) + "</line-height></color>";
        }
        else
        {
            setinfo = string.Format("{0} - {1}", type, profession);
        }
        
        // Basic explanation
        if (showDetails && ItemHelpers.Instance.IsWeapon(item))
        {
            // Column 1 of BasicAttackInfo for the item type is used here for the auto-attack
            // details. The weapon branch uses the same value as the key for the basic attack icon.
            var damageType = DwarfDatabase.BasicAttackInfo[item.type][1];
            setinfo += DwarfHelpers.Instance.CreateAutoAttackDetails(damageType);
        }
        
        var (set, setSize) = ItemHelpers.Instance.GetSetForItem(item);
        if (set != "")
        {
            // The set counts as applied only when the equipped count equals setSize exactly. The grey
            // colour is used otherwise, including when setCount is 0.
            bool setIsApplied = setCount == setSize;
            if (setIsApplied) {
                setinfo += "\n<size=80%><color=#00ffffff>";
            }
            else {
                setinfo += "\n<size=80%><color=#b0b0b0ff>";
            }
            // With a count, the set reads "(2/4)"; with a count of 0 it reads "(4)".
            if (setCount > 0)
            {
                setinfo += Localize("Items", set) + " (" + setCount + "/" + setSize + ")";
            }
            else
            {
                setinfo += Localize("Items", set) + " (" + setSize + ")";
            }
            if (showDetails || setIsApplied)
            {
                setinfo += ": " + Localize("Items", set + " description");
            }
            setinfo += "</color></size>";
        }
        setinfo += "<line-height=135%>\n";
        
        // A weapon is recognized by a positive AttackMin, not by its type text. An item with a
        // positive AttackMin therefore takes this branch even if it is a shield or an artifact.
        if (minDamage > 0)
        {
            // Weapon
            var damage = _localizedStrings["damage"] + ":<indent=140>"+ minDamage + " - " + maxDamage + "</indent>";
            if (showUpgrade)
            {
                damage += "<indent=220><color=green>+" + upgradeDiff[MainStat.AttackMin] + " - +" + upgradeDiff[MainStat.AttackMax] + "</color></indent>";
            }
            var damageType = Localize("Classes and Stats", item.damageType.ToString());
            string damageTypeMessage =
                _localizedStrings["Damage Type"] + ":<indent=140>" + damageType + "</indent>";
            
            var weaponSpeed = _localizedStrings["Attack Speed"] + ":<indent=140>" + ((float)speed / 100).ToString("0.00") + "</indent>";
            var ultimateNameString = _localizedStrings["no ultimate"];
            iconImage2.color = Color.white;
            // The ultimate icon is set before the "None" check, so _ultimateSprites must contain a
            // "None" key. If the item has passives, the loop below then replaces this sprite with
            // the sprite of the last passive.
            iconImage2.sprite = _ultimateSprites[item.ultimate];
            if (item.ultimate != "None")
            {
                ultimateNameString = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimateName + " (" + manaCost + ")</color>";
                if (showDetails)
                {
                    ultimateNameString += "</line-height>" +
                                          DwarfHelpers.Instance.CreateUltimateDetails(item.ultimate) +
                                          "<line-height=135%>";
                }
            } else if (item.specialStats.Count > 0)
            {
                string passives = _localizedStrings["passive"] + ": ";
                string passiveDetails = "";
                if (showDetails)
                {
                    // When details are shown, the passive detail text is wrapped in a line-height
                    // reset and a return to 135%, the same way as the ultimate details above.
                    passiveDetails = "</line-height>";
                }
                int i = 0;
                foreach (var specialStat in item.specialStats)
                {
                    if (i != 0) passives += ", ";
                    passives += Localize("Ultimates and Passives", specialStat.Key);
                    if (showDetails)
                    {
                        passiveDetails += DwarfHelpers.Instance.CreatePassiveDetails(specialStat);
                    }

                    i++;
                    iconImage2.color = Color.white;
                    iconImage2.sprite = _passiveSprites[specialStat.Key];
                }
                if (showDetails)
                {
                    passives += passiveDetails + "<line-height=135%>";
                }
                ultimateNameString = "<color=#00ffffff>" + passives + "</color>";
            }
            
            string damageSource = DwarfDatabase.BasicAttackInfo[item.type][1];
            iconImage1.color = Color.white;
            iconImage1.sprite = _basicSprites[damageSource];
            // The side margins leave room for the two icons placed beside the title.
            _tooltipTitle.margin = new Vector4(37, 0, 37, 0);
            
            setinfo += string.Format("{0}\n<align=left></line-height><line-height=85%>{1}\n{2}\n<line-height=120%>{3}\n</line-height>{4}<line-height=35%>\n</line-height>", ultimateNameString, damage, damageTypeMessage,
                weaponSpeed, details);
        }
        else if (item.type.Contains("Shield"))
        {
            var ultimateNameString = _localizedStrings["no ultimate"];
            if (item.ultimate != "None")
            {
                ultimateNameString = _localizedStrings["ultimate"] + ": " + ultimateName  + " (" + manaCost + ")";
                if (showDetails)
                {
                    ultimateNameString += "</line-height>" +
                                          DwarfHelpers.Instance.CreateUltimateDetails(item.ultimate) +
                                          "<line-height=135%>";
                }
            }
            
            // A shield must have a "blockChance" special stat, because it is read here by direct
            // indexing.
            string blockStat = _localizedStrings["Block Chance"] + ":<indent=140>" + item.specialStats["blockChance"] +
                               "%</indent>";
            
            iconImage2.color = Color.white;
            iconImage2.sprite = _ultimateSprites[item.ultimate];

            _tooltipTitle.margin = new Vector4(37, 0, 37, 0);

            

            setinfo += string.Format("<color=#ff00ffff>{0}</color>\n<align=left>{1}</line-height><line-height=120%>\n</line-height>{2}<line-height=35%>\n</line-height>",
                ultimateNameString, blockStat, details);
        }
        else if (item.type.Contains("Artifact"))
        {
            setinfo += string.Format("</line-height><align=left>{0}\n\n", LocalizeArtifactDescription(item));
            
            bool hasDetails = false;
            // These three titles skip the growth-on-level-up block. They still count as having
            // details, so the stat block below gets no extra leading newline.
            if (item.title == "Dice of Fate" || item.title == "Mana Manipulator" || item.title == "Arkenstone")
            {
                hasDetails = true;
            }
            else
            {
                Dictionary<string, int> growthBoosts = new Dictionary<string, int>();
                // For each attribute, the special stat key is "lvlUp" followed by its short name
                // from AttributesToShort. Growth values are shown under the full attribute name.
                foreach (var attribute in DwarfDatabase.AttributesToShort)
                {
                    if (item.specialStats.ContainsKey("lvlUp" + attribute.Value))
                    {
                        growthBoosts[attribute.Key.ToString()] = item.specialStats["lvlUp" + attribute.Value];
                    }
                }
                if (growthBoosts.Count > 0)
                {
                    setinfo += _localizedStrings["GROWTH_ON_LEVEL_UP"] + "\n" + UIHelpers.growthColorString + "<indent=20>";
                    bool first = true;
                    foreach (var growthBoost in growthBoosts)
                    {
                        if (!first)
                        {
                            setinfo += ", ";
                        }
                        var growthStat = Localize("Classes and Stats", growthBoost.Key.ToString());
                        setinfo += string.Format(            "{0}: +{1}",  growthStat, growthBoost.Value);
                        first = false;
                    }
                    setinfo += "</indent>\n";
                }
            }
            if (item.stats.Count > 0)
            {
                // hasDetails ensures that only one blank line separates the description block from
                // the stat lines that follow.
                if (!hasDetails)
                {
                    setinfo += "\n";
                }
                setinfo += "<color=green>";
                hasDetails = true;
                foreach (var stat in item.stats)
                {
                    if (stat.Value > 0)
                    {
                        setinfo += Localize("Classes and Stats", stat.Key.ToString());
                        setinfo += ":<indent=140>" + stat.Value + "</indent>";
                        setinfo += "\n";
                    }

                }
                setinfo += "</color>";
            }
            if (item.statModifiers.Count > 0)
            {
                {
                    if (!hasDetails)
                    {
                        setinfo += "\n";
                    }

                    setinfo += "<color=green>";
                    foreach (var modifier in item.statModifiers)
                    {
                        // battleEssence modifiers and values of 0 or less are skipped. Only
                        // damageIncrease gets a percent sign.
                        if (!modifier.Key.ToString().Contains("battleEssence") && modifier.Value > 0) {
                            setinfo += Localize("Classes and Stats", modifier.Key.ToString());
                            if (modifier.Key.ToString().Contains("damageIncrease"))
                            {
                                setinfo += ":<indent=140>" + modifier.Value + "%</indent>";
                            }
                            else
                            {
                                setinfo += ":<indent=140>" + modifier.Value + "</indent>";
                            }


                            setinfo += "\n";
                        }

                    }

                    setinfo += "</color>";
                }
            }
        }
        else if(item.type.Contains("Consumable"))
        {
            // A consumable shows only its description, which comes from the Artifacts table under
            // "<title> description".
            setinfo += string.Format("</line-height><align=left>{0}\n\n", Localize("Artifacts", item.title + " description"));
        }
        else if (item.specialStats.Count > 0)
        {
            string passives = "";
            string passiveDetails = "";
            if (showDetails)
            {
                passiveDetails = "</line-height>";
            }

            // For items that are not weapons, every special stat is treated as a passive. The icon
            // ends up showing the sprite of the last passive in the loop.
            foreach (var specialStat in item.specialStats)
            {
                if (passives != "") passives += ", ";
                passives += Localize("Ultimates and Passives", specialStat.Key);
                if (showDetails)
                {
                    passiveDetails += DwarfHelpers.Instance.CreatePassiveDetails(specialStat);
                }

                
                iconImage2.color = Color.white;
                iconImage2.sprite = _passiveSprites[specialStat.Key];
                _tooltipTitle.margin = new Vector4(37, 0, 37, 0);
            }
            // This closing tag matches the cyan colour opened in the format string below. It is
            // added before the detail text, so the details are not tinted.
            passives += "</color>";
            if (showDetails)
            {
                passives += passiveDetails + "<line-height=135%>";
            }
            setinfo += string.Format("<color=#00ffffff>" + _localizedStrings["passive"] + ": {0}\n</line-height><align=left>{1}<line-height=35%>\n</line-height>", passives, details);
        }
        else if (item.title == "Bucket")
        {
            string bubbleDescription = _localizedStrings["bucket description"];

            setinfo += string.Format(      "</line-height>{0}\n\n",     bubbleDescription);
        }
        else
        {
            setinfo += string.Format(                  "</line-height><align=left>{0}<line-height=35%>\n</line-height>",      details);
        }


        
        // Artifacts already list their modifiers in their own branch, so this block covers every
        // other item kind. The modifiers are sorted by key to keep the order stable, and they are
        // tinted with the rarity colour.
        if (!item.type.Contains("Artifact") && item.statModifiers.Count > 0)
        {
            setinfo += "<line-height=85%><color=" + ItemHelpers.Instance.GetRarityColorHex(item.rarity) + ">";
            // Item.StatModifiers - boosts to ability stats
            foreach (var modifier in item.statModifiers.OrderBy(pair => pair.Key))
            {
                string modifierKey = modifier.Key.ToString();
                setinfo += Localize("Classes and Stats", modifierKey);
            
                //adds a percent % symbol
                if (modifierKey.Contains("critChance") || modifierKey.Contains("critDamage") || modifierKey.Contains("ailmentChance"))
                {
                    setinfo += ":<indent=140>" + modifier.Value + "%</indent>\n";
                }
                else
                {
                    setinfo += ":<indent=140>" + modifier.Value + "</indent>\n";
                }
                
            }
            if (item.mythicModifiers.Count > 0)
            {
                setinfo += "<line-height=20%>\n</line-height><align=center>";
                foreach (var mythicModifier in item.mythicModifiers)
                {
                    // The localized "<key>Forge" entry is used as a format string, and the
                    // modifier value is put into it.
                    setinfo += string.Format(
                        Localize("Classes and Stats", mythicModifier.Key.ToString() + "Forge"),
                        mythicModifier.Value.ToString());
                }

                setinfo += "</align>";
            }

            setinfo += "</color></line-height>\n";
        }
        

        // The price line always comes after all item content and before the input hints.
        setinfo += sellings;
        AddMouseHelperText(ref setinfo, showDetails, isArtifactOrConsumable, showClickInfo, showUnequipInfo, item);
        _tooltipText.text = setinfo;
        
        // turn on
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Adds hint lines to the end of the tooltip text. It adds nothing unless
    /// MainManager.ShowStandaloneTooltip is set.
    /// </summary>
    private void AddMouseHelperText(ref string tooltip, bool showDetails, bool isArtifactOrConsumable, bool showClickInfo, bool showUnequipInfo, Item item)
    {
        if (!MainManager.ShowStandaloneTooltip)
        {
            return;
        }
        
        // how to show details
        if (!showDetails && !isArtifactOrConsumable)
        {
            tooltip += "\n<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["HOLD_KEY_FOR_DETAILS_INFO"], 
                "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"].ToString() + "</color>");
            
            tooltip += "</color></size>";
        }
        else if (item.type.Contains("Consumable"))
        {
            tooltip += "\n<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["CONSUMABLE_INFO"];

            tooltip += "</color></size>";
        }
        
        // click info
        if (showClickInfo && !showDetails)
        {
            tooltip += "\n<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["LOCK_ITEM_INFO"], "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["LockKey"].ToString() + "</color>");
            if (SaveDataManager.Instance.globalData.unlockedHalls.Contains("storage"))
                tooltip +=     "\n" + string.Format(_localizedStrings["SEND_TO_STORAGE_INFO"], "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"].ToString() + "</color>");
            if (ForgeManager.Instance != null)
                tooltip +=     "\n" + string.Format(_localizedStrings["PLACE_ITEM_AS_INGREDIENT_INFO"], "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["PlaceForgeKey"].ToString() + "</color>");

            tooltip += "</color></size>";
        }

        // unequip info
        if (showUnequipInfo)
        {
            tooltip += "\n<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["UNEQUIP_ITEM_INFO"];
        }
    }
    
    private string Localize(string table, string key)
    {
        return LocalizationManager.Instance.GetLocalizedString(table, key);
    }
    
    /// <summary>
    /// Fills the localized artifact description with values taken from the item's special stats.
    /// The first token of item.description is skipped. Each later space-separated token that names
    /// a special stat adds that stat's value in order, so "a critChance healPower" with only
    /// critChance = 10 gives the arguments [10] for {0}.
    /// </summary>
    private string LocalizeArtifactDescription(Item artifact)
    {
        string description = Localize("Artifacts", artifact.title + " description");
        string[] descriptionValues = artifact.description.Split(' ');
        List<object> toReplace = new List<object>();
        for (int i = 1; i < descriptionValues.Length; i++)
        {
            if (artifact.specialStats.TryGetValue(descriptionValues[i], out int value))
            {
                toReplace.Add(value);
            }
        }
    
        // If the template refers to more placeholders than values were found, string.Format throws
        // FormatException, and the template is returned without any values filled in.
        try
        {
            return string.Format(description, toReplace.ToArray());
        }
        catch (FormatException)
        {
            return description;
        }
    }
    
    /// <summary>
    /// Checks the details key every frame while the tooltip is active, and rebuilds the tooltip
    /// with the saved arguments on the first frame the key is held and on the frame it is released.
    /// </summary>
    void Update()
    {
        if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]))
        {
            if (!_detailsKeyPressed)
            {
                // Entered only on the first frame the key is held. The tooltip is rebuilt once per
                // press, not every frame. The stored price is passed, so a tooltip opened through
                // GenerateBuyTooltip keeps showing the buy price when it re-renders.
                GenerateTooltip(_lastItem, _lastShowUpgrade, _lastShowClickInfo, _lastSetCount, _lastShowUnequipInfo, _lastDropChance, _lastShopTier, _lastPrice);
            }
            _detailsKeyPressed = true;
        }
        else if (_detailsKeyPressed)
        {
            // Rebuilds once on release so the details disappear. Like the press branch, this
            // re-render keeps any buy price.
            GenerateTooltip(_lastItem, _lastShowUpgrade, _lastShowClickInfo, _lastSetCount, _lastShowUnequipInfo, _lastDropChance, _lastShopTier, _lastPrice);
            _detailsKeyPressed = false;
        }
    }
}
