/*
 * Writes the formation scene headline: the localized title, then a smaller line of unlocked over
 * total formations, such as (5/20). The total counts every value of the Formation enum.
 */
using OPS.AntiCheat;
using TMPro;
using UnityEngine;

public class FormationSceneManager : MonoBehaviour
{
    public TMP_Text headlineText;
    private string formationText;

    private void Start()
    {
        // Load localized text
        formationText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation");

        int unlockedFormations = SaveDataManager.Instance.globalData.unlockedFormations.Count;
        int totalFormations = System.Enum.GetValues(typeof(ClanHelpers.Formation)).Length;
        // Set the text
        headlineText.text = formationText;
        headlineText.text += "\n<size=50%>(" + unlockedFormations + "/" + totalFormations + ")</size>";
    }
}
