/*
 * Builds the list of modifiers an item could gain from forging in a biome, writes it to infoText
 * and shows the panel. Artifacts and empty option lists return early without changing the text or
 * activating the panel. A mythic item at forge level 0 lists the biome's mythic options with
 * values. An already forged item lists its own modifier keys, and any other item lists the biome's
 * generic modifiers.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class UpgradeInfoPanel : MonoBehaviour
{
    public TMP_Text infoText;

    public void CreateInfoText(MainManager.Biome biome, Item item)
    {
        if(item.type == "Artifact")
        {
            return;
        }

        string descriptionString;
        // This case is tested first, so a mythic item with forgeLevel above 0 falls to the next
        // branch.
        if(item.rarity == "mythic" && item.forgeLevel == 0)
        {
            Dictionary<string, int> neededStats = ItemHelpers.Instance.GetAllForgeMythicOptionsForBiome(item, biome);
            if(neededStats.Count == 0)
            {
                return;
            }

            // The grey header holds the title, then the biome name with the mythic label; the
            // color closes before the stat lines.
            descriptionString = "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
            descriptionString += "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", biome.ToString());
            descriptionString += " - " + LocalizationManager.Instance.GetLocalizedString("Items", "mythic");
            descriptionString += "</color>\n";
            string statModifierString = "";
            int index = 0;
            // index tracks position so a newline goes before every entry except the first.
            foreach(KeyValuePair<string, int> stat in neededStats)
            {
                if(index != 0)
                {
                    statModifierString += "\n";
                }
                // The text key is the stat name plus Forge, formatted with the stat's value; a
                // blockChance of 5 uses the blockChanceForge text with 5 filled in.
                string forgeStatString = string.Format(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key + "Forge"), stat.Value);
                // These three stats get a note naming the item group they apply to.
                if(stat.Key == "blockChance")
                {
                    forgeStatString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "shields") + ")";
                }
                else if(stat.Key == "chanceToBleed")
                {
                    forgeStatString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "melee weapons") + ")";
                }
                else if(stat.Key == "rangeIncrease")
                {
                    forgeStatString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "ranged weapons") + ")";
                }
                statModifierString += forgeStatString;
                ++index;
            }
            descriptionString += statModifierString;
        }
        else if(item.forgeLevel > 0)
        {
            // Lists the item's existing modifier keys by name only, under a header that names
            // mythic rather than the biome.
            List<string> neededStats = item.statModifiers.Keys.ToList();
            if(neededStats.Count == 0)
            {
                return;
            }

            descriptionString = "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
            descriptionString += "\n" + LocalizationManager.Instance.GetLocalizedString("Items", "mythic");
            descriptionString += "</color>\n";
            string statModifierString = "";
            for(int i = 0; i < neededStats.Count; i++)
            {
                if(i != 0)
                {
                    statModifierString += "\n";
                }
                statModifierString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", neededStats[i]);
            }
            descriptionString += statModifierString;
        }
        else
        {
            // Generic biome options, listed by name only under a header naming the biome.
            List<string> neededStats = ItemHelpers.statModifierOptionsForBiome[biome];
            if(neededStats.Count == 0)
            {
                return;
            }

            descriptionString = "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
            descriptionString += "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", biome.ToString());
            descriptionString += "</color>\n";
            string statModifierString = "";
            for(int i = 0; i < neededStats.Count; i++)
            {
                if(i != 0)
                {
                    statModifierString += "\n";
                }
                statModifierString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", neededStats[i]);
            }
            descriptionString += statModifierString;
        }

        infoText.text = descriptionString;

        gameObject.SetActive(true);
    }
}
