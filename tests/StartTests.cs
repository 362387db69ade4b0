/*
 * Checks the game's two entry paths. Booting reaches the title with the bootstrap scene gone, the
 * platform handler initialised, two player dwarves and the menu theme playing. A new clan on slot
 * 1, started from its banner through the difficulty and tutorial popouts, reaches the event scene
 * in Glory mode with two dwarves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootReachesTheTitleWithTheBootstrapSceneUnloaded()
    {
        Boot();
        Assert.True(SceneLoaded("TitleScene"));
        Assert.False(SceneLoaded("Bootstrap"));
        Assert.True(MainManager.PlatformHandler.Initialized);
        Assert.IsType<Platforms.Handler.SteamHandler>(MainManager.PlatformHandler);
        Assert.Equal(2, MainManager.Instance.playerDwarfs.Count);
        Assert.Equal("menu", SoundManager.Instance.GetThemeString());
        Assert.True(SoundManager.Instance.musicAudio.isPlaying);
        NoExceptions();
    }

    [Fact]
    public void ANewClanIsStartedFromTheTitleThroughTheClanSelection()
    {
        Boot();
        OpenClans();
        Click(Banner(1).GetComponentInChildren<ButtonSelectClan>());
        var difficulty = Find<DifficultyPopout>();
        Assert.True(difficulty.gameObject.activeSelf);
        difficulty.NormalButton();
        var tutorial = Find<TutorialPopout>();
        Assert.True(tutorial.gameObject.activeSelf);
        tutorial.DeclineTutorial();
        Until(() => SceneLoaded("EventScene"));

        Assert.Equal(1, MainManager.Instance.saveSlotID);
        Assert.Equal("Glory", SaveDataManager.Instance.GetModeForClan());
        Assert.Equal(2, MainManager.Instance.playerDwarfs.Count);
        NoExceptions();
    }
}
