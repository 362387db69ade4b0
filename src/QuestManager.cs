using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The daily quests of the quest banners (one per banner index), the rerolls left today, and the
/// rune rewards collected. Quests reset each day at midnight UTC; everything is stored in its own
/// save file ("quests.save") together with the time of the last reset, so a restart keeps it.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public static QuestManager Instance;

    /// <summary>
    /// Number of quest banners (BannerQuest.slotID 0 to 2); each index is a key of currentQuests.
    /// </summary>
    public const int QUEST_SLOTS = 3;
    public const int DAILY_REROLLS = 3;
    private const string SAVE_IDENTIFIER = "quests.save";

    /// <summary>
    /// A null quest marks a banner that rolls a new quest when it starts.
    /// </summary>
    [HideInInspector] public Dictionary<int, Quest> currentQuests = new Dictionary<int, Quest>();
    [HideInInspector] public int dailyRerolls;
    [HideInInspector] public List<Rune> questRewardRunes = new List<Rune>();

    private DateTime _lastResetUtc = DateTime.MinValue;
    private bool _progressUnsaved = false;

    [Serializable]
    public class SavedQuest
    {
        public int slotID;
        public Quest.QuestType questType;
        public string questInfo;
        public int targetQuantity;
        public int currentQuantity;
        public string targetName;
        public bool rewardCollected;
        public Rune rewardRune;
    }

    [Serializable]
    public class QuestSaveData
    {
        public long lastResetTicks;
        public int dailyRerolls;
        public List<SavedQuest> quests = new List<SavedQuest>();
        public List<Rune> rewardRunes = new List<Rune>();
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
        for (int i = 0; i < QUEST_SLOTS; i++)
        {
            currentQuests.Add(i, null);
        }
        // MainManager (execution order -10) has set up the platform handler by now.
        Load();
    }

    void Start()
    {
        if (Instance != this)
        {
            return;
        }
        CheckDailyReset();
        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }
    }

    // Progress tracked in a battle is written when its scene goes, and everything on quit.
    private void OnSceneUnloaded(Scene scene)
    {
        if (_progressUnsaved)
        {
            SaveCurrentQuestsAndRewards();
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            SaveCurrentQuestsAndRewards();
        }
    }

    private void OnApplicationQuit()
    {
        SaveCurrentQuestsAndRewards();
    }

    private void Load()
    {
        QuestSaveData data = MainManager.PlatformHandler.Load(SAVE_IDENTIFIER, new QuestSaveData());
        if (data == null)
        {
            return;
        }
        _lastResetUtc = new DateTime(Math.Clamp(data.lastResetTicks, DateTime.MinValue.Ticks, DateTime.MaxValue.Ticks), DateTimeKind.Utc);
        dailyRerolls = data.dailyRerolls;
        if (data.quests != null)
        {
            foreach (SavedQuest saved in data.quests)
            {
                if (saved == null || !currentQuests.ContainsKey(saved.slotID))
                {
                    continue;
                }
                Quest quest = new Quest(saved.questType, saved.questInfo);
                quest.targetQuantity = saved.targetQuantity;
                quest.currentQuantity = saved.currentQuantity;
                quest.targetName = saved.targetName;
                quest.rewardCollected = saved.rewardCollected;
                quest.rewardRune = saved.rewardRune;
                currentQuests[saved.slotID] = quest;
            }
        }
        questRewardRunes = data.rewardRunes ?? new List<Rune>();
    }

    public void SaveCurrentQuestsAndRewards()
    {
        QuestSaveData data = new QuestSaveData();
        data.lastResetTicks = _lastResetUtc.Ticks;
        data.dailyRerolls = dailyRerolls;
        foreach (KeyValuePair<int, Quest> pair in currentQuests)
        {
            Quest quest = pair.Value;
            if (quest == null)
            {
                continue;
            }
            data.quests.Add(new SavedQuest
            {
                slotID = pair.Key,
                questType = quest.questType,
                questInfo = quest.questInfo,
                targetQuantity = quest.targetQuantity,
                currentQuantity = quest.currentQuantity,
                targetName = quest.targetName,
                rewardCollected = quest.rewardCollected,
                rewardRune = quest.rewardRune
            });
        }
        data.rewardRunes = questRewardRunes;
        MainManager.PlatformHandler.Save(SAVE_IDENTIFIER, data);
        _progressUnsaved = false;
    }

    /// <summary>
    /// On the first check of a new UTC day every banner gets a new quest from QuestDatabase (or, if
    /// the database is not up yet, rolls it itself when it starts) and the rerolls are refilled.
    /// </summary>
    public void CheckDailyReset()
    {
        DateTime now = DateTime.UtcNow;
        if (now.Date <= _lastResetUtc.Date)
        {
            return;
        }
        foreach (int slotID in currentQuests.Keys.ToList())
        {
            currentQuests[slotID] = null;
        }
        if (QuestDatabase.Instance != null)
        {
            // GetRandomQuest stores each pick in its slot and skips targets already taken.
            foreach (int slotID in currentQuests.Keys.ToList())
            {
                QuestDatabase.Instance.GetRandomQuest(slotID);
            }
        }
        dailyRerolls = DAILY_REROLLS;
        _lastResetUtc = now;
        SaveCurrentQuestsAndRewards();
    }

    /// <summary>
    /// Time to the next midnight UTC; zero while a reset is due but not yet checked.
    /// </summary>
    public TimeSpan GetTimeUntilReset()
    {
        DateTime now = DateTime.UtcNow;
        if (now.Date > _lastResetUtc.Date)
        {
            return TimeSpan.Zero;
        }
        return now.Date.AddDays(1) - now;
    }

    /// <summary>
    /// Advances every open quest of this type whose target is the given name: an orc name (Hunt),
    /// a formation (Strategy), an artifact title (Collect), a damage type (Vanquish), a rarity
    /// (Forging, Disassembling) or a recipe/item title (Crafting).
    /// </summary>
    public void TrackQuest(Quest.QuestType questType, string targetName, int amount = 1)
    {
        foreach (Quest quest in currentQuests.Values)
        {
            if (quest != null && quest.questType == questType && quest.targetName == targetName && !quest.IsComplete())
            {
                quest.IncreaseQuantity(amount);
                _progressUnsaved = true;
            }
        }
    }

    /// <summary>
    /// A killed enemy counts for a Hunt quest on its exact name ("Hammer Orc") and for a Wanted
    /// quest when its name ends with the wanted title ("Grishnak The Vicious").
    /// </summary>
    public void TrackHuntOrWantedQuest(string enemyName)
    {
        if (string.IsNullOrEmpty(enemyName))
        {
            return;
        }
        TrackQuest(Quest.QuestType.Hunt, enemyName);
        foreach (Quest quest in currentQuests.Values)
        {
            if (quest != null && quest.questType == Quest.QuestType.Wanted && !string.IsNullOrEmpty(quest.targetName)
                && enemyName.EndsWith(quest.targetName, StringComparison.Ordinal) && !quest.IsComplete())
            {
                quest.IncreaseQuantity(1);
                _progressUnsaved = true;
            }
        }
    }
}
