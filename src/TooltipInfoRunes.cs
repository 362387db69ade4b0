/*
 * Builds TextMeshPro rich-text tooltips for the rune circle: runes, empty or upgradable rune
 * slots, random-rune purchases, rune arm paths and advanced professions. Each public Generate
 * method writes a coloured title and a body from localized strings, then calls ShouldBeActive,
 * which shows the object and makes it the active tooltip through the base class. Awake caches the
 * two child text components and a set of localized strings, then hides the object, so nothing
 * shows until a Generate call. A linked secondary tooltip is set to skip the base reaction to
 * active-tooltip changes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipInfoRunes : FindableBaseTooltip
{
    /// <summary>
    /// Read-only access to the serialized secondary tooltip; Awake sets its
    /// HideWhenNotActiveTooltip to false.
    /// </summary>
    public TooltipInfoRunes SecondaryTooltip => _secondaryTooltip;
    
    [SerializeField] private TooltipInfoRunes _secondaryTooltip;
    
    private TMP_Text _tooltipText, _tooltipTitle;
    /// <summary>
    /// Filled once in Awake with strings reused by the Generate methods; Dictionary.Add throws on a
    /// repeated key, and keys are added only there.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new();
    /// <summary>
    /// Starts true and decides in ShouldBeActive whether a generated tooltip is shown.
    /// </summary>
    private bool _showTooltip = true;
    /// <summary>
    /// When false, ActiveTooltipChanged skips the base handling, so this tooltip does not react to
    /// changes of the active tooltip.
    /// </summary>
    public bool HideWhenNotActiveTooltip = true;
    
    [SerializeField] private bool _isFindable = true;

    protected override void Awake()
    {
        if (_isFindable)
            base.Awake();

        // Both children must exist under these exact names; Find returns null otherwise and the
        // GetComponent call then throws.
        _tooltipText = transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = transform.Find("TooltipTitle").GetComponent<TMP_Text>();
        
        // Rune
        _localizedStrings.Add("requirements", LocalizationManager.Instance.GetLocalizedString("Runes", "requirements"));
        
        // Rune Slot
        _localizedStrings.Add("LOCK_ITEM_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "LOCK_ITEM_INFO"));
        _localizedStrings.Add("sell for", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "sell for"));
        _localizedStrings.Add("RUNE_VARIATIONS_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_VARIATIONS_INFO"));
        _localizedStrings.Add("RUNE_SPECIFIC_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SPECIFIC_INFO"));
        _localizedStrings.Add("RUNE_BUY_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_BUY_INFO"));
        _localizedStrings.Add("RUNE_VARIATIONS_INFO_2", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_VARIATIONS_INFO_2"));

        // The control scheme is checked only here, so the selection hint stays fixed to the scheme
        // that was active when this component woke up.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            _localizedStrings.Add("RUNE_SELECTION_INFO", LocalizationManager.Instance.GetLocalizedString("Switch", "RUNE_SELECTION_INFO"));
        else
            _localizedStrings.Add("RUNE_SELECTION_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SELECTION_INFO"));

        if (_secondaryTooltip != null)
            _secondaryTooltip.HideWhenNotActiveTooltip = false;

        // Starts hidden; a Generate call turns it on through ShouldBeActive.
        gameObject.SetActive(false);
    }

    private IEnumerator DisableDelayed()
    {
        yield return new WaitForSeconds(0.1f);
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Builds the full rune tooltip. pointsInvestedSlot picks the title suffix: above 0 shows
    /// +(points-1), 0 shows the inactive label, and the default -1 shows neither; -2 also switches
    /// the variations hint further down. upgradeCost 0 together with slot points 0 adds the sell
    /// value and lock hint, and source selects the buy, variation and selection hints.
    /// </summary>
    public void GenerateTooltipRune(Rune rune, int pointsInvestedSlot = -1, int upgradeCost = 0, int pointsRequired = 0,
        int pointsInvestedArm = 0, RuneArm runeArm = null, string source = "")
    {
        string tooltipTitle = GetColorTagForRuneType(rune.runeType) + LocalizationManager.Instance.GetLocalizedString("Runes", rune.title);
        
        // Example: 3 points invested gives " +2", so the first invested point counts as +0.
        if (pointsInvestedSlot > 0)
            tooltipTitle += " +" + (pointsInvestedSlot-1).ToString();
        else if (pointsInvestedSlot == 0)
            tooltipTitle += " " + LocalizationManager.Instance.GetLocalizedString("Runes", "inactive");
            
        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;

        // The type colour wraps the damage type or profession line and the tier-type line, and is
        // closed after them so the category line can take its own colour.
        string tooltipText = GetColorTagForRuneType(rune.runeType);

        // A rune limited to one damage type shows that type; a rune for all damage types shows its
        // profession instead.
        if (rune.damageType != DamageType.All)
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.damageType.ToString());
        else
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.profession.ToString());

        tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + rune.tier.ToString()) + " - " + LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeType.ToString()) + "\n";
        tooltipText += "</color>";

        // Unique runes get a different category colour from all other runes.
        if (rune.isUnique)
            tooltipText += "<color=#e1cd68ff>";
        else
            tooltipText += "<color=#8392c9ff>";

        tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Category") + ": " + LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeSubType.ToString()) + "\n";
        tooltipText += "</color>\n";

        // Intented to make last section in white.
        if (rune.isUnique)
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "UNIQUE.") + " ";
        
        // Description
        string description;

        // Scaled stat values are copied in the dictionary's enumeration order, and that order
        // fills the placeholders {0}, {1} and {2} of the localized description.
        var scaledStats = rune.GetScaledStats(pointsInvestedSlot);
        var statArray = new List<float>();
        
        foreach (var entry in scaledStats)
        {
            statArray.Add(entry.Value);
        }

        description = LocalizationManager.Instance.GetLocalizedString("Runes", rune.title + " description");

        // Special String Building
        if (rune.title == "Inheritance")
        {
            // For Inheritance the first stat stands for a rarity rather than a number; see
            // GetLocalizedRarity.
            tooltipText += string.Format(description, GetLocalizedRarity(statArray[0]));
        }
        else if (rune.title == "Ephemeral Echo")
        {
            // Ephemeral Echo formats its single value, then appends an extra line whose key
            // depends on the rune's damage type.
            tooltipText += string.Format(description, statArray[0].ToString("0.00")) + "\n\n";
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Ephemeral Echo " + rune.damageType.ToString());
        }
        else
        {
            // Up to three stats are formatted with two decimals, e.g. 1.5 becomes "1.50"; with
            // none or more than three stats the description is used without formatting.
            switch (statArray.Count)
            {
                case 3:
                    tooltipText += string.Format(description, statArray[0].ToString("0.00"), statArray[1].ToString("0.00"), statArray[2].ToString("0.00"));
                    break;
                case 2:
                    tooltipText += string.Format(description, statArray[0].ToString("0.00"), statArray[1].ToString("0.00"));
                    break;
                case 1:
                    tooltipText += string.Format(description, statArray[0].ToString("0.00"));
                    break;
                default:
                    tooltipText += description;
                    break;
            }   
        }

        // Exceptions for UI formulas
        if (rune.title == "Judgement")
        {
            // The formula names the two stats in the formula colour and is inserted into the
            // smaller grey Smite description.
            string formula = UIHelpers.formulaColorString + "[" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength") + " + " + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom") + "]</color>";
            
            tooltipText += "<size=80%><color=grey>\n\n" + string.Format(
                LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Smite description"),
                formula) + "</color></size>";
        }

        // Only when locked
        if (upgradeCost == 0 && pointsInvestedSlot == 0)
        {
            // Shows the refund value from RuneCircle, followed by a lock hint naming the player's
            // bound LockKey.
            tooltipText += "\n\n<align=right><color=#40c4ffff>" + _localizedStrings["sell for"] + ": " + RuneCircle.Instance.GetRuneRefundValue(rune) + "</color>";
            tooltipText += "\n<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["LOCK_ITEM_INFO"], SaveDataManager.Instance.playerSettings.keybindings["LockKey"]);
        }
        
        // Only when unlocked
        if (source == "UnlockedRune" || source == "BuyableRune")
        {
            tooltipText += "\n\n";

            // Only runes offered for purchase show the buy cost, wrapped in its own colour inside
            // the hint.
            if (source == "BuyableRune")
            {
                string costWrapped = "<color=#40c4ffff>" + RuneCircle.Instance.GetRuneBuyCost(rune) + "</color>";
                tooltipText += "<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["RUNE_BUY_INFO"], costWrapped) + "</color></size>\n";
            }
            
            // Specific runes get their own hint; otherwise a slot value of -2 selects the second
            // variations text, and any other value shows how many variations of this rune are
            // unlocked.
            if (rune.runeSubType == RuneSubType.Specific)
                tooltipText += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_SPECIFIC_INFO"] + "</color></size>";
            else if (pointsInvestedSlot != -2)
            {
                tooltipText += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_VARIATIONS_INFO"];

                var runeVariations = RuneDatabase.Instance.GetRuneVariations(rune);
                
                int unlockCount = 0;
                
                foreach(Rune runeVariant in runeVariations)
                    if (RuneCircle.Instance.IsRuneUnlocked(runeVariant)) unlockCount++;

                // Example: 2 of 5 variations unlocked appends " ( 2 / 5 )".
                tooltipText += " ( " + unlockCount + " / " + runeVariations.Count + " )";
                
                tooltipText += "</color></size>";
            }
            else
                tooltipText += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_VARIATIONS_INFO_2"] + "</color></size>";
        }

        // The selection hint for runes in a slot appears only when
        // MainManager.ShowStandaloneTooltip is set.
        if (source == "RuneSlot" && MainManager.ShowStandaloneTooltip)
            tooltipText += "\n\n<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_SELECTION_INFO"] + "</color></size>";
        
        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }

    /// <summary>
    /// Shared last step of every Generate method: the object is shown or hidden according to
    /// _showTooltip, and only a shown tooltip becomes the active one.
    /// </summary>
    private void ShouldBeActive()
    {
        gameObject.SetActive(_showTooltip);

        if (_showTooltip)
            SetAsActiveTooltip();
    }

    /// <summary>
    /// The stat is offset by 3 and rounded, then matched against ItemHelpers.rarityValues; e.g. 5.0
    /// gives 2 and returns the localized name of the rarity whose value is 2. With no match the
    /// plain string "normal" is returned.
    /// </summary>
    private string GetLocalizedRarity(float scaledStat)
    {
        var rarity = Mathf.RoundToInt(scaledStat - 3);
        
        foreach (var keyValuePair in ItemHelpers.rarityValues)
        {
            if (rarity == keyValuePair.Value)
            {
                return LocalizationManager.Instance.GetLocalizedString("Items", keyValuePair.Key);
            }
        }

        return "normal";
    }

    /// <summary>
    /// Tooltip for a slot holding no rune. At 0 invested points it lists the arm requirement and
    /// the unlock cost; with points invested it shows the finished message when upgradeCost is
    /// negative, or the upgrade cost otherwise.
    /// </summary>
    public void GenerateTooltipEmpty(int pointsRequired, RuneArm runeArm, int tier, RuneType runeType,
        int pointsInvestedSlot, int upgradeCost)
    {
        // Read once and reused for both the colour check and the x/y display.
        var pointsInvestedArm = runeArm.GetInvestedPoints();
        
        string tooltipTitle = GetColorTagForRuneType(runeType) + LocalizationManager.Instance.GetLocalizedString("Runes", "Empty Rune Slot");
        
        if (pointsInvestedSlot > 0)
            tooltipTitle += " +" + (pointsInvestedSlot-1).ToString();
        
        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;
        
        string tooltipText = "";
        tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString()) + "\n"; // Type
        tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString()); // Tier
        
        tooltipText += "\n\n<align=left>";

        if (pointsInvestedSlot == 0)
        {
            tooltipText += _localizedStrings["requirements"] + ":\n";

            // Example: 5 points required and 3 in the arm give a red "3/5"; 5 or more turns it
            // green.
            if (pointsRequired > pointsInvestedArm)
                tooltipText += "<color=red> - ";
            else
                tooltipText += "<color=green> - ";
            
            tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", pointsInvestedArm, pointsRequired);

            tooltipText += "</color>\n";

            tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        }
        else
        {
            if (upgradeCost < 0)
            {
                tooltipText += "<color=green>" +
                               LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Slot finished");
            }
            else
                tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);

        }
        
        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }

    /// <summary>
    /// Maps tiers 0 to 4 onto the rarity colours normal, good, rare, epic and legendary; in this
    /// class only tiers 0 and 4 are passed.
    /// </summary>
    private string GetColorTagForTier(int tier)
    {
        string colorTag = "<color=";
        
        switch (tier)
        {
            case 4:
                colorTag += ItemHelpers.Instance.GetRarityColorHex("legendary");
                break;
            case 3:
                colorTag += ItemHelpers.Instance.GetRarityColorHex("epic");
                break;
            case 2:
                colorTag += ItemHelpers.Instance.GetRarityColorHex("rare");
                break;
            case 1:
                colorTag += ItemHelpers.Instance.GetRarityColorHex("good");
                break;
            case 0:
                colorTag += ItemHelpers.Instance.GetRarityColorHex("normal");
                break;
        }

        colorTag += ">";
        return colorTag;
    }
    
    /// <summary>
    /// Each of the four listed rune types gets its own fixed colour; the tag is left open for the
    /// caller to close.
    /// </summary>
    private string GetColorTagForRuneType(RuneType runeType)
    {
        string colorTag = "<color=";

        switch (runeType)
        {
            case RuneType.Offensive:
                colorTag += "#FF6666"; // Light Red
                break;
            case RuneType.Defensive:
                colorTag += "#66FF66"; // Light Green
                break;
            case RuneType.Support:
                colorTag += "#FFFF66"; // Light Yellow
                break;
            case RuneType.Ultimate:
                colorTag += "#FF66FF"; // Light Purple
                break;
        }

        colorTag += ">";
        return colorTag;
    }
    
    /// <summary>
    /// Tooltip for buying a random rune of a type and tier. When isUnavailable is true only the
    /// unavailable message follows the header; otherwise the description and the formatted cost are
    /// shown.
    /// </summary>
    public void GenerateTooltipBuyRune(RuneType runeType, int tier, bool isUnavailable, int cost)
    {
        string tooltipTitle = GetColorTagForRuneType(runeType) +
                              LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune");
        
        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;

        string tooltipText = "";
        
        tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString()) + " - " + LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString()) + "\n\n";

        if (isUnavailable)
        {
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune unavailable");
        }
        else
        {
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune description");
            
            tooltipText += "\n\n<align=left>";
            tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Rune cost"), cost);
        }

        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }
    
    /// <summary>
    /// Tooltip for a rune arm path, titled in the tier-0 colour.
    /// </summary>
    public void GenerateTooltipRuneArm(RuneArmProperty property, int investedPoints, int upgradeCost, float pointScaling)
    {
        string tooltipTitle = GetColorTagForTier(0) +
                              LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + property.ToString());
        
        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;

        string tooltipText = "";
        
        // The description shows invested points scaled and rounded, e.g. pointScaling 2.5 with 4
        // points gives 10.
        int invested = Mathf.RoundToInt(pointScaling * investedPoints);
        tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + property.ToString() + " description"), invested);

        tooltipText += "\n\n<align=left>";
        
        // 15 invested points mark a finished path, the same threshold GetRuneArmRequirementString
        // checks for advanced professions.
        if (investedPoints >= 15)
            tooltipText += "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Path finished");
        else
        {
            tooltipText += _localizedStrings["requirements"] + ":\n";
            tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);
        }

        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }

    /// <summary>
    /// Advanced profession tooltip in the tier-4 colour; while nothing is invested it lists both
    /// required arms, each needing 15 points, plus the unlock cost.
    /// </summary>
    public void GenerateTooltipAdvancedProfession(Profession profession, int investedPoints, int upgradeCost, RuneArm runeArmReq1, RuneArm runeArmReq2)
    {
        string tooltipTitle = GetColorTagForTier(4) +
                              LocalizationManager.Instance.GetLocalizedString("Classes and Stats", profession.ToString());
        
        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;

        string tooltipText = "";
        
        tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", profession + " description");

        tooltipText += "\n\n<align=left>";

        if (investedPoints == 0)
        {
            tooltipText += _localizedStrings["requirements"] + ":\n";
            tooltipText += GetRuneArmRequirementString(runeArmReq1) + "\n";
            tooltipText += GetRuneArmRequirementString(runeArmReq2) + "\n";
            tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        }
        else
            tooltipText += "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Runes", "Profession unlocked");
        
        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }
    
    /// <summary>
    /// Tooltip for a slot's upgrade button. A negative upgradeCost means the slot is finished, and
    /// the method returns early with only that message.
    /// </summary>
    public void GenerateTooltipUpgradeButton(int pointsRequired, RuneArm runeArm, int tier, RuneType runeType,
        int pointsInvestedSlot, int upgradeCost)
    {
        var pointsInvestedArm = runeArm.GetInvestedPoints();

        string tooltipTitle = GetColorTagForRuneType(runeType);
        
        tooltipTitle += LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString()) + " - ";
        tooltipTitle += LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString());

        tooltipTitle += "</color>";
        _tooltipTitle.text = tooltipTitle;

        string tooltipText = "";

        if (upgradeCost < 0)
        {
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Slot finished");
            _tooltipText.text = tooltipText;
            ShouldBeActive();
            return;
        }

        // With pointsInvestedSlot below 0 no info line is added, only the requirements and cost.
        if (pointsInvestedSlot > 0)
            tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SLOT_UPGRADE_INFO"), pointsInvestedSlot);
        else if (pointsInvestedSlot == 0)
            tooltipText += LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SLOT_UNLOCK_INFO");
        
        tooltipText += "\n\n<align=left>";

        tooltipText += _localizedStrings["requirements"] + ":\n";

        if (pointsRequired > pointsInvestedArm)
            tooltipText += "<color=red> - ";
        else
            tooltipText += "<color=green> - ";
            
        tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", pointsInvestedArm, pointsRequired);

        tooltipText += "</color>\n";

        // 0 invested points label the cost as an unlock cost; otherwise it is an upgrade cost.
        if (pointsInvestedSlot == 0)
            tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        else
            tooltipText += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);
        
        _tooltipText.text = tooltipText;
        ShouldBeActive();
    }

    /// <summary>
    /// Colours a cost line green when RuneCircle.Instance.BuyRuneCircleUpgrade(upgradeCost, false)
    /// returns true and red otherwise, then appends the prefix and the cost.
    /// </summary>
    private string GetUpgradeCostString(string prefix, int upgradeCost)
    {
        string returnText = "";
        
        if (RuneCircle.Instance.BuyRuneCircleUpgrade(upgradeCost, false))
            returnText += "<color=green> - ";
        else
            returnText += "<color=red> - ";
        
        returnText += prefix + upgradeCost + "</color>";

        return returnText;
    }

    /// <summary>
    /// Shows an arm's invested points against the fixed 15, e.g. "12/15" in red; 15 or more turns
    /// it green.
    /// </summary>
    private string GetRuneArmRequirementString(RuneArm runeArm)
    {
        string returnText = "";
        
        if (runeArm.GetInvestedPoints() >= 15)
            returnText += "<color=green> - ";
        else
            returnText += "<color=red> - ";
            
        returnText += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", runeArm.GetInvestedPoints(), 15);

        returnText += "</color>";

        return returnText;
    }

    /// <summary>
    /// Only tooltips with HideWhenNotActiveTooltip set pass active-tooltip changes to the base
    /// class; Awake clears it on the secondary tooltip.
    /// </summary>
    protected override void ActiveTooltipChanged()
    {
        if (HideWhenNotActiveTooltip)
            base.ActiveTooltipChanged();
    }
}
