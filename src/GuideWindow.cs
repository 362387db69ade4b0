/*
 * Pages through the guide topics listed in MainMenuTextDatabase, showing one localized title and
 * text at a time with a page counter.
 */
using TMPro;
using UnityEngine;

public class GuideWindow : MonoBehaviour
{
    public TMP_Text infoText;
    public TMP_Text infoTitle;

    private int infoSite;
    private int infoSiteMax;
    
    private void Start () {
        infoSite = 0;
        infoSiteMax = MainMenuTextDatabase.InfoTitle.Count;
        UpdateInfo();
    }

    /// <summary>
    /// Paging wraps at both ends. With 12 titles, going back from page 0 shows page 11, and going
    /// forward from page 11 shows page 0.
    /// </summary>
    public void InfoPrev () {
        infoSite--;
        if (infoSite < 0) {
            infoSite = infoSiteMax - 1;
        }

        UpdateInfo();
    }

    public void InfoNext () {
        infoSite++;
        if (infoSite > (infoSiteMax - 1)) {
            infoSite = 0;
        }

        UpdateInfo();
    }

    public void UpdateInfo () {
        
        // The counter is one-based, so index 0 reads "(1/12)". InfoText is read at the same index,
        // so both lists must be equally long.
        infoTitle.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoTitle[infoSite]) + string.Format(" <size=50%>({0}/{1})", infoSite + 1, infoSiteMax);
        
        infoText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu",MainMenuTextDatabase.InfoText[infoSite]);
    }
}
