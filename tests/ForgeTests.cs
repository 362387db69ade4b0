using System.Linq;
using UnityEngine;
using Xunit;

public class ForgeTests : GameTest
{
    /// <summary>A new clan started from the title as a player does, given normal items of these titles (the job's precondition), then the forge opened as NavigateScene does.</summary>
    Item[] OpenForge(params string[] titles)
    {
        Boot();
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
        Click(System.Array.Find(Object.FindObjectsOfType<BannerSlot>(), b => b.slotID == 1).GetComponentInChildren<ButtonSelectClan>());
        Find<DifficultyPopout>().NormalButton();
        Find<TutorialPopout>().DeclineTutorial();
        Until(() => SceneLoaded("EventScene"));
        var items = titles.Select(t => ItemHelpers.Instance.GetItem(t, "normal")).ToArray();
        MainManager.Instance.playerItems.AddRange(items);
        SceneControlManager.Instance.NavigateScene(NavigationOption.Forge);
        Until(() => SceneLoaded("ForgeScene"));
        Frames(2);
        return items;
    }

    static ForgeManager Forge => ForgeManager.Instance;

    /// <summary>Shift and a click on the inventory slot that shows the item: it goes into the first free ingredient slot.</summary>
    static void PlaceAsIngredient(Item item)
    {
        Input.Press(KeyCode.LeftShift);
        Click(Forge.uIInventoryStorage.uIItems.First(s => s.item == item).GetComponentInParent<TargetAreaUIItemStorage>());
        Input.Release(KeyCode.LeftShift);
        Frames();
    }

    [Fact]
    public void ReforgingTheThreeIngredientsOfARecipeMakesItsItemAndRemembersTheRecipe()
    {
        var ingredients = OpenForge(DwarfDatabase.ForgeRecipeItems["Executioner Mask"].ToArray());
        foreach (var item in ingredients) PlaceAsIngredient(item);
        Assert.Equal(ForgeManager.ForgeMode.reforge, Forge.forgeMode);

        Click(Forge.hammerButton);
        Until(() => Forge.forgePanel.activeSelf, what: "the hammer animation did not end");

        Assert.Equal("Executioner Mask", Forge.anvilItem.item.title);
        Assert.Contains(Forge.anvilItem.item, MainManager.Instance.playerItems);
        Assert.DoesNotContain(MainManager.Instance.playerItems, i => ingredients.Contains(i));
        Assert.Contains("Executioner Mask", SaveDataManager.Instance.globalData.unlockedForgeRecipes);
        Assert.Contains("Executioner Mask", MainManager.PlatformHandler.Load<SaveDataManager.GlobalData>("globalData.save", null).unlockedForgeRecipes);
        NoExceptions();
    }
}
