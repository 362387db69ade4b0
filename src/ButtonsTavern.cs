using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plain tavern buttons; this brawl uses every tavern dwarf with no settings.
/// </summary>
public class ButtonsTavern : MonoBehaviour
{
    public void ButtonBack()
    {
        SceneControlManager.Instance.UnloadCurrentScene();
    }

    public void ButtonBrawl()
    {
        // if there are no tavern dwarfs there is no one for the enemy to fight
        if (MainManager.Instance.tavernDwarfs.Count == 0) return;

        MainManager.Instance.battleType = MainManager.BattleType.Brawl;
        MainManager.Instance.ClearAllEnemies();
        MainManager.Instance.battleChosen = false;

        // create orcs that represent the tavern dwarfs
        foreach (var tavernDwarf in MainManager.Instance.tavernDwarfs)
        {
            MainManager.Instance.enemyOrcs.Add(tavernDwarf);
        }

        // start a new battle
        StartCoroutine(LoadBattleAsync());
    }

    private System.Collections.IEnumerator LoadBattleAsync()
    {
        // Start an asynchronous operation to load the battlefield scene
        var asyncLoad = SceneManager.LoadSceneAsync(SceneControlManager.BATTLEFIELD_ID);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
