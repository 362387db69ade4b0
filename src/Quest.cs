/// <summary>
/// Tracks one quest's progress: currentQuantity counts toward targetQuantity (default 1),
/// IsComplete compares the two, and IncreaseQuantity adds progress but clamps it to the target, so
/// a finished quest holds at exactly its target.
/// </summary>
[System.Serializable]
public class Quest
{
    public enum QuestType
    {
        Hunt,
        Wanted,
        Strategy,
        Collect,
        Vanquish,
        Forging,
        Crafting,
        Disassembling,
    }
    public QuestType questType;
    public string questInfo;
    public int targetQuantity = 1;
    public int currentQuantity;
    public string targetName;
    public bool rewardCollected;
    
    public Rune rewardRune;

    public Quest(QuestType questType, string questInfo)
    {
        this.questType = questType;
        this.questInfo = questInfo;
    }

    public bool IsComplete()
    {
        return currentQuantity >= targetQuantity;
    }

    public void IncreaseQuantity(int amount = 1)
    {
        currentQuantity += amount;
        if (currentQuantity > targetQuantity)
        {
            currentQuantity = targetQuantity;
        }
    }
}
