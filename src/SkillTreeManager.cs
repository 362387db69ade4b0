using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the skill tree of one save slot: the level of every skill, the free and the spent skill
/// points, and the gems the skills scene spends. The tree is stored in its own save file per slot
/// ("skillTree_&lt;slot&gt;.save"); the gems stay in the global save data.
/// </summary>
public class SkillTreeManager : MonoBehaviour
{
    public static SkillTreeManager Instance;

    [HideInInspector] public Dictionary<SkillTree.SkillName, int> skillData = new Dictionary<SkillTree.SkillName, int>();
    [HideInInspector] public int availableSkillPoints;
    [HideInInspector] public int investedSkillPoints;
    [HideInInspector] public int gems;
    [HideInInspector] public bool canReset = false;

    private int _slotID = 0;

    [Serializable]
    public class SkillLevel
    {
        public string skill;
        public int level;
    }

    [Serializable]
    public class SkillTreeSaveData
    {
        public int availableSkillPoints;
        public List<SkillLevel> skills = new List<SkillLevel>();
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Every skill has a key from the start, so skill effects read level 0 before any Init.
        ClearSkillData();
    }

    private static string GetSaveIdentifier(int slotID)
    {
        return "skillTree_" + slotID + ".save";
    }

    private void ClearSkillData()
    {
        skillData.Clear();
        foreach (SkillTree.SkillName skillName in Enum.GetValues(typeof(SkillTree.SkillName)))
        {
            skillData.Add(skillName, 0);
        }
    }

    /// <summary>
    /// Loads the slot's tree. Invested points are the sum of the saved levels, so a refund on reset
    /// always matches the levels taken back. Gems come from the global save data.
    /// </summary>
    public void Init(int slotID)
    {
        _slotID = slotID;
        ClearSkillData();
        SkillTreeSaveData data = MainManager.PlatformHandler.Load(GetSaveIdentifier(slotID), new SkillTreeSaveData());
        availableSkillPoints = 0;
        investedSkillPoints = 0;
        if (data != null)
        {
            availableSkillPoints = Mathf.Max(0, data.availableSkillPoints);
            if (data.skills != null)
            {
                foreach (SkillLevel entry in data.skills)
                {
                    SkillTree.SkillName skillName;
                    if (entry == null || !Enum.TryParse(entry.skill, out skillName) || entry.level <= 0)
                    {
                        continue;
                    }
                    skillData[skillName] = entry.level;
                    investedSkillPoints += entry.level;
                }
            }
        }
        gems = SaveDataManager.Instance.globalData.gems;
        // Same rule as the rune circle reset (BannerSlot.SkillButton): only a clan that has not
        // progressed past level 1 may reset.
        canReset = SaveDataManager.Instance.GetGameData(slotID).level <= 1;
    }

    /// <summary>
    /// The skill's per-level numbers (SkillDescriptions.SkillScalingNumbers) times its current
    /// level; e.g. Frostbringer at level 2 gives [6, 60]. A skill without numbers gives an empty
    /// list.
    /// </summary>
    public List<float> GetSkillNumbers(SkillTree.SkillName skillName)
    {
        int level;
        skillData.TryGetValue(skillName, out level);
        List<float> numbers = new List<float>();
        foreach (int perLevel in SkillDescriptions.SkillScalingNumbers[skillName])
        {
            numbers.Add(perLevel * level);
        }
        return numbers;
    }

    /// <summary>
    /// Writes the slot's tree to its file and the gems left back to the global save data.
    /// </summary>
    public void SaveSkillTree()
    {
        SkillTreeSaveData data = new SkillTreeSaveData();
        data.availableSkillPoints = availableSkillPoints;
        foreach (KeyValuePair<SkillTree.SkillName, int> entry in skillData)
        {
            data.skills.Add(new SkillLevel { skill = entry.Key.ToString(), level = entry.Value });
        }
        MainManager.PlatformHandler.Save(GetSaveIdentifier(_slotID), data);

        SaveDataManager.Instance.globalData.gems = gems;
        SaveDataManager.Instance.SaveGlobalData(false);
    }
}
