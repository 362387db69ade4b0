/*
 * A title-screen settings button. On click, TitleScreenManager saves and resets the collected
 * gems, and then the pause scene loads additively. Its text label shows only while hovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ButtonSettingsTitle : IconButton
{ 
    public GameObject buttonTextObject;
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }

    protected override void Awake() { }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
        buttonTextObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        TitleScreenManager.Instance.SaveAndResetCollectedGems();
        // Additive loading keeps the current scene loaded underneath.
        SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
    }
}
