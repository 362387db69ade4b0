/*
 * Paged forge instruction panel with three pages: upgrade, disassemble and reforge. Awake loads
 * all titles and explanations once and Start opens the first page. The previous and next buttons
 * step through the pages with wrap-around, and OK fades the panel out.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InstructionInfo : MonoBehaviour
{
    public TMP_Text titleText;
    public TMP_Text infoText;

    private ObjectFadeInOutAnimations _fadeAnimations;
    private int infoSite;
    private int infoSiteMax;
    private List<string> _localizedTitles = new();
    /// <summary>
    /// Both lists are indexed by the current page, so they must keep the same order and length.
    /// </summary>
    private List<string> _localizedInfo = new();

    private void Awake() {
        _fadeAnimations = GetComponent<ObjectFadeInOutAnimations>();
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade"));
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble"));
        _localizedTitles.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge"));

        _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade explanation"));

        // The control scheme is read only here, so a later change of scheme does not swap the
        // explanation texts.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Switch", "disassemble explanation"));
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Switch", "reforge explanation"));
        }
        else
        {
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble explanation"));
            _localizedInfo.Add(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge explanation"));
        }
    }
    void Start()
    {
        infoSite = 0;
        // Three matches the number of entries added in Awake.
        infoSiteMax = 3;
        UpdateInfo();
    }

    public void ButtonPrev()
    {
        infoSite--;//backwards
        // Going back from the first page wraps to the last page, index 2.
        if (infoSite < 0)
        {
            infoSite = infoSiteMax - 1;
        }
        UpdateInfo();
    }

    public void ButtonNext()
    {
        infoSite++;
        // Going forward from index 2 wraps back to page 0.
        if (infoSite > infoSiteMax - 1)
        {
            infoSite = 0;
        }
        UpdateInfo();
    }

    public void ButtonOk()
    {
        _fadeAnimations.PanelFadeOut();
    }

    public void UpdateInfo()
    {
        titleText.text = _localizedTitles[infoSite];
        infoText.text = _localizedInfo[infoSite];
    }
}
