/*
 * An icon button that starts the battle through SceneControlManager when clicked, with a localized
 * "to war" tooltip. It hides itself in Awake unless a battle has been chosen. Each frame it reads
 * controller input only while it is interactable or, when _checkForLayers is set, while the
 * navigation layer allows interaction; otherwise it only refreshes the hold-fill visual.
 */
using OPS.AntiCheat;
using UnityEngine;

public class ButtonToWarInventory : IconButton
{
    [SerializeField]
    private bool _checkForLayers = true;

    protected override void Awake()
    {
        // Does nothing outside play mode, so the managers are not touched in the editor.
        if (!Application.isPlaying)
        {
            return;
        }

        if (!MainManager.Instance.battleChosen)
        {
            gameObject.SetActive(false);
        }

        // Falls back to the shared tooltip when none was assigned in the inspector.
        if (tooltip == null)
        {
            tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipBase>();
        }
    }

    protected override void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        bool canPress = false;

        if (IsInteractable())
        {
            canPress = true;
        }
        else if (_checkForLayers && AllowInteractionByNavigationLayer())
        {
            canPress = true;
        }

        if (canPress)
        {
            CheckControllerInput();
        }
        else
        {
            UpdateHoldFillVisual();
        }

        // The base Update, which drives the standalone tooltip, runs only when that tooltip mode
        // is on.
        if (MainManager.ShowStandaloneTooltip)
        {
            base.Update();
        }
    }


    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "to war");
    }

    public override void SymbolClicked()
    {
        SceneControlManager.Instance.StartBattle();
    }
}
