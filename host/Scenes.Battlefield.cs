// Battlefield: the battle's manager, one team manager per side with its deployers and their unit
// prefabs, the object pool, the battle runes, the camera, the DPS meters and portraits, and the
// battle buttons.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the battle scene in dependency order: each object is made before the objects that
    /// take it as a field value. The pool, runes, meters and portraits come first, then the team
    /// managers and camera runner, then the deployers, and last the overlay buttons and the
    /// BattleManager that refers to several of them.
    /// </summary>
    static void BuildBattlefield()
    {
        // The camera is the canvas's own world camera, so the CameraRunner added to it later
        // follows the view this canvas renders into.
        var canvas = View();
        var camera = canvas.worldCamera;
        // A null parent leaves the pool at the scene root rather than under the canvas.
        Make<ObjectPoolingManager>("ObjectPoolingManager", null, ("specialEffectPrefab", (object)SpecialEffectPrefab()));
        var runes = Make<BattleruneManager>("BattleruneManager", canvas);
        // Makes one rune panel under the rune manager, with its nine indicators and its activation
        // icon.
        BattleruneUI Rune(string name)
        {
            // Its nine indicators (rune1…rune9) are its own active children, each an Image lit per charge.
            var marks = Enumerable.Range(1, 9).Select(i => Engine.AddTo<BattleruneIndicator>(Make<UnityEngine.UI.Image>("rune" + i).gameObject)).ToArray();
            // Each indicator is handed over as the field named by its 1-based position, so index 0
            // becomes ("rune1", first mark) and index 8 becomes ("rune9", last mark).
            var ui = Make<BattleruneUI>(name, runes, marks.Select((m, i) => (object)("rune" + (i + 1), (object)m)).ToArray());
            // The marks are made before the panel so that they can be passed as its field values,
            // and are moved under it only once the panel exists.
            foreach (var m in marks) m.transform.SetParent(ui.transform, false);
            // The icon's battleruneName is the panel's own name, for example "Celestial Arrows".
            Make<IconActivateBattlerune>("IconActivateBattlerune", ui, ("battleruneName", (object)name));
            return ui;
        }
        (runes.infernoRuneUI, runes.celestialArrowsRuneUI, runes.cataclysmRuneUI) = (Rune("Inferno"), Rune("Celestial Arrows"), Rune("Cataclysm"));

        // A single bar prefab serves both meters. The two meters differ only in isPlayer.
        var dpsBar = UiPrefab<DPSBar>("DPSBar");
        var dpsDwarves = Make<DPSMeter>("DPSMeterDwarves", canvas, ("isPlayer", (object)true), ("dpsBarPrefab", (object)dpsBar));
        var dpsOrcs = Make<DPSMeter>("DPSMeterOrcs", canvas, ("isPlayer", (object)false), ("dpsBarPrefab", (object)dpsBar));
        var portraits = Make<DwarfPortraitCreator>("DwarfPortraitCreator", canvas, ("dwarfPortraitPrefab", (object)PortraitPrefab()));
        Engine.AddTo<TooltipFrameReference>(portraits.gameObject);

        // One rumble manager and one rune manager are shared by both team managers.
        var rumble = Make<RumbleManager>("RumbleManager");
        var player = Make<TeamManager>("Dwarfs", null, ("isPlayer", (object)true), ("battleruneManager", (object)runes), ("rumbleManager", (object)rumble));
        var enemy = Make<TeamManager>("Orcs", null, ("isPlayer", (object)false), ("battleruneManager", (object)runes), ("rumbleManager", (object)rumble));
        // The runner follows the player's team and reads both DPS meters.
        var runner = Engine.AddTo<CameraRunner>(camera.gameObject, ("teamManager", (object)player), ("dpsMeter", (object)dpsDwarves), ("dpsMeterEnemy", (object)dpsOrcs));
        // The managers get the runner by assignment here because the runner needs the player
        // manager first, so it can't be passed when the managers are made.
        player.cameraRunner = runner; enemy.cameraRunner = runner;

        // Every deployer receives both side managers. With appends its own field pairs after them.
        var sides = new object[] { ("playerManager", (object)player), ("enemyManager", (object)enemy) };
        object[] With(params object[] more) => sides.Concat(more).ToArray();
        Engine.AddTo<DeployDwarfs>(player.gameObject, With(("dwarfPrefab", (object)Prefabs.Unit<DwarfCombat, DwarfStats, DwarfOutfitter, BodyAnimation>("Dwarf", true, UnitSize)),
            ("portraitCreator", (object)portraits), ("dpsMeter", (object)dpsDwarves)));
        // The orc and troll prefabs are kept so that DeployEternal, at the end of this block,
        // reuses these same prefab objects instead of building new ones.
        var orcPrefab = Prefabs.Unit<DwarfCombat, DwarfStats, DwarfOutfitter, BodyAnimation>("Orc", false, UnitSize);
        var trollPrefab = Prefabs.Unit<TrollCombat, DwarfStats, TrollOutfitter, BodyAnimationTroll>("Troll", false, new Vector2(0.8f, 1.2f));
        var deployOrcs = Engine.AddTo<DeployOrcs>(enemy.gameObject, With(("OrcPrefab", (object)orcPrefab), ("dpsMeter", (object)dpsOrcs)));
        Engine.AddTo<DeployTrolls>(enemy.gameObject, With(("TrollPrefab", (object)trollPrefab), ("dpsMeter", (object)dpsOrcs)));
        Engine.AddTo<DeploySpiders>(enemy.gameObject, With(("SpiderPrefab", (object)Prefabs.Unit<SpiderCombat, DwarfStats, SpiderOutfitter, BodyAnimationSpider>("Spider", false, new Vector2(0.8f, 0.6f))), ("dpsMeter", (object)dpsOrcs)));
        Engine.AddTo<DeployDragons>(enemy.gameObject, With(("DragonPrefab", (object)Prefabs.Unit<DragonCombat, DwarfStats, DragonOutfitter, BodyAnimationDragon>("Dragon", false, new Vector2(1.5f, 1.2f))), ("dpsMeter", (object)dpsOrcs)));
        Engine.AddTo<DeployDemons>(enemy.gameObject, With(("DemonPrefab", (object)Prefabs.Unit<DemonCombat, DwarfStats, DemonOutfitter, BodyAnimationDemon>("Demon", false, new Vector2(1f, 1.5f))), ("dpsMeter", (object)dpsOrcs)));
        // The training dummy deployer is the only one given no DPS meter.
        Engine.AddTo<DeployTrainingDummies>(enemy.gameObject, With(("TrainingDummyPrefab", (object)Prefabs.Unit<DwarfCombat, TrainingDummyStats, TrainingDummyOutfitter, BodyAnimationTrainingDummy>("TrainingDummy", false, UnitSize))));
        var deployEternal = Engine.AddTo<DeployEternal>(enemy.gameObject, With(("orcPrefab", (object)orcPrefab), ("trollPrefab", (object)trollPrefab), ("dpsMeter", (object)dpsOrcs)));

        // Most battle buttons are children of this group, which the BattleManager gets as
        // overlayUI. ButtonShowPortraits and ToggleDpsVisibility go on the canvas instead.
        var overlay = Group("OverlayUI", canvas);
        var charge = Make<ButtonCharge>("ButtonCharge", overlay);
        var increase = Make<ButtonIncreaseBattle>("ButtonIncreaseBattle", overlay);
        var retreat = Make<ButtonRetreat>("ButtonRetreat", overlay);
        var endless = Make<EndlessCounter>("EndlessCounter", overlay);
        // The BattleManager is made after everything it refers to. It receives the retreat button
        // and the endless counter as GameObjects, and the announcement as the transform of a new
        // text prefab.
        Make<BattleManager>("BattleManager", null, ("deployEternal", (object)deployEternal), ("deployOrcs", (object)deployOrcs),
            ("dpsMeterDwarves", (object)dpsDwarves), ("dpsMeterOrcs", (object)dpsOrcs), ("buttonCharge", (object)charge),
            ("buttonIncreaseBattle", (object)increase), ("retreatButton", (object)retreat.gameObject), ("overlayUI", (object)overlay.gameObject),
            ("endlessCounterObject", (object)endless.gameObject), ("battleAnnouncement", (object)UiPrefab<BattleAnnouncement>("BattleAnnouncement", typeof(TMPro.TextMeshPro)).transform));
        Make<ButtonSpeedUp>("ButtonSpeedUp", overlay);
        Make<ButtonSpeedDown>("ButtonSpeedDown", overlay);
        Make<ButtonTime>("ButtonTime", overlay);
        Make<ButtonCameraMode>("ButtonCameraMode", overlay, ("cameraRunner", (object)runner));
        Make<ButtonShowPortraits>("ButtonShowPortraits", canvas);
        Make<ButtonAutoprogress>("ButtonAutoprogress", overlay);
        // The toggle holds both meter windows. The two DPS buttons that follow share this one
        // toggle.
        var dpsToggle = Make<ToggleDpsVisibility>("ToggleDpsVisibility", canvas, ("_dwarvesDpsWindow", (object)dpsDwarves.gameObject), ("_enemyDpsWindow", (object)dpsOrcs.gameObject));
        Make<ButtonShowDPS>("ButtonShowDPS", overlay, ("_toggleDpsVisibility", (object)dpsToggle));
        Make<ButtonShowDPSEnemy>("ButtonShowDPSEnemy", overlay, ("_toggleDpsVisibility", (object)dpsToggle));
    }

    /// <summary>
    /// Collider size shared by the dwarf, orc and training dummy units. Larger units pass their own
    /// sizes.
    /// </summary>
    static readonly Vector2 UnitSize = new Vector2(0.3f, 0.5f);

    /// <summary>The portrait prefab: DwarfPortrait on its root, its status effects on a child.</summary>
    static GameObject PortraitPrefab()
    {
        var prefab = UiPrefab<DwarfPortrait>("DwarfPortrait");
        Engine.AddTo<DwarfPortraitStatusEffects>(Engine.AddChild(prefab, "StatusEffects"));
        return prefab;
    }

    /// <summary>The special effect prefab: an animator whose controller holds a clip per effect phase.</summary>
    static GameObject SpecialEffectPrefab()
    {
        // The special effect prefab needs a sprite renderer and an animator beside its behaviour.
        var prefab = UiPrefab<SpecialEffectBehavior>("SpecialEffect", typeof(SpriteRenderer), typeof(Animator));
        // Gives the animator a controller, so runtimeAnimatorController isn't null when the effect
        // is played.
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "SpecialEffect" };
        return prefab;
    }
}
