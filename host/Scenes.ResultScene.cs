// ResultScene (loaded single by SceneControlManager.EndBattle): the results manager, one dwarf panel
// per fighter, the loot grid with its mythril row, the gem indicator, the hint line, the popouts for
// new halls and formations, the tooltips, and the buttons that sell, disassemble or leave.
using UnityEngine;
using UnityEngine.UI;
using Platforms.Ui;

public static partial class Scenes
{
    static void BuildResultScene()
    {
        var canvas = View();
        var layer = Make<NavigationLayer>("Results", canvas);
        Make<TooltipStats>("TooltipStats", canvas);
        Make<TooltipItem>("TooltipItem", canvas);
        var forgeTooltip = Make<TooltipInfoForge>("TooltipInfoForge", canvas);

        // A dwarf panel: the figure with its level-up effect, medal and two used-artifact icons.
        var dwarfPanel = Engine.CreatePrefab("DwarfPanel");
        var figure = Engine.AddChild(dwarfPanel, "DwarfItem");
        Engine.AddTo<DwarfItemBodyAnimation>(figure);
        Engine.AddTo<DwarfItem>(figure, ("levelUpEffect", (object)Engine.AddChild(figure, "LevelUpEffect")),
            ("mvpMedalImage", (object)Prefabs.Part<Image>(figure, "Medal")), ("artifactImage1", (object)Prefabs.Part<Image>(figure, "Artifact1")),
            ("artifactImage2", (object)Prefabs.Part<Image>(figure, "Artifact2")));
        Make<LayoutCreator>("DwarfLayout", layer, ("dwarfPanelPrefab", (object)dwarfPanel));

        // The loot grid: a loot slot (its border image and item sprite) per item, a mythril entry per rarity.
        var lootItem = Engine.CreatePrefab("LootItem");
        Engine.AddTo<Image>(lootItem);
        Engine.AddTo<UILootItem>(lootItem, ("spriteImage", (object)Prefabs.Part<Image>(lootItem, "Sprite")));
        var lootLayout = Group("LootLayout", layer);
        var exit = Make<ButtonExitResults>("ButtonExitResults", layer);
        var loot = Make<LootLayoutCreator>("LootLayoutCreator", lootLayout, ("lootItemPrefab", (object)lootItem), ("mythrilPrefab", (object)Prefabs.Mythril()),
            ("mythrilPanel", (object)Group("MythrilPanel", lootLayout)), ("tooltipInfoForge", (object)forgeTooltip),
            ("_nextSelectableAfterAllSelected", (object)exit), ("_navigationLayer", (object)layer));
        Make<ButtonSellAllResults>("ButtonSellAllResults", lootLayout, ("lootLayoutCreator", (object)loot));
        Make<ButtonDisassembleAllResults>("ButtonDisassembleAllResults", lootLayout, ("lootLayoutCreator", (object)loot));
        Make<ButtonsResultScene>("ButtonsResultScene", canvas);
        Make<IconGemClose>("IconGemClose", layer);

        var unlockedInfo = Engine.CreatePrefab("UnlockedInfo");
        Engine.AddTo<UnlockedInfoScript>(unlockedInfo, ("infoText", (object)Prefabs.Part<TMPro.TextMeshPro>(unlockedInfo, "InfoText")));
        var gems = Make<GemsIndicator>("GemsIndicator", canvas);
        var hint = Make<HintPanel>("HintPanel", canvas);
        Make<TutorialManagerResults>("TutorialManagerResults", canvas);
        Make<UIManager>("UIManager", null, ("lootLayout", (object)lootLayout.gameObject), ("popoutContainer", (object)Group("PopoutContainer", canvas).gameObject),
            ("unlockedInfoPrefab", (object)unlockedInfo), ("hintPanel", (object)hint), ("gemsIndicator", (object)gems));
    }
}
