/*
 * Runs the in-run pause menu: resuming through SceneControlManager, saving and returning to the
 * title scene, retiring the clan for a gem payout, quitting and opening the store page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    
    private void Update () { }
    public void ResumeButton () {
        SceneControlManager.Instance.LoadOrUnloadPauseMenu();
    }

    public void ReturnToMainButton () {
        SaveDataManager.Instance.SaveProgress( true );
        // Progress is saved before the single-mode load replaces all open scenes.
        SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
    }

    public void RetireClan () {
        // The payout matches what RetirePopoutPauseMenu shows: all acquired gems, or none in the
        // Free black market mode. Gems are granted and highscores saved before the slot's data is
        // reset.
        var retireBonus = MainManager.Instance.GetTotalAcquiredGems();
        if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free) {
            retireBonus = 0;
        }
        
        SaveDataManager.Instance.GrantGems(retireBonus);
        SaveDataManager.Instance.SaveHighscores(false);
        SaveDataManager.Instance.ResetSaveData(MainManager.Instance.saveSlotID);
        SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void OpenSteamURL()
    {
        Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID?utm_source=demo&utm_medium=menu");
    }
}
