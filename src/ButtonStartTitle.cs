/*
 * A start button that saves and resets the title screen's collected gems, then loads the clan
 * scene additively on top of the current scene.
 */
using UnityEngine.SceneManagement;

public class ButtonStartTitle : IconButton
{
    protected override void Awake() { }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        TitleScreenManager.Instance.SaveAndResetCollectedGems();
        SceneManager.LoadScene(SceneControlManager.CLAN_ID, LoadSceneMode.Additive);
    }
} 
