/*
 * Drives the highscore popout across seven leaderboards and three scopes: global, local and
 * friends. Enabling the popout fades the panel in and, after a 0.5 s loading pause, calls
 * LoadLeaderboard, which sets the title for the current ID and re-runs the current scope's button
 * handler. That path clears old rows, highlights the scope label and asks the platform handler for
 * ten entries. Rows passed to FillLeaderboard each become a LeaderboardEntry with a formatted line
 * and a tooltip summary of status, dwarves and formations. Scope and paging requests are ignored
 * while a download is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using OPS.AntiCheat.Field;

public class HighscoreTable : MonoBehaviour
{
    /// <summary>
    /// Must equal the number of titles below; leaderboard IDs run from 0 to this value minus one
    /// and wrap in NextButton and PrevButton.
    /// </summary>
    private static int HIGHSCORE_TABLE_NUM = 7;

    public TMP_Text highscoreText;
    public TMP_Text highscoreTitle;
	public TMP_Text buttonGlobalText;
	public TMP_Text buttonLocalText;
	public TMP_Text buttonFriendsText;
	public TMP_Text loadingText;

	public TooltipClanInfo tooltipClanInfo;

    public Camera mainCamera;

    public LeaderboardEntry leaderboardEntryPrefab;
    public Transform leaderboardEntryContainer;

    private int _leaderboardID = 0;

    private string _loadingStringLocalized = "";
    private string _noLeaderboardEntryStringLocalized = "";

    /// <summary>
    /// The current scope: global, local or friends. It persists through paging, so switching
    /// leaderboards keeps the chosen scope.
    /// </summary>
    private string _mode = "global";

    /// <summary>
    /// Indexed by _leaderboardID, so this order fixes which title each platform leaderboard ID
    /// shows.
    /// </summary>
    private List <string> titles = new List<string>
    {
        "LOOT_LEADERBOARD",
        "GLORY_LEADERBOARD",
        "DEATH_LEADERBOARD",
        "LOOT_LEADERBOARD_ETERNAL",
        "GLORY_LEADERBOARD_ETERNAL",
        "DEATH_LEADERBOARD_ETERNAL",
        "CHALLENGE_LEADERBOARD"
    };

    private ObjectFadeInOutAnimations _panelAnimations;
    
    int _currentLinkMain = -1;

    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    Dictionary<string, string> _tooltipStrings = new Dictionary<string, string>();

    /// <summary>
    /// Rows currently instantiated under the container; they are destroyed and the list cleared
    /// before each load, so old rows do not pile up.
    /// </summary>
    private List<LeaderboardEntry> _currentEntryObjects = new List<LeaderboardEntry>();



    private void Awake()
    {
        _loadingStringLocalized = LocalizationManager.Instance.GetLocalizedString("Main Menu", "ClanScene/Canvas/PopoutContainer/HighscorePopout/HighscoreBorder/LeaderboardEntryText (TMP)");
        _noLeaderboardEntryStringLocalized = LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_NO_LEADERBOARD_ENTRY");

        _localizedStrings.Add("FORMATION", LocalizationManager.Instance.GetLocalizedString("Main Menu", "FORMATION"));
        _localizedStrings.Add("FORMATIONS", LocalizationManager.Instance.GetLocalizedString("Main Menu", "FORMATIONS"));
        _localizedStrings.Add("NO_FORMATIONS", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NO_FORMATIONS"));
        _localizedStrings.Add("DWARVES", LocalizationManager.Instance.GetLocalizedString("Main Menu", "dwarves"));
        _localizedStrings.Add("NO_INFO_AVAILABLE", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NO_INFO_AVAILABLE"));
        _localizedStrings.Add("STATUS_ALIVE", LocalizationManager.Instance.GetLocalizedString("Main Menu", "STATUS_ALIVE"));
        _localizedStrings.Add("STATUS_DEAD", LocalizationManager.Instance.GetLocalizedString("Main Menu", "STATUS_DEAD"));
        _localizedStrings.Add("TOTAL_BATTLE_TIME", LocalizationManager.Instance.GetLocalizedString("Main Menu", "TOTAL_BATTLE_TIME"));

        _panelAnimations = GetComponent<ObjectFadeInOutAnimations>();
    }

    IEnumerator LoadLeaderboardDelayed()
    {
        ShowLoadingText();
        // WaitForSeconds counts scaled time, so this pause does not finish while timeScale is
        // zero.
        yield return new WaitForSeconds(0.5f);
        LoadLeaderboard();
    }

    private void ShowLoadingText()
    {
        _currentEntryObjects.ForEach(e => Destroy(e.gameObject));
        _currentEntryObjects.Clear();

        loadingText.text = _loadingStringLocalized;
    }

    private void OnEnable()
    {
        _panelAnimations.MenuFadeIn();
        StartCoroutine(LoadLeaderboardDelayed());
    }

    public void FillLeaderboard(List<LeaderboardData> leaderboardData)
    {
        // An empty result replaces the loading text with the no-entry message; otherwise the
        // loading text is cleared.
        if (CreateLeaderboardText(leaderboardData))
        {
            loadingText.text = "";
        }
        else
        {
            loadingText.text = _noLeaderboardEntryStringLocalized;
        }
    }

    private bool CreateLeaderboardText(List<LeaderboardData> leaderboardData)
    {
        _currentEntryObjects.ForEach(e => Destroy(e.gameObject));
        _currentEntryObjects.Clear();

        string combinedEntryText = "";
        string tooltipInfoStr = "";

        int count = 0;

        foreach (LeaderboardData entry in leaderboardData)
        {
            combinedEntryText = "";

            // A positive value is the hatchling color's enum index plus one, so 1 selects the
            // first WyvernHatchlingColor and 0 means no color; the whole row is then bolded and
            // colored with the string DwarfDatabase holds for it.
            if(entry.wyvernHatchlingColorInt > 0)
            {
                WyvernHatchlingColor color = (WyvernHatchlingColor)(entry.wyvernHatchlingColorInt - 1);
                combinedEntryText += "<b><color=" + DwarfDatabase.WyvernHatchlingColors[color] + ">";
            }

            string professionsStr = GenerateProfessionInfoString(entry.professions);
            // Profession data decides whether a tooltip summary is built; without it the entry
            // gets NO_INFO_AVAILABLE, even if formation data is present.
            if (professionsStr != "")
            {
                string statusStr = GenerateStatusString(entry.totalBattleTime, entry.isAlive);
                string formationStr = GenerateFormationInfoString(entry.formations);

                tooltipInfoStr = statusStr + "<line-height=75%>\n\n</line-height>" + professionsStr  + "<line-height=75%>\n\n</line-height>" + formationStr;
            }
            else
            {
                tooltipInfoStr = _localizedStrings["NO_INFO_AVAILABLE"];
            }

            // Username and score start at indents 80 and 350 so the columns line up across rows;
            // the closing color tags are appended after this so they wrap the whole row.
            combinedEntryText += entry.rank.ToString() + ".<indent=80>" + entry.username + "<indent=350>" + entry.score.ToString() +  "</indent></indent>\n";

            if (entry.wyvernHatchlingColorInt > 0)
            {
                combinedEntryText += "</color></b>";
            }

            var newLeaderboardEntry = Instantiate(leaderboardEntryPrefab, leaderboardEntryContainer);

            newLeaderboardEntry.tooltipClanInfo = tooltipClanInfo;
            newLeaderboardEntry.SetEntry(combinedEntryText, entry.rank, tooltipInfoStr);

            _currentEntryObjects.Add(newLeaderboardEntry);

            count++;

            // At most ten rows are built even if more data arrives, matching the ten requested in
            // RequestLeaderboard.
            if (count >= 10)
                break;
        }

        return count > 0;
    }

    private string GenerateFormationInfoString(Dictionary<ClanHelpers.Formation, int> formations)
    {
        string formationStr = "";

        int totalFormations = 0;

        // Each formation is listed by localized name, with its count appended only above one; for
        // example, counts 2 and 1 give "A (2), B" under the plural FORMATIONS heading.
        foreach(var formation in formations)
        {
            totalFormations++;

            if(formationStr != "")
            {
                formationStr += ", ";
            }

            formationStr += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.Key.ToString());

            if(formation.Value > 1)
            {
                formationStr += string.Format(" ({0})", formation.Value);
            }
        }

        // The heading depends on the number of distinct formations, not their summed counts: none
        // gives NO_FORMATIONS with no heading, one gives the singular heading, more give the
        // plural.
        if(totalFormations == 0)
        {
            formationStr = _localizedStrings["NO_FORMATIONS"];
        }
        else if(totalFormations == 1)
        {
            formationStr = "<color=grey>" + _localizedStrings["FORMATION"] + "</color>\n<indent=20>" + formationStr + "</indent>";
        }
        else
        {
            formationStr = "<color=grey>" + _localizedStrings["FORMATIONS"] + "</color>\n<indent=20>" + formationStr + "</indent>";
        }

        return formationStr;
    }

    private string GenerateProfessionInfoString(Dictionary<Profession, int> professions)
    {
        if(professions.Count == 0)
        {
            return "";
        }

        string professionsStr = "";

        foreach (var profession in professions)
        {
            if (professionsStr != "")
            {
                professionsStr += ", ";
            }

            professionsStr += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", profession.Key.ToString());
            // Unlike formations, every profession shows its count, even a count of 1.
            professionsStr += string.Format(" ({0})", profession.Value);
        }

        professionsStr = "<color=grey>" + _localizedStrings["DWARVES"] + "</color>\n<indent=20>" + professionsStr + "</indent>";

        return professionsStr;
    }

    private string GenerateStatusString(int totalBattleTime, bool isAlive)
    {
        // Splits seconds into hours, minutes and seconds; for example, 3725 gives 1, 2 and 5 and
        // displays as 1:02:05, with hours unpadded.
        int battleTimeHours = totalBattleTime / (60 * 60);
        int battleTimeMinutes = (totalBattleTime % (60 * 60)) / 60;
        int battleTimeRemainingSeconds = (totalBattleTime % (60));

        string battleTimeStr = "<color=grey>" + _localizedStrings["TOTAL_BATTLE_TIME"] + "</color>\n<indent=20>";

        string timeStr = string.Format("{0}:{1}:{2}", battleTimeHours, battleTimeMinutes.ToString("00"), battleTimeRemainingSeconds.ToString("00"));

        // Alive runs are shown in green with STATUS_ALIVE, dead ones in red with STATUS_DEAD.
        if (isAlive)
        {
            timeStr = "<color=green>" + timeStr + " (" + _localizedStrings["STATUS_ALIVE"] + ")</color>";
        }
        else
        {
            timeStr = "<color=red>" + timeStr + " (" + _localizedStrings["STATUS_DEAD"] + ")</color>";
        }
        return battleTimeStr + timeStr + "</indent>";
    }

    public void GlobalButton()
    {
        _mode = "global";
        RequestLeaderboard(); 
    }

    public void LocalButton()
    {
        _mode = "local";
        RequestLeaderboard();
        
    }

    public void FriendsButton()
    {
		_mode = "friends";
		RequestLeaderboard();		
    }

    private void RequestLeaderboard()
    {
        // A request during a running download is dropped, leaving the current rows and the old
        // scope highlight, although the caller has already changed _mode.
        if (MainManager.PlatformHandler.IsDownloading())
            return;

        ShowLoadingText();
        MarkButton();
        // Only starts the request for ten rows of the current leaderboard and scope; rows are
        // drawn when FillLeaderboard is called.
        MainManager.PlatformHandler.GetLeaderBoardData(_leaderboardID, _mode, 10);
    }

    private void MarkButton()
    {
        buttonGlobalText.color = Color.white;
        buttonLocalText.color = Color.white;
        buttonFriendsText.color = Color.white;

        // An unknown mode leaves all three labels white.
        switch (_mode)
        {
            case "global":
                buttonGlobalText.color = Color.green;
                break;
            case "local":
                buttonLocalText.color = Color.green;
                break;
            case "friends":
                buttonFriendsText.color = Color.green;
                break;
        }
    }
    

    public void NextButton()
    {
        if (MainManager.PlatformHandler.IsDownloading())
            return;
        // Example: moving forward from ID 6 wraps to 0, and PrevButton moves back from 0 to 6.
        _leaderboardID++;
        if (_leaderboardID >= HIGHSCORE_TABLE_NUM)
        {
            _leaderboardID = 0;
        }

        LoadLeaderboard();
    }

    public void PrevButton()
    {
        if (MainManager.PlatformHandler.IsDownloading())
            return;
        _leaderboardID--;
        if (_leaderboardID < 0)
        {
            _leaderboardID = HIGHSCORE_TABLE_NUM - 1;
        }

        LoadLeaderboard();
    }

    public void LoadLeaderboard()
    {
        // The title shows the season line at half size above the localized leaderboard name.
        highscoreTitle.text = "<size=50%>" + LocalizationManager.Instance.GetLocalizedString("Main Menu", "SEASON") + " " + MainManager.SEASON.ToString() + "\n</size>";
        highscoreTitle.text += LocalizationManager.Instance.GetLocalizedString("Main Menu", titles[_leaderboardID]);
        // Reloading goes through the scope's button handler, so the request, loading text and
        // label highlight follow the same path as a manual scope change; an unrecognized _mode
        // requests nothing.
        switch (_mode)
        {
            case "global":
                GlobalButton();
                break;
            case "local":
                LocalButton();
                break;
            case "friends":
                FriendsButton();
                break;
        }

        
    }

    public int GetLeaderboardID()
    {
        return _leaderboardID;
    }
}
