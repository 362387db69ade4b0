/*
 * Shows one quest slot on a quest board and handles its reward and reroll. Start takes the slot's
 * quest from QuestManager by slotID, or rolls a new one. UpdateQuestStatus then fills the title
 * and progress text. CheckQuestStatus sets the reward, "completed", "take" and reroll objects and
 * the banner sprite from the quest's completion and collection flags. RewardCollected pays out the
 * quest's rune or gems and marks the quest collected, and RerollButton spends one daily reroll to
 * replace the quest. Every method reads the cached _quest and _rune, which Start or
 * InitializeNewQuest must set first.
 */
using System.Collections.Generic;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BannerQuest : MonoBehaviour
{
    /// <summary>
    /// Index into QuestManager.currentQuests, and the value passed to the quest database when a new
    /// quest is rolled.
    /// </summary>
    public int slotID = 0;

    public TMP_Text questTitle;
    public TMP_Text questInfo;
    public TMP_Text completedText;
    public TMP_Text takeText;
    public RewardRune rewardRune;
    public RewardChest rewardChest;
    public GameObject rerollButtonObject;

    public Sprite questBannerActive;
    public Sprite questBannerCompleted;

    /// <summary>
    /// Null means the reward is gems, shown as a chest; a rune is shown instead when the quest
    /// carries one.
    /// </summary>
    private Rune _rune = null;
    private Quest _quest;
    /// <summary>
    /// Set at the end of Start so OnEnable can tell whether _quest has been loaded.
    /// </summary>
    private bool _isInitialized = false;

    private Image _bannerImage;

    private void Awake()
    {
        _bannerImage = GetComponent<Image>();
    }

    private void Start()
    {
        _quest = QuestManager.Instance.currentQuests[slotID];
        // A null entry means this slot has no quest yet, so a random one is created; otherwise the
        // saved rune reward is restored and shown.
        if (_quest == null)
        {
            InitializeNewQuest();
        }
        else
        {
            _rune = _quest.rewardRune;
            rewardRune.UpdateItem(_rune);
        }
        UpdateQuestStatus();
        _isInitialized = true;
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before the first Start, while _quest is still null, so the refresh
        // waits until Start has run; later re-enables redraw progress that may have changed while
        // the panel was hidden.
        if (_isInitialized)
        {
            UpdateQuestStatus();
        }
    }

    private void UpdateQuestStatus()
    {
        questTitle.text = LocalizationManager.Instance.GetLocalizedString("Quests", _quest.questType.ToString());
        questInfo.text = this.GetLocalizedInfoString(_quest);

        this.CheckQuestStatus();
    }

    private void CheckQuestStatus()
    {
        // Both reward visuals are hidden first, so at most one of them ends up active.
        rewardRune.gameObject.SetActive(false);
        rewardChest.gameObject.SetActive(false);
        // There are three states. Complete and unclaimed shows the reward and the take prompt.
        // Complete and claimed shows the completed text. Incomplete shows only the reroll button,
        // so rerolling is unavailable once the quest is complete.
        if (_quest.IsComplete())
        {
            if (_quest.rewardCollected == false)
            {
                completedText.gameObject.SetActive(false);
                if (_rune == null)
                {
                    rewardChest.gameObject.SetActive(true);
                }
                else
                {
                    rewardRune.gameObject.SetActive(true);
                }
                takeText.gameObject.SetActive(true);
            }
            else
            {
                completedText.gameObject.SetActive(true);
                takeText.gameObject.SetActive(false);
            }

            rerollButtonObject.SetActive(false);
            _bannerImage.sprite = questBannerCompleted;
        }
        else
        {
            completedText.gameObject.SetActive(false);
            takeText.gameObject.SetActive(false);

            rerollButtonObject.SetActive(true);
            _bannerImage.sprite = questBannerActive;
        }
    }

    public bool CanCollectReward()
    {
        // True only for a finished quest whose reward has not been taken; RewardCollected itself
        // does not test this.
        return _quest.IsComplete() && _quest.rewardCollected == false;
    }

    /// <summary>
    /// A rune reward is added to QuestManager.questRewardRunes; with no rune the quest pays
    /// gemReward gems, which is 100 unless the caller passes another amount.
    /// </summary>
    public void RewardCollected(int gemReward = 100)
    {
        SoundManager.Instance.PlaySound("buy");
        if (_rune != null)
        {
            QuestManager.Instance.questRewardRunes.Add(_rune);
        }
        else
        {
            SaveDataManager.Instance.GrantGems(gemReward);
        }
        _quest.rewardCollected = true;

        completedText.gameObject.SetActive(true);
        takeText.gameObject.SetActive(false);

        this.rerollButtonObject.SetActive(false);

        // Progress is saved here only while the event scene is loaded.
        if (SceneControlManager.Instance.IsSceneLoaded("EventScene"))
        {
            SaveDataManager.Instance.SaveProgress(true);
        }

        // The take text and reroll button have just changed visibility, so the navigation layer
        // rebuilds its list of selectable elements.
        NavigationLayer.CurrentLayer.RegatherSelectables();
    }

    private void InitializeNewQuest()
    {
        // A freshly rolled quest never carries a rune, so the chest is always shown and
        // _quest.rewardRune is cleared to match.
        _quest = QuestDatabase.Instance.GetRandomQuest(slotID);
        _rune = null;
        rewardRune.gameObject.SetActive(false);
        rewardChest.gameObject.SetActive(true);
        _quest.rewardRune = _rune;
        this.UpdateQuestStatus();
        this.rerollButtonObject.SetActive(true);
        this.completedText.gameObject.SetActive(false);
    }

    public void RerollButton()
    {
        // Does nothing when no daily rerolls remain; otherwise it spends one, replaces the quest
        // and saves the quest list.
        if (QuestManager.Instance.dailyRerolls > 0)
        {
            QuestManager.Instance.dailyRerolls--;
            this.InitializeNewQuest();
            QuestManager.Instance.SaveCurrentQuestsAndRewards();
        }
    }

    public static T GetRandomEnumValue<T>() where T : System.Enum
    {
        var values = System.Enum.GetValues(typeof(T));
        // Random.Range with int arguments excludes its upper bound, so index runs from 0 to Length
        // - 1 and each declared value can be picked.
        int index = Random.Range(0, values.Length);
        return (T)values.GetValue(index);
    }


    public string GetLocalizedInfoString(Quest quest)
    {
        string text = "";

        // Progress such as "3/10" inside a color tag; most quest templates take it as format
        // argument {0}.
        string questText = "<color=#40c4ffff>" + quest.currentQuantity.ToString() + "/" + quest.targetQuantity.ToString() + "</color>";

        // Each type formats its localized template with different arguments and tables; a type
        // with no case here yields an empty string.
        switch (quest.questType)
        {
            case Quest.QuestType.Hunt:
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText, LocalizationManager.Instance.GetLocalizedString("Orcs", quest.targetName));
                break;
            case Quest.QuestType.Wanted:
                // Wanted quests show no count, so the target name is argument {0} here rather than
                // {1}.
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), LocalizationManager.Instance.GetLocalizedString("Orcs", quest.targetName));
                break;
            case Quest.QuestType.Collect:
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText, LocalizationManager.Instance.GetLocalizedString("Artifacts", quest.targetName));
                break;
            case Quest.QuestType.Strategy:
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText, LocalizationManager.Instance.GetLocalizedString("Battle Preparation", quest.targetName));

                // Only the first line of the target's description is added, in a smaller font,
                // below the main text.
                string description = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", quest.targetName + " description");
                string firstPart = description.Split("\n")[0];
                text += "\n<size=75%>" + firstPart + "</size>";
                break;
            case Quest.QuestType.Vanquish:
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText, LocalizationManager.Instance.GetLocalizedString("Classes and Stats", quest.targetName));
                break;

            case Quest.QuestType.Forging:
                // The item name is wrapped in the color for its rarity, looked up from the same
                // targetName.
                string forgingRarityElement = "<color=" + ItemHelpers.Instance.GetRarityColorHex(quest.targetName) + ">";
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText,
                    forgingRarityElement + LocalizationManager.Instance.GetLocalizedString("Items", quest.targetName) + "</color>");
                break;

            case Quest.QuestType.Disassembling:
                string disaRarityElement = "<color=" + ItemHelpers.Instance.GetRarityColorHex(quest.targetName) + ">";

                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText,
                    disaRarityElement + LocalizationManager.Instance.GetLocalizedString("Items", quest.targetName) + "</color>");
                break;

            case Quest.QuestType.Crafting:
                // The target name is searched in both the Items and Artifacts tables, since it may
                // belong to either.
                text += string.Format(LocalizationManager.Instance.GetLocalizedString("Quests", quest.questInfo), questText,
                    LocalizationManager.Instance.SearchLocalizedString(quest.targetName, new List<string> { "Items", "Artifacts" }));

                // The first three ingredients of the target's forge recipe are listed on their own
                // yellow lines. targetName must be a key of ForgeRecipeItems with at least three
                // entries, or the lookup throws.
                text += "\n<size=75%><color=yellow>" + LocalizationManager.Instance.SearchLocalizedString(DwarfDatabase.ForgeRecipeItems[quest.targetName][0], new List<string> { "Items", "Artifacts" });
                text += "\n" + LocalizationManager.Instance.SearchLocalizedString(DwarfDatabase.ForgeRecipeItems[quest.targetName][1], new List<string> { "Items", "Artifacts" });
                text += "\n" + LocalizationManager.Instance.SearchLocalizedString(DwarfDatabase.ForgeRecipeItems[quest.targetName][2], new List<string> { "Items", "Artifacts" });
                text += "</color></size>";
                break;
        }
        return text;
    }
}
