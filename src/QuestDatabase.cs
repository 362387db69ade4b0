/*
 * Builds a fixed catalogue of quest templates, grouped by quest type, once at startup, and hands
 * out random copies of them to quest slots. Awake keeps one instance as the shared Instance and
 * fills the catalogue from hard-coded hunt targets, from enums and from other databases, so
 * ArtifactDatabase, SaveDataManager and the item, dwarf and enemy tables must already be usable
 * then. GetRandomQuest reads QuestManager's current quests to avoid repeats and writes the new
 * copy back into the given slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class QuestDatabase : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject and never
    /// builds a catalogue.
    /// </summary>
    public static QuestDatabase Instance;

    /// <summary>
    /// Maps each quest type to its templates; callers get copies from GetRandomQuest, never the
    /// templates themselves.
    /// </summary>
    public Dictionary<Quest.QuestType, List<Quest>> quests = new Dictionary<Quest.QuestType, List<Quest>>();

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            BuildQuestDatabase();
        }
    }

    private void BuildQuestDatabase()
    {
        // Dictionary.Add throws on a repeated key, so this method may run only once per instance,
        // which Awake ensures.
        quests.Add(Quest.QuestType.Hunt, new List<Quest>());
        quests.Add(Quest.QuestType.Wanted, new List<Quest>());
        quests.Add(Quest.QuestType.Strategy, new List<Quest>());
        quests.Add(Quest.QuestType.Collect, new List<Quest>());
        quests.Add(Quest.QuestType.Vanquish, new List<Quest>());
        quests.Add(Quest.QuestType.Forging, new List<Quest>());
        quests.Add(Quest.QuestType.Crafting, new List<Quest>());
        quests.Add(Quest.QuestType.Disassembling, new List<Quest>());

        // for each of the non-legendary orcs in the main game, create a quest to kill one.
        Quest quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        // Each hunt template asks for a set number of kills of one named orc: 13 targets, needing
        // from 20 up to 80 kills.
        quest.targetQuantity = 80; quest.targetName = "Black Archer Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 25; quest.targetName = "Fire Mage Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 25; quest.targetName = "Thunder Mage Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 40; quest.targetName = "Hammer Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 40; quest.targetName = "Shaman Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 60; quest.targetName = "Defender Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 50; quest.targetName = "Cleaver Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 30; quest.targetName = "Banner Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 20; quest.targetName = "Skullsplitter Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 20; quest.targetName = "Frost Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 20; quest.targetName = "Acolyte Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 20; quest.targetName = "Firefang Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        quest = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT");
        quest.targetQuantity = 20; quest.targetName = "Ranger Orc";
        quests[Quest.QuestType.Hunt].Add(quest);

        // create a quest for each of the formations.
        foreach (ClanHelpers.Formation formation in Enum.GetValues(typeof(ClanHelpers.Formation)))
        {
            // Every Formation value gets a strategy quest needing 10, named after the enum value's
            // text.
            quest = new Quest(Quest.QuestType.Strategy, "QUEST_INFO_STRATEGY");
            quest.targetQuantity = 10; quest.targetName = formation.ToString();
            quests[Quest.QuestType.Strategy].Add(quest);
        }

        // create a quest to kill each of the legendary orcs in the main game.
        foreach (string orcName in EnemyDatabase.OrcTitles)
        {
            // Each legendary orc is a single target, so every wanted quest needs only 1.
            quest = new Quest(Quest.QuestType.Wanted, "QUEST_INFO_WANTED");
            quest.targetQuantity = 1; quest.targetName = orcName;
            quests[Quest.QuestType.Wanted].Add(quest);
        }

        foreach (Item item in ArtifactDatabase.Instance.artifacts)
        {
            // The plain "Trolltooth Necklace" and the two Mythril lodes get no collect quest;
            // every other artifact gets one.
            if (
                   item.title != "Mythril Motherlode"
                && item.title != "Mythril Lode"
                && item.title != "Trolltooth Necklace")
            {
                quest = new Quest(Quest.QuestType.Collect, "QUEST_INFO_COLLECT");
                // Most artifacts must be collected 5 times; the titles checked below lower that to
                // 1.
                quest.targetQuantity = 5; quest.targetName = item.title;
                if (item.title == "Trolltooth Necklace (STR)" || item.title == "Trolltooth Necklace (DEX)"
                    || item.title == "Trolltooth Necklace (INT)" || item.title == "Trolltooth Necklace (WIS)")
                {
                    quest.targetQuantity = 1;
                }

                if (item.title == "Blood Necklace" || item.title == "Ashbringer Ring"
                    || item.title == "Frostbringer Ring" || item.title == "Stormbringer Ring")
                {
                    quest.targetQuantity = 1;
                }

                if (item.title == "Black Lotus Ring" || item.title == "Spider Idol (Lower Half)"
                    || item.title == "Spider Idol (Upper Half)" || item.title == "Arkenstone")
                {
                    quest.targetQuantity = 1;
                }
                quests[Quest.QuestType.Collect].Add(quest);
            }
        }

        foreach (DamageType type in Enum.GetValues(typeof(DamageType)))
        {
            // All is skipped, so every other damage type gets a vanquish quest needing 50.
            if (type != DamageType.All)
            {
                quest = new Quest(Quest.QuestType.Vanquish, "QUEST_INFO_VANQUISH");
                quest.targetQuantity = 50; quest.targetName = type.ToString();
                quests[Quest.QuestType.Vanquish].Add(quest);
            }
        }

        foreach (var kvp in ItemHelpers.rarityValues)
        {
            if (kvp.Value >= 1)
            {
                quest = new Quest(Quest.QuestType.Forging, "QUEST_INFO_FORGING");
                // Rarity values below 1 get no quest, and higher rarity asks for fewer items: a
                // value of 1 needs 6 - 1 = 5 forges, a value of 4 needs 2.
                quest.targetQuantity = 6 - kvp.Value; quest.targetName = kvp.Key.ToString();
                quests[Quest.QuestType.Forging].Add(quest);
            }
        }

        foreach (var kvp in DwarfDatabase.ForgeRecipeItems)
        {
            // Stormblade becomes a crafting quest only when both the Starshard and Stormshard
            // recipes are unlocked in global save data, and this is checked once, when the
            // catalogue is built.
            if (kvp.Key == "Stormblade" && (!SaveDataManager.Instance.globalData.unlockedForgeRecipes.Contains("Starshard")
                || !SaveDataManager.Instance.globalData.unlockedForgeRecipes.Contains("Stormshard")))
            {
                continue;
            }
            quest = new Quest(Quest.QuestType.Crafting, "QUEST_INFO_CRAFTING");
            quest.targetQuantity = 1; quest.targetName = kvp.Key.ToString();
            quests[Quest.QuestType.Crafting].Add(quest);
        }

        foreach (var kvp in ItemHelpers.rarityValues)
        {
            if (kvp.Value >= 1)
            {
                quest = new Quest(Quest.QuestType.Disassembling, "QUEST_INFO_DISASSEMBLING");
                // Same rarity rule as forging, so a rarity value of 2 asks for 4 disassemblies.
                quest.targetQuantity = 6 - kvp.Value; quest.targetName = kvp.Key.ToString();
                quests[Quest.QuestType.Disassembling].Add(quest);
            }
        }
    }

    /// <summary>
    /// Returns a random quest from the available quests, this should not have any currently used quests.
    /// </summary>
    /// <returns> A random quest </returns>
    public Quest GetRandomQuest(int slotID)
    {
        // Snapshot of every filled slot, of any type, used below to rule out targets already in
        // play.
        List<Quest> removalCriteriaList = QuestManager.Instance.currentQuests.Values.ToList().Where(obj => obj != null).ToList();
        float randType = UnityEngine.Random.Range(0f, 1f);

        // get perfectly even chance for each quest type to be selected.
        int typeCount = Enum.GetValues(typeof(Quest.QuestType)).Length;
        // Splits the 0 to 1 roll into equal bands, one per quest type; with 8 types each band is
        // 0.125 wide, so a roll of 0.3 is below 0.375 and picks Strategy.
        float divideAmount = 1f / typeCount;
        List<Quest> potentialQuestsBase;
        if (randType < divideAmount)
        {
            potentialQuestsBase = quests[Quest.QuestType.Collect];
        }
        else if (randType < divideAmount * 2f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Wanted];
        }
        else if (randType < divideAmount * 3f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Strategy];
        }
        else if (randType < divideAmount * 4f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Vanquish];
        }
        else if (randType < divideAmount * 5f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Hunt];
        }
        else if (randType < divideAmount * 6f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Forging];
        }
        else if (randType < divideAmount * 7f)
        {
            potentialQuestsBase = quests[Quest.QuestType.Crafting];
        }
        else
        {
            // Rolls at or above the seventh band boundary land here.
            potentialQuestsBase = quests[Quest.QuestType.Disassembling];
        }

        if (removalCriteriaList.Count > 0)
        {
            // Drops any template whose target name matches a current quest, even one of another
            // type, so one target is never offered in two slots at once.
            potentialQuestsBase = potentialQuestsBase.Where(obj => !removalCriteriaList.Any(criteria => criteria.targetName == obj.targetName)).ToList();
        }
        // Picks uniformly among the templates left; at least one must remain after filtering for
        // this index to succeed.
        Quest template = potentialQuestsBase[UnityEngine.Random.Range(0, potentialQuestsBase.Count)];
        // A copy, so progress and the collected flag never carry over to a later pick of the same quest.
        Quest newRandomQuest = new Quest(template.questType, template.questInfo) { targetQuantity = template.targetQuantity, targetName = template.targetName };
        // Overwrites whatever quest the slot held, so QuestManager holds the new quest as soon as
        // this returns.
        QuestManager.Instance.currentQuests[slotID] = newRandomQuest;
        return newRandomQuest;
    }
}
