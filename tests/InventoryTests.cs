using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InventoryTests : GameTest
{
    static MainManager Main => MainManager.Instance;

    /// <summary>A new clan started from the title by clicks (as in StartTests); then the job's precondition; then the overlay opened as the hub's navigation does.</summary>
    void Open(NavigationOption option, string scene, Action precondition = null)
    {
        Boot();
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
        Click(Array.Find(UnityEngine.Object.FindObjectsOfType<BannerSlot>(), b => b.slotID == 1).GetComponentInChildren<ButtonSelectClan>());
        Find<DifficultyPopout>().NormalButton();
        Find<TutorialPopout>().DeclineTutorial();
        Until(() => SceneLoaded("EventScene"));
        precondition?.Invoke();
        SceneControlManager.Instance.NavigateScene(option);
        Until(() => SceneLoaded(scene));
        Frames(2);
    }

    static Item Gear(string title) => ItemHelpers.Instance.GetItem(title, "rare");

    /// <summary>Precondition: items put into the inventory.</summary>
    static void Give(params Item[] items) => Main.playerItems.AddRange(items);

    static T Slot<T>(Item item) where T : Component
        => UnityEngine.Object.FindObjectsOfType<T>().First(s => ((Common.ITargetAreaPointerReceiver)s.GetComponentInChildren(typeof(Common.ITargetAreaPointerReceiver))).TargetItem() == item);
    static TargetAreaUIItem InventorySlot(Item item) => Slot<TargetAreaUIItem>(item);
    static UIDwarf DwarfSlot(Dwarf dwarf) => UnityEngine.Object.FindObjectsOfType<UIDwarf>().First(u => u.dwarf == dwarf && u.id >= 0);

    static void Drag(Component from, Component to)
    {
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(to.gameObject, data, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.endDragHandler);
    }

    static string LastMessage => InfoMessageManager.Instance.LastMessageKey;

    [Fact]
    public void GearAndArtifactsAreEquippedAndUnequippedAndAWrongProfessionIsRefused()
    {
        Item helmet = null, quiver = null, log = null;
        Open(NavigationOption.Inventory, "Inventory", () => Give(helmet = Gear("Knight Helmet"), quiver = Gear("Quiver of the Sun Archer"), log = ArtifactDatabase.Instance.GetArtifact("Oaken Log", "normal")));
        var knight = Main.playerDwarfs[0];

        Click(InventorySlot(quiver));
        Click(DwarfSlot(knight));
        Assert.Equal("INFO_MESSAGE_WRONG_PROFESSION", LastMessage);
        Assert.Same(quiver, GameObject.Find("SelectedItem").GetComponent<UIItem>().item);

        Click(InventorySlot(helmet));
        Click(DwarfSlot(knight));
        Assert.Same(helmet, knight.items["Helmet"]);
        Assert.DoesNotContain(helmet, Main.playerItems);

        Drag(InventorySlot(log), DwarfSlot(knight).artifact1);
        Assert.Same(log, knight.items["Artifact1"]);

        Click(DwarfSlot(knight).itemSlot2);
        Click(DwarfSlot(knight).artifact1, PointerEventData.InputButton.Right);
        Assert.Null(knight.items["Helmet"]);
        Assert.Null(knight.items["Artifact1"]);
        Assert.Contains(helmet, Main.playerItems);
        Assert.Contains(log, Main.playerItems);
        NoExceptions();
    }
}
