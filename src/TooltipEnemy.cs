/*
 * Builds and shows the tooltip for an enemy unit with a nonzero bounty. The title holds the
 * localized name. The body lists profession and damage type, level, ultimate and passives, damage,
 * attack speed, the positive non-attack main stats and the bounty. Holding the configured
 * "HoldForDetailsKey" adds auto-attack, ultimate and passive details. Update watches that key and
 * rebuilds the tooltip for the last shown enemy whenever the key is pressed or released, so the
 * text switches between short and detailed forms live. Fixed labels are localized once in Awake
 * and reused. The two artifact slots show item icons or turn transparent.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Color = UnityEngine.Color;

public class TooltipEnemy : FindableBaseTooltip
{
    public GameObject artifact1;
    public GameObject artifact2;
    public GameObject borderObject;

    private TMP_Text _tooltipText;
    private TMP_Text _tooltipTitle;
    
    /// <summary>
    /// Filled once in Awake. Its keys must match the ones GenerateTooltip reads, or the lookup
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    
    private Dwarf _lastEnemy;
    private bool _detailsKeyPressed;

    protected override void Awake()
    {
        base.Awake();
        
        _tooltipText = borderObject.transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = borderObject.transform.Find("TooltipTitle").GetComponent<TMP_Text>();

        _localizedStrings.Add("damage", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "damage"));
        _localizedStrings.Add("attack speed", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "attack speed"));
        _localizedStrings.Add("bounty", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "bounty"));
        _localizedStrings.Add("lvl", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "lvl"));
        _localizedStrings.Add("no ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate"));
        _localizedStrings.Add("ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ultimate"));
        _localizedStrings.Add("passive", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "passive"));
        _localizedStrings.Add("HOLD_KEY_FOR_DETAILS_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOLD_KEY_FOR_DETAILS_INFO"));

        // The tooltip stays hidden until GenerateTooltip activates it. Because Unity calls Update
        // only on active objects, the details key is watched only while the tooltip is shown.
        gameObject.SetActive(false);
    }
    
    public void Update()
    {
        // Rebuilds only on transitions, once on press and once on release, rather than every frame
        // the key is held.
        if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]))
        {
            if (_detailsKeyPressed == false)
            {
                GenerateTooltip(_lastEnemy);
            }

            _detailsKeyPressed = true;
        }
        else
        {
            if (_detailsKeyPressed)
            {
                GenerateTooltip(_lastEnemy);
                _detailsKeyPressed = false;
            }
        }
    }

    public void GenerateTooltip(Dwarf dwarf)
    {
        // A zero bounty is logged and ignored. The text, visibility and _lastEnemy all stay
        // unchanged.
        if (dwarf.bounty == 0)
        {
            Debug.Log("Called GenerateTooltip of TooltipEnemy without bounty");
            return;
        }
        
        _lastEnemy = dwarf;
        
        // The key is read again here rather than taken from _detailsKeyPressed, because Update
        // sets that field only after this call returns.
        bool detailsKeyPressed = Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);

        string mainStatText = "";
        float tempAttackSpeed = 0f;
        Dictionary<MainStat, int> dwarfMainStatValues = DwarfHelpers.Instance.GetTotalStats(dwarf, false, true);
        Dictionary<SecondaryStat, float> dwarfSecondaryStatValues = DwarfHelpers.Instance.GetSecondaryStats(dwarf, dwarfMainStatValues);
        if (dwarfMainStatValues.Count > 0)
        {
            foreach (KeyValuePair<MainStat, int> kvpStat in dwarfMainStatValues)
            {
                if (kvpStat.Value > 0)
                {
                    // Stats whose enum name contains "Attack" are left out, since damage and
                    // attack speed get their own lines. Only positive values are listed, with the
                    // value indented to 140.
                    if (kvpStat.Key.ToString().Contains("Attack") == false)
                    {
                        mainStatText += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", kvpStat.Key.ToString());
                        mainStatText += ":<indent=140>" + kvpStat.Value + "</indent>\n";
                    }
                }
            }
        }
        
        // A secondary value of 125 becomes 1.25 and is shown as "1.25" through the "0.00" format.
        tempAttackSpeed = dwarfSecondaryStatValues[SecondaryStat.attackSpeed] / 100;
            
        string mainStatText2 = "";
        string ultimateString = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", dwarf.getUltimate());
            
        List<int> attacks = DwarfHelpers.Instance.GetBaseAttack(dwarf, dwarfMainStatValues, dwarfSecondaryStatValues);
        string minMaxString = "";
        
        // Two entries are shown as a range, such as "12 - 18". One entry is shown as a single
        // value.
        if (attacks.Count > 1)
        {
            minMaxString = _localizedStrings["damage"] + ":<indent=140>" + attacks[0] + " - " + attacks[1] + "</indent>";
        }
        else
        {
            minMaxString = _localizedStrings["damage"] + ":<indent=140>" + attacks[0] + "</indent>";
        }
            
        string tempString2 = _localizedStrings["attack speed"] + ":<indent=140>" + tempAttackSpeed.ToString("0.00") + "</indent>";
            
        string tempString3 = "<color=yellow><align=right>" + _localizedStrings["bounty"] + ": " + dwarf.bounty + "</color>";

        string lvlString = _localizedStrings["lvl"] + ": " + dwarf.level;        

        if (detailsKeyPressed)
        {
            // Entry 1 of the BasicAttackInfo row for the unit's weapon type is the source for the
            // auto-attack details.
            string basicAttack = DwarfDatabase.BasicAttackInfo[DwarfHelpers.Instance.GetWeaponTypeForBasicAttacks(dwarf)][1];
            lvlString += DwarfHelpers.Instance.CreateAutoAttackDetails(basicAttack);
        }
        
        string dwarfTypeName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarf.GetProfession().ToString());
        dwarfTypeName += "\n" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Damage Type") + ": ";
        dwarfTypeName += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfHelpers.Instance.GetDamageType(dwarf).ToString());

        string nameColor = "";
        Dictionary<string, int> passiveTable = DwarfHelpers.Instance.GetPassives(dwarf);
        string allPassives = "";
        string allPassivesDetails = "";
        int passiveCount = 0;
        // Passives are joined with ", " under a cyan label. The line height is closed before the
        // block and reopened at 135% after it, so the passives use default spacing.
        if (passiveTable.Count > 0)
        {
            allPassives = "</line-height>";
            foreach (KeyValuePair<string, int> passive  in passiveTable)
            {
                if (passiveCount != 0)
                {
                    allPassives += ", ";
                }

                allPassives += LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key);

                if (detailsKeyPressed)
                {
                    // In detail mode, each passive's details are collected and appended after the
                    // whole passive list rather than after each name.
                    allPassivesDetails += DwarfHelpers.Instance.CreatePassiveDetails(passive);
                }
                passiveCount++;
            }
            allPassives = "\n<color=#00ffffff>" + _localizedStrings["passive"] + ": " + allPassives + "</color>";
            if (detailsKeyPressed)
            {
                allPassives += allPassivesDetails;
            }
            allPassives += "<line-height=135%>";
        }
        // Units without an ultimate use the third format. It has no ultimate line and puts the
        // passives right after the damage line.
        if (dwarf.getUltimate() != "None") //add brackets for ultimate meter
        {
            string ultimateColor = "#ff00ffff";
            // The number in brackets is the unit's max mana.
            string ultimateLabel = "<color="+ultimateColor+">" + _localizedStrings["ultimate"] + ": " + ultimateString + " (" + dwarf.getMaxMana() + ")</color>";

            if (detailsKeyPressed)
            {
                ultimateLabel += "</line-height>" + DwarfHelpers.Instance.CreateUltimateDetails(dwarf.getUltimate()) + "<line-height=135%>";
            }
            
            //get orc name
            if (dwarf.id > 150)
            {
                // Units with an id above 150 get a cyan name. The name is split at its first space
                // into at most two parts, and each part is localized separately. For example, "A B
                // C" becomes "A" and "B C".
                var splittedOrcNames = dwarf.name.Split(' ',2);
                if (splittedOrcNames.Length == 1)
                {
                    nameColor = "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Orcs", splittedOrcNames[0]) + "</color>";
                }
                else
                {
                    nameColor = "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Orcs", splittedOrcNames[0]) + " " + LocalizationManager.Instance.GetLocalizedString("Orcs", splittedOrcNames[1]) + "</color>";   
                }
                    
                mainStatText2 = string.Format("<color=#00ffffff>{0}</color>\n{1}\n{2}\n<align=left>{3}\n<line-height=135%>{4}\n</line-height>{5}\n{6}",
                    dwarfTypeName, lvlString, ultimateLabel + allPassives, minMaxString, tempString2, mainStatText, tempString3);
            }
            else
            {
                // Units with an id of 150 or less have their whole name localized as one key and
                // shown in red.
                nameColor = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Orcs", dwarf.name) + "</color>";
                mainStatText2 = string.Format("<color=red>{0}</color>\n{1}\n{2}\n<align=left>{3}\n<line-height=135%>{4}\n</line-height>{5}\n{6}",
                    dwarfTypeName, lvlString, ultimateLabel + allPassives, minMaxString, tempString2, mainStatText, tempString3);
            }
        }
        else
        {
            nameColor = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Orcs", dwarf.name) + "</color>";
            mainStatText2 = string.Format("<color=red>{0}</color>\n{1}<line-height=135%>\n</line-height><align=left>{2}\n<line-height=135%>{3}\n</line-height>{4}\n{5}",
                dwarfTypeName, lvlString, minMaxString + allPassives, tempString2, mainStatText, tempString3);
        }
            
        _tooltipTitle.text = string.Format("<b>{0}</b>", nameColor);

        // The hint naming the details key is added only when standalone tooltips are enabled and
        // the key is not held.
        if (MainManager.ShowStandaloneTooltip && !detailsKeyPressed)
        {
            mainStatText2 += "\n<size=80%><align=left><color=#fadd8cff>" + String.Format(_localizedStrings["HOLD_KEY_FOR_DETAILS_INFO"], "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"] + "</color>");
            mainStatText2 += "</color></size>";
        }
        _tooltipText.text = mainStatText2;
        // Both slots are read by the keys "Artifact1" and "Artifact2" from the unit's item
        // dictionary.
        UpdateArtifacts(dwarf.items["Artifact1"], dwarf.items["Artifact2"]);
        
        gameObject.SetActive(true);
    }

    private void UpdateArtifacts(Item item1, Item item2)
    {
        // An empty slot is hidden by making its image fully transparent. The previous sprite stays
        // assigned but is not visible.
        if (item1 != null)
        {
            artifact1.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            artifact1.GetComponent<UnityEngine.UI.Image>().sprite = item1.icon;
        }
        else
        {
            artifact1.GetComponent<UnityEngine.UI.Image>().color = Color.clear;
        }

        if (item2 != null)
        {
            artifact2.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            artifact2.GetComponent<UnityEngine.UI.Image>().sprite = item2.icon;
        }
        else
        {
            artifact2.GetComponent<UnityEngine.UI.Image>().color = Color.clear;
        }
    }
}
