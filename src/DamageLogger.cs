using System.Collections.Generic;

public class DamageLogger
{
    /// <summary>
    /// Oldest entry sits at the front, so dequeuing always drops the earliest damage.
    /// </summary>
    private Queue<DamageLogContainer> logQueue = new Queue<DamageLogContainer>();
    private const int MaxEntries = 10; // Maximum number of damage entries to store

    // Method to add a damage entry to the log
    public void LogDamage(DamageLogContainer damageEntry)
    {
        logQueue.Enqueue(damageEntry);

        // Ensure the log never exceeds the maximum number of entries
        if (logQueue.Count > MaxEntries)
        {
            // Only one entry is added per call, so removing one keeps the count at MaxEntries.
            logQueue.Dequeue(); // Remove the oldest entry
        }
    }

    // Method to retrieve logs for UI display
    public IEnumerable<DamageLogContainer> GetLogs()
    {
        // Returns the live queue, so entries logged later also show up when it is enumerated
        // again.
        return logQueue;
    }

    // Method to generate a localized and formatted log of damage sources for an entity
    public string GenerateFormattedAndLocalizedLog()
    {
        string log = "";
        foreach (var entry in logQueue)
        {
            // Convert timestamp to minutes:seconds.ms format
            float totalBattleTime = (float)entry.timestamp;
            // Example: a timestamp of 90.5 gives 1 minute and 30.5 seconds, shown as "1:30.5".
            int minutes = (int)(totalBattleTime / 60);
            float seconds = totalBattleTime % 60;
            string formattedTime = string.Format("{0}:{1:00.0}",minutes,seconds);

            // Get the localized damage type
            string damageType = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", entry.damageType);

            // Find the Weapon info within the LocalizationManager; we must pass the texts of the source (eg 'Magic Brooch'), and the specified tables of localization where to look
            List<string> tables = new List<string>();
            // The source text is searched across all of these tables because it may name an
            // artifact, rune, item, ability or raid effect.
            tables.Add("Artifacts");
            tables.Add("Classes and Stats");
            tables.Add("Runes");
            tables.Add("Battle Results");
            tables.Add("Ultimates and Passives");
            tables.Add("Items");
            tables.Add("Raid");
            string damageSource = LocalizationManager.Instance.SearchLocalizedString(entry.damageSource,tables);

            // "[1:30.5] Sword of Fury (Barrier): 5
            log += $"[{formattedTime}] {damageSource} ({damageType}): {entry.damageAmount}\n";
        }

        // Empty when nothing has been logged yet.
        return log;
    }
}
