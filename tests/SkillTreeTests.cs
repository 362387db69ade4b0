// Skill tree (jobs 49–50): nothing in the game loads the SkillsScene, so these load it over the
// title as the engine would, and drive its buttons and skill symbols.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SkillTreeTests : GameTest
{
    ButtonsSkills OpenSkills(int gems)
    {
        Boot();
        // Gems are set before the scene loads, so the skill tree starts with this amount.
        SaveDataManager.Instance.globalData.gems = gems;
        SceneManager.LoadScene("SkillsScene", LoadSceneMode.Additive);
        Until(() => SceneLoaded("SkillsScene"));
        Frames(2);
        return Find<ButtonsSkills>();
    }

    static int Level(SkillTree.SkillName skill) => SkillTree.Instance.skills[skill].curLevel;

    [Fact]
    public void SkillPointsAreBoughtWithGemsAtOneMoreThanThePointsOwnedWhileTheGemsLast()
    {
        var buttons = OpenSkills(4);
        // Each point costs one more than the points owned: 1 and then 2 leave 1 of the 4 gems, so
        // the third purchase, costing 3, is refused.
        for (int i = 0; i < 3; i++) buttons.BuyButton();
        Assert.Equal((1, 2), (SkillTreeManager.Instance.gems, SkillTreeManager.Instance.availableSkillPoints));
        Assert.Contains("3", Find<UIManagerSkills>().costText.text);
        NoExceptions();
    }

    [Fact]
    public void SkillsAreLearnedOnceTheirRequirementsAreMetResetAndSavedOnLeaving()
    {
        var buttons = OpenSkills(21);
        // Six points cost 1 + 2 + 3 + 4 + 5 + 6 = 21, all the gems.
        for (int i = 0; i < 6; i++) buttons.BuyButton();
        var symbols = Object.FindObjectsOfType<SkillSymbol>();
        var knight = symbols.Single(s => s.skillNameString == "Knight's Devotion");
        var block = symbols.Single(s => s.skillNameString == "Block");
        Click(block);
        // Block stays unlearned until Knight's Devotion has been raised.
        Assert.Equal(0, Level(SkillTree.SkillName.Block));
        for (int i = 0; i < 5; i++) Click(knight);
        Click(block);
        // Five points in Knight's Devotion and one in Block use all six, so the second Block click
        // is refused.
        Click(block);
        Assert.Equal((5, 1, 0), (Level(SkillTree.SkillName.KnightsDevotion), Level(SkillTree.SkillName.Block), SkillTreeManager.Instance.availableSkillPoints));

        buttons.ResetButton();
        Assert.True(buttons.resetPopout.activeSelf);
        buttons.ConfirmReset();
        Assert.Equal((0, 6), (Level(SkillTree.SkillName.KnightsDevotion), SkillTreeManager.Instance.availableSkillPoints));
        Click(knight);
        buttons.BackButton();
        Until(() => SceneLoaded("ClanScene") && !SceneLoaded("SkillsScene"));
        // Reloads the slot's saved skills, which show that the point learned after the reset was
        // saved on leaving.
        SkillTreeManager.Instance.Init(MainManager.Instance.saveSlotID);
        Assert.Equal((1, 5), (SkillTreeManager.Instance.skillData[SkillTree.SkillName.KnightsDevotion], SkillTreeManager.Instance.availableSkillPoints));
        NoExceptions();
    }
}
