/*
 * Title-screen button that shows buttonTextObject only while hovered. On click it activates the
 * credits popout and deactivates every object in objectsToDisable; ButtonCloseCredits does the
 * reverse with its own list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonCreditsTitle : IconButton
{
    public GameObject creditsPopout;
    public GameObject buttonTextObject;
    public List<GameObject> objectsToDisable;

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
        // The label starts hidden, so it appears only on pointer enter.
        buttonTextObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        creditsPopout.SetActive(true);
        foreach (GameObject optionObject in objectsToDisable)
        {
            optionObject.SetActive(false);
        }
    }
}
