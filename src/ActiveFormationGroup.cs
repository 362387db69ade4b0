/*
 * Keeps a set of formation buttons looking consistent. Each button joins through Subscribe, and
 * pointer enter, exit and select callbacks repaint them. ResetButtons returns every button except
 * the selected one to the idle sprite with a black symbol. Selecting a button records it, writes
 * its formation into MainManager and clears phalanx speeds on ClanManager. When the gamepad scheme
 * is active, focus moves to the selected button on enable, when the navigation layer is selected,
 * and when the control scheme changes, unless the layer remembers an earlier selection.
 */
using Common;
using Platforms.Ui;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ActiveFormationGroup : MonoBehaviour
{
    public List<ActiveFormationButton> formationButtons;
    public Sprite buttonIdle;
    public Sprite buttonHover;
    public Sprite buttonActive;
    /// <summary>
    /// Exempt from ResetButtons so it keeps its active look; while null, every button is reset.
    /// </summary>
    public ActiveFormationButton selectedButton;

    [SerializeField]
    private NavigationLayer _navigationLayer;

    // Start is called before the first frame update
    void Start()
    {
        ResetButtons();
    }

    private void OnEnable()
    {
        if (_navigationLayer != null)
        {
            _navigationLayer.OnLayerSelected += OnLayerSelected;
        }

        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;

        SelectActiveFormation();
    }

    private void OnDisable()
    {
        if (_navigationLayer != null)
        {
            _navigationLayer.OnLayerSelected -= OnLayerSelected;
        }

        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
    }

    /// <summary>
    /// Buttons call this to join the group. The list is created here if it was not assigned in the
    /// inspector, and adding the same button twice lists it twice.
    /// </summary>
    public void Subscribe(ActiveFormationButton button)
    {
        if (formationButtons == null)
        {
            formationButtons = new List<ActiveFormationButton>();
        }
        formationButtons.Add(button);
    }

    public void OnButtonEnter(ActiveFormationButton button)
    {
        ResetButtons();

        // The selected button keeps its active sprite instead of switching to hover.
        if (selectedButton == null || button != selectedButton)
        {
            button.background.sprite = buttonHover;
        }
    }

    public void OnButtonExit(ActiveFormationButton button)
    {
        ResetButtons();
    }

    public void OnButtonSelected(ActiveFormationButton button)
    {
        selectedButton = button;
        // Reset runs after the new selection is stored, so the previous selection is repainted
        // idle, the new one is skipped, and the lines below then mark it active.
        ResetButtons();
        button.background.sprite = buttonActive;
        button.symbol.color = Color.white;
        MainManager.Instance.activeFormation = button.activeFormation;
        ClanManager.Instance.ClearPhalanxSpeeds();
    }

    public void ResetButtons()
    {
        foreach (ActiveFormationButton button in formationButtons)
        {
            if ((selectedButton == null) || (selectedButton != button))
            {
                button.background.sprite = buttonIdle;
                button.symbol.color = Color.black;
            }
        }
    }


    public void SelectActiveFormation()
    {
        if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
        {
            return;
        }

        // A layer that remembers its last selection restores that object itself, so the group
        // leaves focus alone.
        if (_navigationLayer != null && _navigationLayer.RememberLastSelection && _navigationLayer.LastSelectedGameObject != null)
        {
            return;
        }

        // activeSelf checks only this object's own flag, not whether its parents are active.
        if (selectedButton != null && selectedButton.gameObject.activeSelf)
        {
            selectedButton.Select();
        }
    }

    private void OnLayerSelected()
    {
        SelectActiveFormation();
    }

    private void OnControlSchemeChanged(EControlScheme obj)
    {
        SelectActiveFormation();
    }
}
