/*
 * Asks the player to confirm retiring a clan and shows the gems they will get; on OK it grants
 * them and resets the chosen BannerSlot. Show must run before ConfirmRetire, which uses the slot
 * and reward that Show stores.
 */
using TMPro;
using UnityEngine;

public class RetirePopout : MonoBehaviour
{
    public TMP_Text confirmText;

    private BannerSlot _saveSlot;
    private int _gemReward;
    
    // Show the popout
    public void Show(BannerSlot saveSlot)
    {
        _saveSlot = saveSlot;
        // The reward is the total gems acquired so far, forced to 0 in Free black market mode.
        _gemReward = MainManager.Instance.GetTotalAcquiredGems();

        if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
        {
            _gemReward = 0;
        }

        confirmText.text = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_RETIRE_WARNING") + "</color>";
        confirmText.text += "\n\n<size=80%><color=white>";
        confirmText.text += string.Format(LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_RETIRE_GEMS"),
            SaveDataManager.Instance.playerSettings.clanNames[MainManager.Instance.saveSlotID - 1], _gemReward);
        confirmText.text += "</color></size>";
        gameObject.SetActive(true);
    }
    
    // Grant the gems, reset the slot and close the popout when "OK" is clicked
    public void ConfirmRetire()
    {
        SaveDataManager.Instance.GrantGems(_gemReward);
        _saveSlot.Reset();
        gameObject.SetActive(false);
    }
    
    public void DeclineRetire()
    {
        gameObject.SetActive(false);
    }
}
