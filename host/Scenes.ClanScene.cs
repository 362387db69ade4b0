// ClanScene: the six save-slot banners on two pages, their popouts (difficulty with its mode, Eternal
// and free black-market buttons, tutorial, retire, rename with its name field), and the clan panel's
// buttons. Other areas add their parts (BuildClanScene_<Part>).
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the clan screen: six save-slot banners on two pages, plus the popouts that every
    /// banner shares.
    /// </summary>
    static void BuildClanScene()
    {
        var canvas = View();
        var group1 = Group("BannerGroup1", canvas);
        var group2 = Group("BannerGroup2", canvas);
        var prev = Make<ButtonPrevClan>("ButtonPrevClan", canvas, ("bannerGroup1", (object)group1.gameObject), ("bannerGroup2", (object)group2.gameObject));
        // The next button gets prev when it is made. Prev can only get next afterwards, at the
        // following assignment, because next doesn't exist yet when prev is created.
        var next = Make<ButtonNextClan>("ButtonNextClan", canvas, ("bannerGroup1", (object)group1.gameObject), ("bannerGroup2", (object)group2.gameObject),
            ("prevButton", (object)prev.gameObject));
        prev.nextButton = next.gameObject;
        Make<ClanBannerPanel>("ClanBannerPanel", canvas, ("bannerGroup1", (object)group1.gameObject), ("bannerGroup2", (object)group2.gameObject),
            ("prevButton", (object)prev.gameObject), ("nextButton", (object)next.gameObject));

        var tutorial = Make<TutorialPopout>("TutorialPopout", canvas);
        var difficulty = Make<DifficultyPopout>("DifficultyPopout", canvas, ("tutorialPopout", (object)tutorial.gameObject));
        // Makes ButtonEASY, ButtonNORMAL and ButtonHARD, each with its mode string as buttonName.
        foreach (var mode in new[] { "EASY", "NORMAL", "HARD" }) Make<ButtonDifficultyClan>("Button" + mode, difficulty, ("buttonName", (object)mode));
        Make<ButtonEternalClan>("ButtonEternalClan", difficulty);
        Make<ButtonBlackMarketClan>("ButtonBlackMarketClan", difficulty);
        var retire = Make<RetirePopout>("RetirePopout", canvas);
        // The name field hands the name on when its edit ends.
        var input = Make<TMP_InputField>("ClanNameInputField", canvas);
        // The field is made before the popout so that it can be passed in as inputFieldRef. It is
        // moved under the popout afterwards.
        var rename = Make<RenameClanPopout>("RenameClanPopout", canvas, ("inputFieldRef", (object)input));
        input.transform.SetParent(rename.transform, false);
        // Ending an edit hands the typed text to the rename popout.
        input.onEndEdit.AddListener(rename.HandleStringInput);
        for (int slot = 1; slot <= 6; slot++)
        {
            // Slots 1 to 3 go on the first page and slots 4 to 6 on the second; slot 4, for
            // example, lands in BannerGroup2. Every banner shares the same four popouts.
            var banner = Make<BannerSlot>("BannerSlot" + slot, slot <= 3 ? group1 : group2, ("slotID", (object)slot),
                ("difficultyPopout", (object)difficulty), ("retirePopout", (object)retire), ("renamePopout", (object)rename),
                ("tutorialPopout", (object)tutorial.gameObject));
            Make<ButtonSelectClan>("ButtonSelectClan", banner);
            Make<ButtonRenameClan>("ButtonRenameClan", banner);
            Make<ButtonRunesClan>("ButtonRunesClan", banner);
        }
        Make<ButtonsClan>("ButtonsClan", canvas);
        // The popouts are hidden last, after every banner and button holding a reference to them
        // has been built.
        foreach (var popout in new Component[] { tutorial, difficulty, retire, rename }) popout.gameObject.SetActive(false);
    }
}
