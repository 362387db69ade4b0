// Localization rules: text comes from the shipped string tables; what they lack reads as its key.
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void AnEntryIsReadFromItsTableFileAndAMissingOneIsAnsweredWithTheKey()
    {
        Boot();
        var l = LocalizationManager.Instance;
        // A table and key that both exist give the stored text as it is, with its {0}/{1}
        // placeholders and line break not yet filled in.
        Assert.Equal("Veteran chance: {0}\nRerolls towards a certain veteran: {1}", l.GetLocalizedString("Battle Preparation", "VETERAN_INFO"));
        // SearchLocalizedString takes a list of table names and resolves the key from one of them,
        // so the caller need not know which table holds it.
        Assert.Equal("Defeat the wanted {0}", l.SearchLocalizedString("QUEST_INFO_WANTED", new() { "Items", "Quests" }));
        // There is no fallback text for a key missing from an existing table, or for any key in a
        // missing table: the key itself comes back, as the next line also shows.
        Assert.Equal("NO_SUCH_KEY", l.GetLocalizedString("Battle Preparation", "NO_SUCH_KEY"));
        Assert.Equal("VETERAN_INFO", l.GetLocalizedString("No Such Table", "VETERAN_INFO"));
        Assert.Equal("Hammer Orc", l.SearchLocalizedString("Hammer Orc", new() { "Items", "Quests" }));
        // LocalizationEntryExists reports false here, where a lookup would fall back to returning
        // the key.
        Assert.False(l.LocalizationEntryExists("Switch", "VETERAN_INFO"));
        NoExceptions();
    }
}
