/*
 * Sets up the clan banner screen. Awake fills player settings with six localized default clan
 * names and saves them when the list is empty. Start opens the banner page that holds the current
 * rune circle slot.
 */
using UnityEngine;
using TMPro;

public class ClanBannerPanel : MonoBehaviour
{
    public GameObject bannerGroup1;
    public GameObject bannerGroup2;

    public GameObject prevButton;
    public GameObject nextButton;

    private void Awake()
    {
        if(SaveDataManager.Instance.playerSettings.clanNames.Count == 0)
        {
            
            for(int i = 1; i <= 6; ++i)
            {
                SaveDataManager.Instance.playerSettings.clanNames.Add(LocalizationManager.Instance.GetLocalizedString("Dwarves", DwarfDatabase.DwarfClanNames[i-1]));
            }
            SaveDataManager.Instance.SavePlayerSettings(false);
        }
    }

    void Start()
    {
        DwarfHelpers.Instance.InitializeLocalization();
        DwarfDatabase.Initialize();

        // Slots up to 3 belong to the first banner group; for example, slot 4 opens the second
        // group with only the back arrow visible.
        if(RuneCircleManager.Instance.GetCurrentSlotID() <= 3)
        {
            bannerGroup1.SetActive(true);
            bannerGroup2.SetActive(false);
            prevButton.SetActive(false);
            nextButton.SetActive(true);
        }
        else
        {
            bannerGroup1.SetActive(false);
            bannerGroup2.SetActive(true);
            prevButton.SetActive(true);
            nextButton.SetActive(false);
        }

    }
}
