/*
 * Starts a brawl from the tavern using the saved brawl settings. ButtonBrawl fills MainManager's
 * enemyOrcs with tavern dwarves or, when a target count is set, with dummies from CreateDummy. It
 * then marks the battle as a Brawl, plays a drum sound and loads the battlefield scene through the
 * LoadBattleAsync coroutine.
 */
using Platforms.Ui;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ButtonBrawlTavern : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BRAWL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        ButtonBrawl();
    }

    private void ButtonBrawl()
    {
        var brawlDwarves = SaveDataManager.Instance.playerSettings.brawlDwarves;
        var brawlTargets = SaveDataManager.Instance.playerSettings.brawlTargets;
        var brawlWeight = SaveDataManager.Instance.playerSettings.brawlWeight;
        var brawlSpeed = SaveDataManager.Instance.playerSettings.brawlSpeed;

        // if there are no tavern dwarves and no targets they cannot start the fight
        if (brawlTargets == 0 && MainManager.Instance.tavernDwarfs.Count == 0) return;

        MainManager.Instance.battleType = MainManager.BattleType.Brawl;
        MainManager.Instance.ClearAllEnemies();
        MainManager.Instance.battleChosen = false;

        // create up to the chosen number of tavern dwarves as enemy orcs
        if (brawlTargets == 0)
        {
            // Tavern dwarves are taken in Position order from a copied list. The count check comes
            // after the add, so with 5 tavern dwarves and brawlDwarves 3, the first three by
            // Position are added.
            var tavernDwarfsSnapshot = MainManager.Instance.tavernDwarfs.OrderBy(o => o.Position).ToList();
            int tempCounter = 0;
            foreach (var tavernDwarf in tavernDwarfsSnapshot)
            {
                MainManager.Instance.enemyOrcs.Add(tavernDwarf);

                tempCounter++;
                if (tempCounter >= brawlDwarves) break;
            }
        }
        // (alternatively) create target dummies
        else
        {
            // Each dummy gets its loop index as number, Position and id, so 3 targets yield
            // dummies 0, 1 and 2.
            for (int i = 0; i < brawlTargets; i++)
            {
                var newDummy = CreateDummy(i, brawlWeight, brawlSpeed);
                MainManager.Instance.enemyOrcs.Add(newDummy);
            }
        }

        // play sound
        SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);

        // start a new battle
        StartCoroutine(LoadBattleAsync());
    }

    private IEnumerator LoadBattleAsync()
    {
        // Start an asynchronous operation to load the battlefield scene
        var asyncLoad = SceneManager.LoadSceneAsync(SceneControlManager.BATTLEFIELD_ID);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            // Loaded without an additive mode, the battlefield replaces the open scenes; the
            // coroutine only polls until the load is done.
            yield return null;
        }
    }

    private Dwarf CreateDummy(int number, int weight, int speed)
    {
        // Dummies have a fixed stamina of 20 and zero for the other combat stats, with speed and
        // weight taken from the settings.
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>()
        {
            { MainStat.Stamina, 20 },
            { MainStat.Wisdom, 0 },
            { MainStat.Intelligence, 0 },
            { MainStat.Strength, 0 },
            { MainStat.Dexterity, 0 },
            { MainStat.Speed, speed },
            { MainStat.Weight, weight }
        };

        var dwarfTemp = new Dwarf(number, 0, "dummy", stats)
        {
            Position = number,
            id = number,
            race = Race.Orc
        };

        // Each dummy is also equipped with a normal Leather Helmet.
        dwarfTemp.GiveItem(ItemHelpers.Instance.GetItem("Leather Helmet", "normal"));

        return dwarfTemp;
    }
}
