/*
 * Holds the skill tree as a dictionary of per-skill records whose levels are loaded from
 * SkillTreeManager's skillData when the object wakes. UpgradeSkill, RequirementsMet and
 * GetRequiredInvestedPoints combine three gates: a spare point in availableSkillPoints, every
 * dependency at exactly its maxLevel, and enough investedSkillPoints for the skill's tier. A
 * successful upgrade moves one point from available to invested and raises OnSkillTreeUpdated.
 * Reset refunds every invested point, and SaveSkillTree copies levels back into skillData before
 * asking the manager to persist them. SkillTreeManager.Instance and MainManager.Instance must
 * already exist when Awake runs, because InitSkills calls into both.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SkillTree : MonoBehaviour
{
    /// <summary>
    /// Raised only by UpgradeSkill, and only when a level was actually added. Reset and
    /// SaveSkillTree do not raise it.
    /// </summary>
    public event EventHandler<OnSkillTreeUpdatedEventArgs> OnSkillTreeUpdated;
    public class OnSkillTreeUpdatedEventArgs : EventArgs
    {
        public SkillName skillName;
    }

    /// <summary>
    /// Keyed by the enum and filled once by InitSkills. Entries are changed in place afterwards,
    /// mainly their curLevel.
    /// </summary>
    public Dictionary<SkillName, SkillNodeEntry> skills = new Dictionary<SkillName, SkillNodeEntry>();

    public enum SkillName
    {
        KnightsDevotion,
        PriestsKnowledge,
        WarriorsVigor,
        MagesWrath,
        ThiefsGreed,
        ArchersAim,
        Block,
        BlessingOfProtection,
        ScentOfBlood,
        Elementalist,
        Focus,
        Duality,
        StoneSkin,
        Hope,
        MagicResistance,
        Plea,
        BloodThirst,
        Frostbringer,
        EternalFlame,
        Overcharged,
        Havoc,
        HeavyFire,
        AdvancedWarfare,
        Paladin,
        Warpriest,
        Reaper,
        Warlock,
        Cannoneer,
    }

    /// <summary>
    /// tier selects the invested-point threshold in GetRequiredInvestedPoints. Every skill in
    /// dependencies must be at its maxLevel before this one can be raised.
    /// </summary>
    public class SkillNodeEntry
    {
        public string skillNameString;
        public int tier;
        public int maxLevel;
        public int curLevel;
        public List<SkillName> dependencies = new List<SkillName>();
    }

    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys its own GameObject.
    /// </summary>
    public static SkillTree Instance;

    /// <summary>
    /// Linear, case-sensitive search on the display string. A miss logs and returns
    /// KnightsDevotion, so the result alone cannot tell a miss from a genuine match of "Knight's
    /// Devotion".
    /// </summary>
    public SkillName getSkillNameFromString(string skillName)
    {
        foreach (KeyValuePair<SkillName, SkillNodeEntry> item in skills)
        {
            if (item.Value.skillNameString == skillName)
            {
                return item.Key;
            }
        }
        Debug.Log("skillName not found: " + skillName);
        return SkillName.KnightsDevotion;
    }

    void Awake()
    {
        // A duplicate never runs InitSkills, so the first instance's dictionary stays the only one
        // in use.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // Unity runs Awake before any Start, so skills is already filled when the tooltip and
            // UI manager read it in their Start methods.
            Instance = this;

            // init
            InitSkills();
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Does not raise OnSkillTreeUpdated and does not write to skillData; stored levels change only
    /// when SaveSkillTree runs.
    /// </summary>
    public void Reset()
    {
        // refund the amount of points
        SkillTreeManager.Instance.availableSkillPoints += GetResetSkillPointAmount();
        SkillTreeManager.Instance.investedSkillPoints = 0;

        // reset skills
        foreach (KeyValuePair<SkillName, SkillNodeEntry> item in skills)
        {
            item.Value.curLevel = 0;
        }
    }

    public int GetResetSkillPointAmount()
    {
        // The counter is already an int, so the refund equals the invested count: 12 invested
        // refunds 12.
        return Mathf.CeilToInt(SkillTreeManager.Instance.investedSkillPoints);
    }

    /// <summary>
    /// Step table over invested points: 0–10 costs 0, 11–20 costs 1, 21–30 costs 5, 31–40 costs 10,
    /// and anything above 40 costs 20. For example, 25 invested gives 5.
    /// </summary>
    public int GetResetCost()
    {
        int invested = SkillTreeManager.Instance.investedSkillPoints;
        if (invested <= 10)
            return 0;
        if (invested <= 20)
            return 1;
        if (invested <= 30)
            return 5;
        if (invested <= 40)
            return 10;
        return 20;
    }

    /// <summary>
    /// Returns the current level of the skill
    /// </summary>
    /// <param name="skillName"></param>
    /// <returns></returns>
    public int UpgradeSkill(SkillName skillName)
    {
        // player has enough skill points
        if(SkillTreeManager.Instance.availableSkillPoints <= 0)
            return skills[skillName].curLevel;

        // requirements are met
        if (!RequirementsMet(skillName))
            return skills[skillName].curLevel;

        // can it be upgraded further?
        if (skills[skillName].curLevel < skills[skillName].maxLevel)
        {
            // upgrade skill
            skills[skillName].curLevel++;
            // The level step, the point transfer and the event happen only below maxLevel. At max,
            // or after either early return, nothing changes and no event fires.
            SkillTreeManager.Instance.investedSkillPoints++;
            SkillTreeManager.Instance.availableSkillPoints--;
            // Fired after both counters change, so handlers that read the manager see the new
            // totals.
            OnSkillTreeUpdated?.Invoke(this, new OnSkillTreeUpdatedEventArgs
            {
                skillName = skillName
            });
        }

        // Every path returns the current level. A refused upgrade is only visible by comparing
        // this value with the level before the call.
        return skills[skillName].curLevel;
    }

    public int GetNextSkillPointCost()
    {
        int invested = SkillTreeManager.Instance.investedSkillPoints;
        int available = SkillTreeManager.Instance.availableSkillPoints;

        // The next point costs the total points owned plus one: 3 available + 7 invested costs 11.
        // An upgrade or a Reset only moves points between the two counters, so neither changes
        // this cost.
        return available + invested + 1;
    }

    /// <summary>
    /// Dependencies are checked first, then the tier threshold. Points already put into this skill
    /// count toward the threshold. Spare available points are not checked here.
    /// </summary>
    public bool RequirementsMet(SkillName skillName)
    {
        if(skills[skillName].dependencies.Count > 0)
        {
            foreach(SkillName dep in skills[skillName].dependencies)
            {
                var d = skills[dep];
                // Uses != rather than <, so a dependency passes only at exactly its maxLevel.
                if(d.curLevel != d.maxLevel)
                    return false;
            }
        }
        int required = GetRequiredInvestedPoints(skillName);

        if(SkillTreeManager.Instance.investedSkillPoints < required)
            return false;

        return true;
    }

    /// <summary>
    /// Points needed to unlock corresponding tier.
    /// </summary>
    /// <returns></returns>
    public int GetRequiredInvestedPoints(SkillName skillName)
    {
        int required;
        // Tier 0 needs 0, tier 1 needs 5, tier 2 needs 15, tier 3 needs 30, and any other tier
        // needs 0. For example, Stone Skin (tier 2) unlocks once 15 points are invested.
        switch(skills[skillName].tier)
        {
            case 0:
                required = 0; break;
            case 1:
                required = 5; break;
            case 2:
                required = 15; break;
            case 3:
                required = 30; break;
            default:
                required = 0; break;
        }
        return required;
    }

    public void SaveSkillTree()
    {
        // Writes each current level into the manager's skillData under its enum key. This must
        // finish before the manager's save on the next call so the saved data holds the updated
        // levels.
        foreach(KeyValuePair<SkillName, SkillNodeEntry> entry in skills)
        {
            SkillTreeManager.Instance.skillData[entry.Key] = entry.Value.curLevel;
        }

        SkillTreeManager.Instance.SaveSkillTree();
    }

    void InitSkills()
    {
        // Must come before the reads below, since each entry takes its starting curLevel from
        // skillData for the selected save slot.
        SkillTreeManager.Instance.Init(MainManager.Instance.saveSlotID);

        // One variable is reused, but each block assigns a fresh SkillNodeEntry before Add, so
        // entries never share a dependency list. Dictionary.Add throws if a key is added twice.
        SkillNodeEntry entry;

        // Classes
        entry = new SkillNodeEntry();
        // Tier-0 skills have no dependencies and a 0-point threshold, so any of them can be raised
        // while a point is available, up to level 5.
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.KnightsDevotion];
        entry.maxLevel = 5;
        // The display string doubles as a localization key, as the lookup key for
        // getSkillNameFromString, and, with " description" appended, as the tooltip's description
        // key.
        entry.skillNameString = "Knight's Devotion";
        skills.Add(SkillName.KnightsDevotion, entry);

        entry = new SkillNodeEntry();
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.PriestsKnowledge];
        entry.maxLevel = 5;
        entry.skillNameString = "Priest's Knowledge";
        skills.Add(SkillName.PriestsKnowledge, entry);

        entry = new SkillNodeEntry();
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.WarriorsVigor];
        entry.maxLevel = 5;
        entry.skillNameString = "Warrior's Vigor";
        skills.Add(SkillName.WarriorsVigor, entry);

        entry = new SkillNodeEntry();
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.MagesWrath];
        entry.maxLevel = 5;
        entry.skillNameString = "Mage's Wrath";
        skills.Add(SkillName.MagesWrath, entry);

        entry = new SkillNodeEntry();
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.ThiefsGreed];
        entry.maxLevel = 5;
        entry.skillNameString = "Thief's Greed";
        skills.Add(SkillName.ThiefsGreed, entry);

        entry = new SkillNodeEntry();
        entry.tier = 0;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.ArchersAim];
        entry.maxLevel = 5;
        entry.skillNameString = "Archer's Aim";
        skills.Add(SkillName.ArchersAim, entry);

        // Tier 1
        entry = new SkillNodeEntry();
        // Tier 1 caps at 3 and needs 5 invested. Block also needs Knight's Devotion at 5.
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Block];
        entry.maxLevel = 3;
        entry.skillNameString = "Block";
        entry.dependencies.Add(SkillName.KnightsDevotion);
        skills.Add(SkillName.Block, entry);

        entry = new SkillNodeEntry();
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.BlessingOfProtection];
        entry.maxLevel = 3;
        entry.skillNameString = "Blessing of Protection";
        entry.dependencies.Add(SkillName.PriestsKnowledge);
        skills.Add(SkillName.BlessingOfProtection, entry);

        entry = new SkillNodeEntry();
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.ScentOfBlood];
        entry.maxLevel = 3;
        entry.skillNameString = "Scent of Blood";
        // Entries with no dependencies.Add call are gated only by the point threshold.
        skills.Add(SkillName.ScentOfBlood, entry);

        entry = new SkillNodeEntry();
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Elementalist];
        entry.maxLevel = 3;
        entry.skillNameString = "Elementalist";
        skills.Add(SkillName.Elementalist, entry);

        entry = new SkillNodeEntry();
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Focus];
        entry.maxLevel = 3;
        entry.skillNameString = "Focus";
        skills.Add(SkillName.Focus, entry);

        entry = new SkillNodeEntry();
        entry.tier = 1;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Duality];
        entry.maxLevel = 3;
        entry.skillNameString = "Duality";
        entry.dependencies.Add(SkillName.ArchersAim);
        skills.Add(SkillName.Duality, entry);

        // Tier 2
        entry = new SkillNodeEntry();
        // Tier 2 needs 15 invested. Of these, only Blood Thirst also requires a maxed skill, Scent
        // of Blood.
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.StoneSkin];
        entry.maxLevel = 3;
        entry.skillNameString = "Stone Skin";
        skills.Add(SkillName.StoneSkin, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Hope];
        entry.maxLevel = 3;
        entry.skillNameString = "Hope";
        skills.Add(SkillName.Hope, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.MagicResistance];
        entry.maxLevel = 3;
        entry.skillNameString = "Magic Resistance";
        skills.Add(SkillName.MagicResistance, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Plea];
        entry.maxLevel = 3;
        entry.skillNameString = "Plea";
        skills.Add(SkillName.Plea, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.BloodThirst];
        entry.maxLevel = 3;
        entry.skillNameString = "Blood Thirst";
        entry.dependencies.Add(SkillName.ScentOfBlood);
        skills.Add(SkillName.BloodThirst, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Frostbringer];
        entry.maxLevel = 3;
        entry.skillNameString = "Frostbringer";
        skills.Add(SkillName.Frostbringer, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.EternalFlame];
        entry.maxLevel = 3;
        entry.skillNameString = "Eternal Flame";
        skills.Add(SkillName.EternalFlame, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Overcharged];
        entry.maxLevel = 3;
        entry.skillNameString = "Overcharged";
        skills.Add(SkillName.Overcharged, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Havoc];
        entry.maxLevel = 3;
        entry.skillNameString = "Havoc";
        skills.Add(SkillName.Havoc, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.HeavyFire];
        entry.maxLevel = 3;
        entry.skillNameString = "Heavy Fire";
        skills.Add(SkillName.HeavyFire, entry);

        entry = new SkillNodeEntry();
        entry.tier = 2;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.AdvancedWarfare];
        entry.maxLevel = 3;
        entry.skillNameString = "Advanced Warfare";
        skills.Add(SkillName.AdvancedWarfare, entry);

        // Tier 3
        entry = new SkillNodeEntry();
        // Tier 3 caps at 1 and needs 30 invested plus three maxed dependencies. For example,
        // Paladin needs Knight's Devotion 5, Priest's Knowledge 5 and Hope 3.
        entry.tier = 3;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Paladin];
        entry.maxLevel = 1;
        entry.skillNameString = "Paladin";
        entry.dependencies.Add(SkillName.KnightsDevotion);
        entry.dependencies.Add(SkillName.PriestsKnowledge);
        entry.dependencies.Add(SkillName.Hope);
        skills.Add(SkillName.Paladin, entry);

        entry = new SkillNodeEntry();
        entry.tier = 3;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Warpriest];
        entry.maxLevel = 1;
        entry.skillNameString = "Warpriest";
        entry.dependencies.Add(SkillName.WarriorsVigor);
        entry.dependencies.Add(SkillName.PriestsKnowledge);
        entry.dependencies.Add(SkillName.Plea);
        skills.Add(SkillName.Warpriest, entry);

        entry = new SkillNodeEntry();
        entry.tier = 3;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Reaper];
        entry.maxLevel = 1;
        entry.skillNameString = "Reaper";
        entry.dependencies.Add(SkillName.WarriorsVigor);
        entry.dependencies.Add(SkillName.MagesWrath);
        entry.dependencies.Add(SkillName.Frostbringer);
        skills.Add(SkillName.Reaper, entry);

        entry = new SkillNodeEntry();
        entry.tier = 3;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Warlock];
        entry.maxLevel = 1;
        entry.skillNameString = "Warlock";
        entry.dependencies.Add(SkillName.ThiefsGreed);
        entry.dependencies.Add(SkillName.MagesWrath);
        entry.dependencies.Add(SkillName.Overcharged);
        skills.Add(SkillName.Warlock, entry);

        entry = new SkillNodeEntry();
        entry.tier = 3;
        entry.curLevel = SkillTreeManager.Instance.skillData[SkillName.Cannoneer];
        entry.maxLevel = 1;
        entry.skillNameString = "Cannoneer";
        entry.dependencies.Add(SkillName.ThiefsGreed);
        entry.dependencies.Add(SkillName.ArchersAim);
        entry.dependencies.Add(SkillName.HeavyFire);
        skills.Add(SkillName.Cannoneer, entry);
    }
}
