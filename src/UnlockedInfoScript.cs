/*
 * Fills a popup's text for a new formation, hall or feature, or for a won game. UIManager builds
 * these popups from one prefab. Each method overwrites infoText with a localized heading, then
 * appends the name in yellow at 125% size, an optional description and a line formatted with the
 * gem reward. All text comes from the "Battle Preparation" and "Battle Results" tables.
 */
using System;
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockedInfoScript : MonoBehaviour
{
    public TMP_Text infoText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ShowFormationUnlockedText(ClanHelpers.Formation formation, int gemReward)
    {
        infoText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation unlocked info");
        infoText.text += "\n<size=125%><color=yellow>";
        // The formation's enum name serves as its localization key.
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString()) + "</color></size>\n\n";
        // The "received gems" string is formatted with the reward as its only argument.
        infoText.text += String.Format(
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "received gems"),
            gemReward);
    }
    
    public void ShowHallUnlockedText(string hallName, int gemReward)
    {
        infoText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "hall unlocked info");
        infoText.text += "\n<size=125%><color=yellow>";
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", hallName) + "</color></size>\n\n";
        // Description keys are the name plus " description", such as "forge description" for the
        // forge hall.
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", hallName + " description") + "\n\n";
        infoText.text += String.Format(
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "received gems"),
            gemReward);
    }
    
    public void ShowFunctionalityUnlockedText(string functionalityName, int gemReward)
    {
        infoText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "functionality unlocked info");
        infoText.text += "\n<size=125%><color=yellow>";
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", functionalityName) + "</color></size>\n\n";
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", functionalityName + " description") + "\n\n";
        infoText.text += String.Format(
            LocalizationManager.Instance.GetLocalizedString("Battle Results", "received gems"),
            gemReward);
    }
    
    public void ShowGameWonText()
    {
        // The game-won text has a green title and no gem line.
        infoText.text = "<size=125%><color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "GAME_WON") + "</color></size>\n\n";
        infoText.text += LocalizationManager.Instance.GetLocalizedString("Battle Results", "GAME_WON_INFO");
    }
}
