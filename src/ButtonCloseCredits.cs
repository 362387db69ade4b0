/*
 * Closes the credits popout on click or Escape: when the popout is active, it kills every running
 * DOTween tween, hides the popout and re-activates each object in objectsToEnable.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ButtonCloseCredits : IconButton
{
    public UnityEngine.GameObject creditsPopout;
    public List<GameObject> objectsToEnable;

    protected override void Awake()
    {
        // awake isnt used here because the highlighting effect for the buttons is not used on the mainmenu
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        if (creditsPopout.activeInHierarchy)
        {
            DOTween.KillAll();
            creditsPopout.SetActive(false);
            foreach (GameObject optionObject in objectsToEnable)
            {
                optionObject.SetActive(true);
            }
        }
    }
    public void Update()
    {
        if (!Application.isPlaying)
        { return; }

        base.Update();

        // Escape only has an effect while the popout is active, since SymbolClicked checks that
        // first.
        if (Input.GetKeyDown(KeyCode.Escape)) SymbolClicked();
    }
}
