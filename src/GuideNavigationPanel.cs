/*
 * Works as a tab control. Buttons register by ID, and clicking one shows the panel at that index
 * in panels, hides the others and marks only that button active. When enabled, it briefly
 * activates every panel and then restores the last selected tab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideNavigationPanel : MonoBehaviour, INavigationPanel
{
    public List<GameObject> panels;

    private Dictionary<int, GenericNavigationButton> _navigationButtons = new Dictionary<int, GenericNavigationButton>();
    private int _lastClickedButtonID;

    public void RegisterNavigationButton(GenericNavigationButton navigationButton)
    {
        // Dictionary.Add throws on a duplicate ID, so each button needs its own
        // navigationButtonID, which must also be a valid index into panels.
        _navigationButtons.Add(navigationButton.navigationButtonID, navigationButton);
    }
    
    public void NavigationButtonClicked(int navigationButtonID)
    {
        foreach (var panel in panels)
        {
            panel.SetActive(false);
        }

        _lastClickedButtonID = navigationButtonID;
        
        // If no registered button has the clicked ID, every panel stays hidden.
        foreach (var kvp in _navigationButtons)
        {
            if(kvp.Key == navigationButtonID)
            {
                kvp.Value.isActiveNavigation = true;
                panels[navigationButtonID].SetActive(true);
            }
            else
            {
                kvp.Value.isActiveNavigation = false;
                kvp.Value.ResetButtonColor();
            }
        }
    }

    private void OnEnable()
    {
        StartCoroutine(ActivateAndDeactivateAllPanels());
    }

    /// <summary>
    /// Activating all panels for a frame makes Unity run each panel's OnEnable before all but the
    /// last chosen one are hidden again. _lastClickedButtonID starts at 0, so the first opening
    /// shows panel 0.
    /// </summary>
    private IEnumerator ActivateAndDeactivateAllPanels()
    {
        yield return null;
 
        foreach (var panel in panels)
        {
            panel.SetActive(true);    
        }

        yield return null;
        
        NavigationButtonClicked(_lastClickedButtonID);
    }
}
