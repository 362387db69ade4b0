/*
 * Fills a dwarf details panel with the dwarf's ultimate ability: its target type, icon and name,
 * maximum mana, time to fill mana, cast time, and a description with computed numbers and a list
 * of tags. Awake builds the localized label and sprite lookups once. UpdatePanel must run before
 * ToggleFormulas, because it stores the dwarf that later redraws reuse. UpdatePanel hands the
 * stats it computes to UpdateAbilityDescriptionText and then GenerateTagString. GenerateTagString
 * fills _localizedTagInfo, which Update reads each frame to show a tooltip for the tag link under
 * the pointer.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PanelUltimate : MonoBehaviour
{
    /// <summary>
    /// Maps an ability name to its icon, filled only from DwarfDatabase.UltimateSpriteIndex, so
    /// that index must also hold the "Mana", "Mana Regeneration" and "Cast Time" keys that
    /// UpdatePanel reads.
    /// </summary>
    private Dictionary<string, Sprite> _ultimateSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// Maps a target type name, the first UltimateInfo entry of an ability, to its indicator
    /// sprite.
    /// </summary>
    private Dictionary<string, Sprite> _targetSprites = new Dictionary<string, Sprite>();
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    public SymbolAbility symbolAbility;
    public SymbolAbility symbolMana;
    public SymbolAbility symbolManaRegeneration;
    public SymbolAbility symbolCastTime;
    public SymbolTarget symbolTarget;
    public TMP_Text textAbilityDescription;

    [HideInInspector] public TooltipInfo tooltipInfo;

    private bool _showFormulas;
    private Dwarf _dwarf;
    private Canvas _canvas;
    private Camera _camera;
    /// <summary>
    /// Index of the link whose tooltip is currently shown, or -1 when none is shown.
    /// </summary>
    private int _currentLink = -1;
    /// <summary>
    /// Maps a tag ID to its full tooltip text; GenerateTagString rebuilds it and Update looks it up
    /// by link ID.
    /// </summary>
    private Dictionary<string, string> _localizedTagInfo = new Dictionary<string, string>();

    private void Awake()
    {
        _localizedStrings.Add("WeaponDamage", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "WeaponDamage"));
        _localizedStrings.Add("Stamina", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Stamina"));
        _localizedStrings.Add("Strength", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
        _localizedStrings.Add("DamageMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "DamageMultiplier"));
        _localizedStrings.Add("HealMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "HealMultiplier"));

        _localizedStrings.Add("no ultimate description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate description"));
        _localizedStrings.Add("tags", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "tags"));

        var sprites = Resources.LoadAll<Sprite>("abilities/icons_abilities_ultimate");
        // Each entry gives a sprite index into the loaded sheet; an index outside the sheet throws
        // here.
        foreach (var pair in DwarfDatabase.UltimateSpriteIndex)
        {
            _ultimateSprites.Add(pair.Key, sprites[pair.Value]);
        }

        var sprites2 = Resources.LoadAll<Sprite>("abilities/target_indicator");
        // Target sprites are bound by position in the loaded sheet, so the sheet must hold at
        // least eleven sprites in exactly this order.
        _targetSprites.Add("Frontline", sprites2[0]);
        _targetSprites.Add("Frontline AoE", sprites2[1]);
        _targetSprites.Add("Backline", sprites2[2]);
        _targetSprites.Add("Backline AoE", sprites2[3]);
        _targetSprites.Add("Multiple", sprites2[4]);
        _targetSprites.Add("Single", sprites2[5]);
        _targetSprites.Add("None", sprites2[6]);
        _targetSprites.Add("Self", sprites2[7]);
        _targetSprites.Add("Heal Single", sprites2[8]);
        _targetSprites.Add("Heal Multiple", sprites2[9]);
        _targetSprites.Add("Heal All", sprites2[10]);

        _canvas = GetComponentInParent<Canvas>();
        // Update uses the canvas camera to hit-test the pointer against the description text.
        _camera = _canvas.worldCamera;
    }

    public void ToggleFormulas()
    {
        // Redraws with the stored dwarf, so the description switches between plain numbers and
        // numbers followed by bracketed stat formulas.
        _showFormulas = !_showFormulas;
        UpdatePanel(_dwarf);
    }

    public void UpdatePanel(Dwarf dwarf)
    {
        _dwarf = dwarf;
        string abilityString = _dwarf.getUltimate();

        // Target
        string target = DwarfDatabase.UltimateInfo[abilityString][0];

        // Entry 0 of the ability's UltimateInfo is the target type; the same string is the sprite
        // key here and the tooltip key prefix inside SymbolTarget.
        symbolTarget.UpdateSymbol(_targetSprites[target], target);

        // Ability
        string ultimateString = "<size=50%>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", "Ultimate") + ":</size>\n" +
            LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", abilityString);
        symbolAbility.UpdateSymbol(_ultimateSprites[abilityString], ultimateString);

        // Max Mana
        int maxMana = 0;
        // An ability named "None" shows 0 mana, which with positive regeneration also gives a fill
        // time of 0.00.
        if (abilityString != "None")
        {
            maxMana = _dwarf.getMaxMana();
        }
        symbolMana.UpdateSymbol(_ultimateSprites["Mana"], maxMana.ToString());

        // Mana Regeneration
        var mainStats = DwarfHelpers.Instance.GetTotalStats(dwarf, false, true);
        var secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, mainStats);

        float manaRegeneration = secondaryStats[SecondaryStat.manaRegen];
        // Fill time is maximum mana divided by mana regeneration; for example, 100 / 20 shows
        // "5.00".
        string reloadSpeedString = (maxMana / manaRegeneration).ToString("0.00");
        if (reloadSpeedString == "None")
        {
            reloadSpeedString = "0.00";
        }
        symbolManaRegeneration.UpdateSymbol(_ultimateSprites["Mana Regeneration"], reloadSpeedString);

        // Cast time
        var castCategory = DwarfDatabase.UltimateInfo[abilityString][1];
        float cast = 0;
        // Entry 1 picks the cast formula. Attack-speed casts use the reciprocal of attack speed
        // read as a percentage, so 125 gives 1 / 1.25 = 0.80. Wisdom casts use the helper's
        // modifier, and any other category shows 0.00.
        if (castCategory == "Attack Speed")
        {
            cast = 1 / (secondaryStats[SecondaryStat.attackSpeed] / 100);
        }
        else if (castCategory == "Wisdom")
        {
            cast = DwarfHelpers.Instance.GetCastSpeedModifierFromWisdom(mainStats[MainStat.Wisdom]);
        }

        symbolCastTime.UpdateSymbol(_ultimateSprites["Cast Time"], cast.ToString("0.00"));

        UpdateAbilityDescriptionText(abilityString, mainStats, secondaryStats);
    }

    private void UpdateAbilityDescriptionText(string abilityString, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats)
    {
        if (abilityString == "None")
        {
            textAbilityDescription.text = _localizedStrings["no ultimate description"];
            return;
        }

        string description = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", abilityString + " description");

        // The values fill the description's format placeholders in the order added: damage first,
        // then Deliverance's two values, then the target count.
        List<string> insertions = new List<string>();

        // Damage
        List<int> damage = DwarfHelpers.Instance.GetUltimateScalingNumbers(_dwarf, mainStats, secondaryStats);
        Dictionary<ClanHelpers.Formation, int> formations;
        // The flag passed to GetFormations depends on whether the dwarf is in the player's roster;
        // the formations feed the tag list and the tag tooltips.
        if (MainManager.Instance.playerDwarfs.Contains(_dwarf))
        {
            formations = ClanHelpers.GetFormations(false);
        }
        else {
            formations = ClanHelpers.GetFormations(true);
        }

        if (damage.Count > 0)
        {
            string damageString = DwarfHelpers.Instance.GetLocalizedDamageAndFormulaUltimate(damage, abilityString, _showFormulas);
            // An empty damage string adds no insertion, so the later values move down to lower
            // placeholders.
            if (damageString != "")
            {
                insertions.Add(damageString);
            }
        }

        if (abilityString == "Deliverance")
        {
            // health of allies
            int health = (int)(mainStats[MainStat.Wisdom] * (1 + (secondaryStats[SecondaryStat.healIncrease] / 100.0f)));
            string formuleWisdom = " [" + _localizedStrings["Wisdom"] + "]";
            if (!_showFormulas)
            {
                formuleWisdom = "";
            }

            // damage to enemies
            int denominator = mainStats[MainStat.Wisdom] + mainStats[MainStat.Strength];
            int damageToEnemies = (int)(denominator * (1 + (secondaryStats[SecondaryStat.damageIncrease] / 100.0f)));
            string formuleWisdomStrength = " [" + _localizedStrings["Strength"] + " + " + _localizedStrings["Wisdom"] + "]";
            if (!_showFormulas)
            {
                formuleWisdomStrength = "";
            }

            // put together final values
            string valueEnemyString = $"<color=#40c4ffff>{damageToEnemies}<color=#fadd8cff>{formuleWisdomStrength}</color></color>";
            string valueAlliesString = $"<color=#40c4ffff>{health}<color=#fadd8cff>{formuleWisdom}</color></color>";
            // The enemy value is added before the ally value, matching the placeholder order the
            // description text expects.
            insertions.Add(valueEnemyString);
            insertions.Add(valueAlliesString);
        }

        // Targets
        int numTargets = DwarfHelpers.Instance.GetNumTargetsUltimate(_dwarf, mainStats);
        if (numTargets > 0)
        {
            insertions.Add(DwarfHelpers.Instance.GetLocalizedTargetsAndFormulaUltimate(numTargets, abilityString, _showFormulas));
        }

        string finalString = "";

        // Only zero, one or two insertions are formatted into the text; with more, the description
        // is shown without formatting.
        switch (insertions.Count)
        {
            case 0:
                finalString = description;
                break;
            case 1:
                finalString = string.Format(description, insertions[0]);
                break;
            case 2:
                finalString = string.Format(description, insertions[0], insertions[1]);
                break;
            default:
                finalString = description;
                break;
        }

        textAbilityDescription.text = finalString;

        string tagString = GenerateTagString(abilityString, mainStats, secondaryStats, formations);

        // The tag section is appended after a reduced-height blank gap, and only when the ability
        // has tag data.
        if (tagString != "")
        {
            textAbilityDescription.text += "<line-height=60%>\n\n</line-height>" + tagString;
        }
    }

    private string GenerateTagString(string abilityString, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats, Dictionary<ClanHelpers.Formation, int> formations)
    {
        // An ability without an UltimateTags entry gets no tag section.
        if (!DwarfDatabase.UltimateTags.ContainsKey(abilityString))
        {
            return "";
        }

        string itemSetName = DwarfHelpers.Instance.GetItemSet(_dwarf);
        // The whole tag line sits inside the formula color, which the final "</color>" closes.
        string tagString = UIHelpers.formulaColorString + _localizedStrings["tags"] + ": ";

        List<string> tags = new List<string>();
        bool allowGeneralStatusEffects = true;
        foreach (var tag in DwarfDatabase.UltimateTags[abilityString])
        {
            string tagName = tag.ToString();
            // Every addition below checks for duplicates, so each tag is listed once.
            if (!tags.Contains(tagName))
            {
                tags.Add(tagName);
            }

            // A Utility tag stops both the general and the ultimate-specific status effects from
            // being added below.
            if (tag == AbilityTag.Utility)
            {
                allowGeneralStatusEffects = false;
            }
        }

        if (allowGeneralStatusEffects)
        {
            foreach (var statusEffect in DwarfHelpers.Instance.GetGeneralStatusEffects(_dwarf, mainStats, secondaryStats, true))
            {
                if (!tags.Contains(statusEffect))
                {
                    tags.Add(statusEffect);
                }
            }

            DwarfHelpers.Instance.AddSpecialStatusEffectsForUltimate(_dwarf.getUltimate(), itemSetName, tags);
        }

        // Certain ability and item-set pairs add one fixed extra tag.
        if (abilityString == "Leap of Faith" && itemSetName == "Holy Authority Set")
        {
            if (!tags.Contains("Crusader"))
            {
                tags.Add("Crusader");
            }
        }
        else if (abilityString == "Command: Charge" && itemSetName == "Centurion Set" && !tags.Contains("Healing"))
        {
            tags.Add("Healing");
        }

        // A Supporter whose side has the Bannerlords formation lists Healing for any tagged
        // ability.
        if (_dwarf.GetProfession() == Profession.Supporter && formations.ContainsKey(ClanHelpers.Formation.Bannerlords) && !tags.Contains("Healing"))
        {
            tags.Add("Healing");
        }

        DwarfHelpers.Instance.AddSpecialStatusEffects(_dwarf, tags, secondaryStats);

        // Cleared first, so the cache holds only the links written for the current ability and Add
        // meets no old keys.
        _localizedTagInfo.Clear();
        foreach (var tagString2 in tags)
        {
            _localizedTagInfo.Add(tagString2, DwarfHelpers.Instance.GenerateFullLocalizedTagString(tagString2, mainStats, secondaryStats, formations));

            // The link ID is the raw tag name, which Update uses as the cache key, while the
            // visible text is localized.
            string link = "<link=\"" + tagString2 + "\">";
            tagString += "<u>" + link + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", tagString2) + "</link></u>";
            // A comma follows every entry except one equal to the final tag.
            if (tagString2 != tags[tags.Count - 1])
            {
                tagString += ", ";
            }
        }

        tagString += "</color>";

        return tagString;
    }

    private void Update()
    {
        var textMeshPro = textAbilityDescription;
        // The link search runs only while the pointer is inside the text rectangle; otherwise the
        // index is -1.
        int linkIndex = TMP_TextUtilities.IsIntersectingRectTransform(textMeshPro.rectTransform, Input.mousePosition, _camera) ? TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, _camera) : -1;

        // The tooltip is hidden when the pointer leaves a link or moves to another one; the next
        // block then shows the new link's tooltip in the same frame.
        if (_currentLink != -1 && linkIndex != _currentLink)
        {
            tooltipInfo.gameObject.SetActive(false);
            _currentLink = -1;
        }

        if (linkIndex != -1 && linkIndex != _currentLink)
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            string linkID = linkInfo.GetLinkID();

            // The link ID must have an entry in _localizedTagInfo, which GenerateTagString filled
            // while writing these links.
            tooltipInfo.GenerateTagInfoTooltip(linkID, _localizedTagInfo[linkID]);

            _currentLink = linkIndex;
        }
    }
}
