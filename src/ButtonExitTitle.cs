using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Quit button; gems are saved before the app exits.
/// </summary>
public class ButtonExitTitle : IconButton
{
    public GameObject exitPopout;
    public GameObject buttonTextObject;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }

    protected override void Awake()
    {
        // awake isnt used here because the highlighting effect for the buttons is not used on the mainmenu
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
        buttonTextObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        // Saving first matters because Quit ends the app.
        TitleScreenManager.Instance.SaveAndResetCollectedGems();
        Application.Quit();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        { return; }

        base.Update();

        // Escape quits only when the title screen is the only loaded scene.
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() == 1 // only let this listen to input if the title screen is the only open scene
            && Input.GetKeyDown(KeyCode.Escape))
        {
            SymbolClicked();
        }
    }
}
