// Formation (job 51): the active formation chosen in the FormationScene of a run.
using System.Linq;
using UnityEngine;
using Xunit;

public class FormationTests : GameTest
{
    [Fact]
    public void TheActiveFormationIsChosenInTheFormationScene()
    {
        NewClan();
        OpenHall(NavigationOption.Formation, "FormationScene");
        var group = Find<ActiveFormationGroup>();
        // A new clan starts in FreeForAll. Clicking Phalanx sets the manager's formation and gives
        // that button the active sprite.
        Assert.Equal(MainManager.ActiveFormation.FreeForAll, group.selectedButton.activeFormation);

        Click(group.formationButtons.Single(b => b.activeFormation == MainManager.ActiveFormation.Phalanx));
        Assert.Equal(MainManager.ActiveFormation.Phalanx, MainManager.Instance.activeFormation);
        Assert.Equal(group.buttonActive, group.selectedButton.background.sprite);

        // A gamepad's view bumpers here, where the navigation lists no symbol, do nothing.
        MainManager.CurrentControlScheme = Common.EControlScheme.Gamepad;
        // The view actions are pressed on Rewired player 0 under the gamepad scheme, with two
        // frames after each press and release so they are read.
        var pad = Rewired.ReInput.players.GetPlayer(0);
        foreach (var action in new[] { RewiredConsts.Action.PreviousView, RewiredConsts.Action.NextView })
        {
            pad.Press(action); Frames(2);
            pad.Release(action); Frames(2);
        }
        Assert.True(SceneLoaded("FormationScene"));
        // The scene is still loaded after the bumpers, and Escape then unloads it.
        Input.Press(KeyCode.Escape);
        Until(() => !SceneLoaded("FormationScene"));
        NoExceptions();
    }
}
