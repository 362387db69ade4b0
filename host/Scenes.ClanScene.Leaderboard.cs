// ClanScene: the leaderboard button beside the banners and the highscore popout it opens (the
// table with its mode buttons, its row prefab and container, and the clan info tooltip of a row).
using UnityEngine;
using TMPro;

public static partial class Scenes
{
    static void BuildClanScene_Leaderboard()
    {
        var canvas = SceneCanvas;
        var popout = Group("HighscorePopout", canvas, false);
        var rowPrefab = Engine.CreatePrefab("LeaderboardEntry");
        var row = Engine.AddTo<LeaderboardEntry>(rowPrefab, ("entryText", (object)Prefabs.Part<TextMeshPro>(rowPrefab, "Text")),
            ("medalImage", (object)Prefabs.Part<UnityEngine.UI.Image>(rowPrefab, "Medal")));
        var table = Make<HighscoreTable>("HighscoreTable", popout, ("mainCamera", (object)canvas.worldCamera), ("leaderboardEntryPrefab", (object)row));
        Engine.AddTo<ObjectFadeInOutAnimations>(table.gameObject);
        table.leaderboardEntryContainer = Group("LeaderboardEntries", table);
        table.tooltipClanInfo = Make<TooltipClanInfo>("TooltipClanInfo", popout, ("highscoreTable", (object)table));
        Make<Platforms.Ui.LeaderboardHandler>("LeaderboardHandler", canvas, ("_highScorePanel", (object)popout.gameObject),
            ("_clanBannerPanel", (object)Object.FindObjectOfType<ClanBannerPanel>(true).gameObject));
    }
}
