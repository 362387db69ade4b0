/*
 * Builds the auto-attack panel for one dwarf: the basic-attack icon and label, the target-type
 * symbol, attack speed, and a description with hoverable tag links. Awake caches localized stat
 * names and the sprite maps. UpdatePanel maps the dwarf's weapon to a basic attack through
 * DwarfDatabase.BasicAttackInfo and then calls UpdateAbilityDescriptionText. That method fills the
 * description placeholders and appends GenerateTagString's link markup, recording each tag's
 * tooltip text in _localizedTagInfo. Update hit-tests the mouse against those links every frame
 * and drives tooltipInfo. ToggleFormulas re-runs UpdatePanel on the stored dwarf, so UpdatePanel
 * must have been called first.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelAutoAttack : MonoBehaviour
{
    /// <summary>
    /// Maps a basic attack name to its icon. The "Attack Speed" key is also read here for the
    /// attack-speed symbol.
    /// </summary>
    private Dictionary<string, Sprite> _basicSprites = new Dictionary<string, Sprite>();
    public SymbolAbility symbolAbility;
    public SymbolAbility symbolAttackSpeed;
    public SymbolTarget symbolTarget;
    /// <summary>
    /// Maps a target type name to its indicator icon. The keys must match the first entry of each
    /// BasicAttackInfo value.
    /// </summary>
    private Dictionary<string, Sprite> _targetSprites = new Dictionary<string, Sprite>();
    
    public TMP_Text textAbilityDescription;
    /// <summary>
    /// Of these cached names, this class reads only "Wisdom", "Strength", "Intelligence" and
    /// "tags".
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    
    /// <summary>
    /// Index of the TMP link currently under the mouse, or -1 when none is under it.
    /// </summary>
    private int _currentLink = -1;
    [HideInInspector]
    public TooltipInfo tooltipInfo;
    /// <summary>
    /// Maps a tag name to its full localized description. It is rebuilt on every GenerateTagString
    /// call and looked up by link ID in Update.
    /// </summary>
    private Dictionary<string, string> _localizedTagInfo = new Dictionary<string, string>();
    
    private bool _showFormulas = false;
    
    private Dwarf _dwarf;

    private Canvas _canvas;
    private Camera _camera;

    void Awake()
    {
        _localizedStrings.Add("WeaponDamage", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "WeaponDamage"));
        _localizedStrings.Add("Stamina", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Stamina"));
        _localizedStrings.Add("Strength", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
        _localizedStrings.Add("DamageMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "DamageMultiplier"));
        _localizedStrings.Add("HealMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "HealMultiplier"));
        _localizedStrings.Add("tags", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "tags"));
        
        // Each sprite is taken by the array position given in BasicAttackSpriteIndex.
        // Dictionary.Add throws on a repeated key, so this setup assumes Awake runs once per
        // instance.
        var basicAbilitySprits = Resources.LoadAll<Sprite>("abilities/icons_abilities_basic");
        
        foreach (var kvp in DwarfDatabase.BasicAttackSpriteIndex)
        {
            _basicSprites.Add(kvp.Key, basicAbilitySprits[kvp.Value]);
        }

        // Target indicators are bound to names by fixed position in the loaded array, so the array
        // must contain at least as many sprites as are named here.
        var targetSprites = Resources.LoadAll<Sprite>("abilities/target_indicator");
        
        _targetSprites.Add("Frontline", targetSprites[0]);
        _targetSprites.Add("Frontline AoE", targetSprites[1]);
        _targetSprites.Add("Backline", targetSprites[2]);
        _targetSprites.Add("Backline AoE", targetSprites[3]);
        _targetSprites.Add("Multiple", targetSprites[4]);
        _targetSprites.Add("Single", targetSprites[5]);
        _targetSprites.Add("None", targetSprites[6]);
        _targetSprites.Add("Self", targetSprites[7]);
        _targetSprites.Add("Heal Single", targetSprites[8]);
        _targetSprites.Add("Heal Multiple", targetSprites[9]);
        _targetSprites.Add("Heal All", targetSprites[10]);

        _canvas = GetComponentInParent<Canvas>();
        _camera = _canvas.worldCamera;
    }
    
    /// <summary>
    /// Flips formula visibility and rebuilds the panel with the dwarf stored by the last
    /// UpdatePanel call.
    /// </summary>
    public void ToggleFormulas()
    {
        _showFormulas = !_showFormulas;
        UpdatePanel(_dwarf);
    }
    
    public void UpdatePanel(Dwarf dwarf)
    {
        _dwarf = dwarf;
        Profession profession = dwarf.GetProfession();
        // Three weapon types are substituted for the database lookup only. A Paladin always uses
        // "Holy Hammer (1H)". A shield counts as "Fists". "Fists" with HasWisdomOverPower counts
        // as "Holy Staff (2H)".
        bool isTwoHandedStaff = false;

        string weapon = dwarf.GetWeaponType();
        if (profession == Profession.Paladin)
        {
            weapon =  "Holy Hammer (1H)";
        }
        else if (weapon == "Shield")
        {
            weapon = "Fists";
        }
        else if (weapon == "Fists" && DwarfHelpers.Instance.HasWisdomOverPower(dwarf))
        {
            weapon = "Holy Staff (2H)";
            isTwoHandedStaff = true;
        }

        // Each BasicAttackInfo entry holds the target type key at index 0 and the basic attack
        // name at index 1.
        string targetType = DwarfDatabase.BasicAttackInfo[weapon][0];
        symbolTarget.UpdateSymbol(_targetSprites[targetType], targetType);
        
        string basicAttack = DwarfDatabase.BasicAttackInfo[weapon][1];

        // The weapon is restored for the label. A Paladin shows its real weapon type, and the
        // staff case shows "Fists". A shield-only dwarf keeps the "Fists" label.
        if (profession == Profession.Paladin)
        {
            weapon = dwarf.GetWeaponType();
        }
        if (isTwoHandedStaff)
        {
            weapon = "Fists";
        }
        
        // The label is a half-size weapon name with a colon, then the attack name on its own line.
        string abilityLabel = "<size=50%>" + LocalizationManager.Instance.GetLocalizedString("Items", weapon) + ":</size>\n" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", basicAttack);

        symbolAbility.UpdateSymbol(_basicSprites[basicAttack], abilityLabel);

        Dictionary<MainStat, int> mainStats = DwarfHelpers.Instance.GetTotalStats(dwarf);
        Dictionary<SecondaryStat, float> secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, mainStats);

        // Attack speed is stored scaled by 100, so 125 is shown as "1.25".
        string attackSpeedText = (secondaryStats[SecondaryStat.attackSpeed] / 100f).ToString("0.00");
        
        symbolAttackSpeed.UpdateSymbol(_basicSprites["Attack Speed"], attackSpeedText);
        
        UpdateAbilityDescriptionText(dwarf, basicAttack, mainStats, secondaryStats);
    }

    private void UpdateAbilityDescriptionText(Dwarf dwarf, string abilityString,
        Dictionary<MainStat, int> mainStats,
        Dictionary<SecondaryStat, float> secondaryStats)
    {
        string desc = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", abilityString + " description");

        List<int> damageList = DwarfHelpers.Instance.GetBaseAttack(dwarf, mainStats, secondaryStats);

        Dictionary<ClanHelpers.Formation, int> formations;
        // Player dwarfs use the default formation set, and any other dwarf uses
        // GetFormations(true).
        if (MainManager.Instance.playerDwarfs.Contains(_dwarf))
        {
            formations = ClanHelpers.GetFormations();
        }
        else
        {
            formations = ClanHelpers.GetFormations(true);
        }
        
        List<string> damageStrings = new List<string>();
        
        if (abilityString == "Rally")
        {
            // Rally replaces the base attack numbers with one rounded percentage. For example, a
            // rally value of 0.153 becomes 15.
            var rallyValue = Mathf.RoundToInt(100f * DwarfHelpers.Instance.GetRallyValue(dwarf, mainStats, secondaryStats));

            damageList.Clear();
            damageList.Add(rallyValue);
            
            // The first placeholder is always filled, so damageStrings holds at least one entry
            // before the extra cases below.
            damageStrings.Add(DwarfHelpers.Instance.GetLocalizedDamageAndFormulaAutoAttack(damageList, abilityString, _showFormulas));
        }
        else
        {
            damageStrings.Add(DwarfHelpers.Instance.GetLocalizedDamageAndFormulaAutoAttack(damageList, abilityString, _showFormulas));
        }

        if (abilityString == "Redemption")
        {
            // The heal is Wisdom scaled by healIncrease percent and truncated. With Wisdom 40 and
            // healIncrease 25, 40 × 1.25 gives 50.
            int healValue = (int)(mainStats[MainStat.Wisdom] * (1f + secondaryStats[SecondaryStat.healIncrease] / 100f));
            string healFormula = " [" + _localizedStrings["Wisdom"] + "]";
            
            if (!_showFormulas)
            {
                healFormula = "";
            }

            // The value is blue, and the formula is nested inside in gold. The formula part is
            // empty when formulas are hidden.
            string healText = "<color=#40c4ffff>" + healValue + "<color=#fadd8cff>" + healFormula + "</color></color>";
            
            damageStrings.Add(healText);
        }
        
        if (abilityString == "Judge")
        {
            int healValue = (int)(mainStats[MainStat.Wisdom] * (1f + secondaryStats[SecondaryStat.healIncrease] / 100f));
            string healFormula = " [" + _localizedStrings["Wisdom"] + "]";
            if (!_showFormulas)
            {
                healFormula = "";
            }
            // Judge damage is (Wisdom + Strength) scaled by damageIncrease percent. With 30 + 20
            // and 10%, 50 × 1.1 gives 55. Damage is added before heal, which fixes placeholder
            // order {1} then {2}.
            int damageValue = (int)((mainStats[MainStat.Wisdom] + mainStats[MainStat.Strength]) * (1f + secondaryStats[SecondaryStat.damageIncrease] / 100f));
            string damageFormula = " [" + _localizedStrings["Strength"] + " + " + _localizedStrings["Wisdom"] + "]";
            if (!_showFormulas)
            {
                damageFormula = "";
            }
            
            string damageText = "<color=#40c4ffff>" + damageValue + "<color=#fadd8cff>" + damageFormula + "</color></color>";
            string healText = "<color=#40c4ffff>" + healValue + "<color=#fadd8cff>" + healFormula + "</color></color>";
            
            damageStrings.Add(damageText);
            damageStrings.Add(healText);
        }
        else if (abilityString == "Cull")
        {
            // Cull damage is Intelligence alone scaled by damageIncrease. With 60 and 0%, it stays
            // 60.
            int damageValue = (int)(mainStats[MainStat.Intelligence] * (1f + secondaryStats[SecondaryStat.damageIncrease] / 100f));
            string damageFormula = " [" + _localizedStrings["Intelligence"] + "]";
            if (!_showFormulas)
            {
                damageFormula = "";
            }
            
            string damageText = "<color=#40c4ffff>" + damageValue + "<color=#fadd8cff>" + damageFormula + "</color></color>";
            
            damageStrings.Add(damageText);
        }
        
        string descString = "";
        // Only one to three placeholders are filled. Any other count shows the unformatted
        // localized description.
        switch (damageStrings.Count)
        {
            case 1:
                descString += string.Format(desc, damageStrings[0]);
                break;
            case 2:
                descString += string.Format(desc, damageStrings[0], damageStrings[1]);
                break;
            case 3:
                descString += string.Format(desc, damageStrings[0], damageStrings[1], damageStrings[2]);
                break;
            default:
                descString += desc;
                break;
        }

        textAbilityDescription.text = descString;
        
        string tagString = GenerateTagString(abilityString, mainStats, secondaryStats, formations);

        if (tagString != "")
        {
            // Tags follow after a blank gap drawn at reduced line height, and only when at least
            // one tag was produced.
            textAbilityDescription.text += "<line-height=60%>\n\n</line-height>" + tagString;
        }
    }
    
    private string GenerateTagString(string abilityString, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats, Dictionary<ClanHelpers.Formation, int> formations)
    {
        // An attack name that does not parse as a BasicAttack value, or one with no tag entry,
        // produces no tag line at all.
        if (!Enum.TryParse(abilityString, out BasicAttack basicAttack)) 
        {
            return "";
        }
        
        if (!DwarfDatabase.BasicAttackTags.ContainsKey(basicAttack))
        {
            return "";
        }

        string tagString = UIHelpers.formulaColorString + _localizedStrings["tags"] + ": ";

        List<string> tags = new List<string>();

        // A Utility tag suppresses every status-effect, formation and equipment tag added below,
        // leaving only the attack's own tags.
        bool addStatus = true;
        
        foreach (var tag in DwarfDatabase.BasicAttackTags[basicAttack])
        {
            var s = tag.ToString();
            // Tags are kept unique because _localizedTagInfo.Add below throws on a repeated key,
            // and the comma test compares names against the last tag.
            if (!tags.Contains(s))
            {
                tags.Add(s);
            }
            
            if (tag == AbilityTag.Utility)
            {
                addStatus = false;
            }
        }
        
        if (addStatus)
        {
            foreach (string s in DwarfHelpers.Instance.GetGeneralStatusEffects(_dwarf, mainStats, secondaryStats, true))
            {
                if (!tags.Contains(s))
                {
                    tags.Add(s);
                }
            }
            
            // A Crusade formation adds the "Crusader" tag.
            if (formations.ContainsKey(ClanHelpers.Formation.Crusade))
            {
                if (!tags.Contains("Crusader"))
                {
                    tags.Add("Crusader");
                }
            }
            
            DwarfHelpers.Instance.AddSpecialStatusEffectsForBasicAttack(_dwarf, tags);
            DwarfHelpers.Instance.AddSpecialStatusEffects(_dwarf, tags, secondaryStats);
            
            // Equipment named "Tailpipe Shoulders" adds "Unblockable" for the Incendiary Shells
            // special stat and "Undodgeable" for the Subzero Shells special stat.
            if (_dwarf.items["Shoulders"] != null && _dwarf.items["Shoulders"].title == "Tailpipe Shoulders")
            {
                if (_dwarf.items["Shoulders"].specialStats.ContainsKey("Incendiary Shells"))
                {
                    if (!tags.Contains("Unblockable"))
                    {
                        tags.Add("Unblockable");
                    }
                }
                
                if (_dwarf.items["Shoulders"].specialStats.ContainsKey("Subzero Shells"))
                {
                    if (!tags.Contains("Undodgeable"))
                    {
                        tags.Add("Undodgeable");
                    }
                }
            }
        }

        _localizedTagInfo.Clear();
        foreach (var tagName in tags)
        {
            _localizedTagInfo.Add(tagName, DwarfHelpers.Instance.GenerateFullLocalizedTagString(tagName, mainStats, secondaryStats, formations));
            // The link ID is the raw tag name, so Update can use it directly as the key into
            // _localizedTagInfo.
            string linkOpen = "<link=\"" + tagName + "\">";
            tagString += "<u>" + linkOpen + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", tagName) + "</link></u>";
            
            // No comma follows the final tag. Comparing names works only because every name occurs
            // once.
            if (tagName != tags[tags.Count - 1])
            {
                tagString += ", ";
            }
        }

        tagString += "</color>";

        return tagString;
    }
    
    void Update()
    {
        TMP_Text pTextMeshPro = textAbilityDescription;

        // The link search runs only when the mouse is inside the text rect. Outside it, the index
        // is -1.
        var linkIndex = TMP_TextUtilities.IsIntersectingRectTransform(pTextMeshPro.rectTransform, Input.mousePosition, _camera)
            ? TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, _camera)
            : -1;

        // The tooltip is hidden when the mouse leaves the current link or moves onto a different
        // one.
        if (_currentLink != -1 && linkIndex != _currentLink)
        {
            tooltipInfo.gameObject.SetActive(false);
            _currentLink = -1;
        }
        
        // A tooltip is generated only when the hovered link changes, not on every frame while it
        // stays over one link.
        if (linkIndex != -1 && linkIndex != _currentLink)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            string id = linkInfo.GetLinkID();

            tooltipInfo.GenerateTagInfoTooltip(id, _localizedTagInfo[id]);
            _currentLink = linkIndex;
        }
    }
}
