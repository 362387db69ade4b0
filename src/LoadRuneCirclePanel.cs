/*
 * Lists saved rune circle loadouts and loads one, from a file or a transfer string, into the
 * current slot. LoadAllEntries rebuilds the list from the runeCircleLoadouts folder. Each load
 * passes through CheckLoadDataReport, which stops on failure and otherwise reports missing and
 * support runes in a popout. ReloadRuneCircle then rebuilds the circle and closes the window.
 * Deleting a save asks for confirmation and then rebuilds the list.
 */
using System;
using System.Collections.Generic;
using Platforms.Handler;
using UnityEngine;
using UnityEngine.UI;

public class LoadRuneCirclePanel : MonoBehaviour
{
    public GameObject runeCircleLoadoutEntryPrefab;
    public RectTransform contentPanel;
    public CloseableWindow closeableWindow;
    public GameObject confirmPopoutRef;
    public MissingRunesPopout missingRunesPopoutRef;

    /// <summary>
    /// Holds the entries created by the last rebuild, which are destroyed at the start of the next
    /// one.
    /// </summary>
    private List<GameObject> _runeCircleLoadoutEntries = new List<GameObject>();

    private void Start()
    {
        LoadAllEntries();
    }

    public void LoadAllEntries()
    {
        PlatformFile[] files = MainManager.PlatformHandler.GetFiles("runeCircleLoadouts/");
        // Case-insensitive ordinal sort, so names such as alpha and Beta list alphabetically
        // regardless of case.
        Array.Sort(files, (f1, f2) => string.Compare(f1.Name, f2.Name, StringComparison.OrdinalIgnoreCase));
        
        foreach (var entry in _runeCircleLoadoutEntries)
        {
            // Old entries, including any earlier no-data placeholder, are removed before new ones
            // are added.
            Destroy(entry);
        }
        _runeCircleLoadoutEntries.Clear();

        int createdEntries = 0;
        
        foreach (var file in files)
        {
            string fileName = file.Name;
            GameObject entry = Instantiate(runeCircleLoadoutEntryPrefab, transform);
            // When SetEntryText returns false, the entry is discarded, so rejected files neither
            // appear nor count.
            if (!entry.GetComponent<RuneCircleLoadoutEntry>().SetEntryText(fileName))
            {
                Destroy(entry);
            }
            else
            {
                _runeCircleLoadoutEntries.Add(entry);
                createdEntries++;
            }
        }

        // When no file was accepted, a single placeholder entry shows the no-data text.
        if (createdEntries == 0)
        {
            GameObject noDataEntry = Instantiate(runeCircleLoadoutEntryPrefab, transform);
            noDataEntry.GetComponent<RuneCircleLoadoutEntry>().SetNoDataText();
            _runeCircleLoadoutEntries.Add(noDataEntry);
        }
        
        // Forces the content layout to update in this frame rather than waiting for the next
        // layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentPanel);
    }

    public void LoadRuneCircleFromFile(string fileName)
    {
        SaveDataManager.LoadDataReport loadDataReport =
            SaveDataManager.Instance.LoadRuneCircleFromFilename(RuneCircleManager.Instance.GetCurrentSlotID(), fileName);
        
        if (!CheckLoadDataReport(loadDataReport))
        {
            return;
        }
        
        ReloadRuneCircle();
    }

    public void LoadRuneCircleFromString(string base64)
    {
        SaveDataManager.LoadDataReport loadDataReport =
            SaveDataManager.Instance.LoadRuneCircleFromString(RuneCircleManager.Instance.GetCurrentSlotID(), base64);
        
        if (!CheckLoadDataReport(loadDataReport))
        {
            return;
        }
        
        ReloadRuneCircle();
    }


    /// <summary>
    /// Returns false only when the report says the load failed, after logging its error and showing
    /// a generic message. Missing or support runes do not block the load.
    /// </summary>
    private bool CheckLoadDataReport(SaveDataManager.LoadDataReport loadDataReport)
    {
        if (!loadDataReport.success)
        {
            Debug.Log("Failed to load Rune Circle: " + loadDataReport.errorMessage);
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
            return false;
        }

        // Each rune becomes one numbered line of localized title, tier, rune type, damage type and
        // profession, separated by dashes. Numbering restarts at 1 for the support section.
        string missingRunesString = "";
        int iterator = 1;
        // The red, centred heading is added only when there are missing runes.
        if (loadDataReport.missingRunes.Count > 0)
        {
            missingRunesString += "<align=center><color=red>";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "MISSING_RUNES_INFO");
            missingRunesString += "</color></align>\n";
        }
        foreach (Rune rune in loadDataReport.missingRunes)
        {
            missingRunesString += iterator.ToString() + ". ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", rune.title) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + rune.tier) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeType.ToString()) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "DamageType") + ": ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.damageType.ToString()) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "Profession") + ": ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.profession.ToString()) + "\n";
            iterator++;
        }
        
        iterator = 1;
        if (loadDataReport.supportRunes.Count > 0)
        {
            missingRunesString += "\n<align=center>";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "SUPPORT_RUNES_INFO");
            missingRunesString += "</align>\n";
        }
        foreach (Rune rune in loadDataReport.supportRunes)
        {
            missingRunesString += iterator.ToString() + ". ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", rune.title) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + rune.tier) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeType.ToString()) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "DamageType") + ": ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.damageType.ToString()) + " - ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Runes", "Profession") + ": ";
            missingRunesString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.profession.ToString()) + "\n";
            iterator++;
        }
        
        // The popout opens only when either list is non-empty, because otherwise the string stays
        // empty.
        if (missingRunesString != "")
        {
            missingRunesPopoutRef.SetInfoText(missingRunesString);
            missingRunesPopoutRef.gameObject.SetActive(true);
        }

        return true;
    }

    private void ReloadRuneCircle()
    {
        // Invested points are read before ResetAll and written back after it. Whatever ResetAll
        // does to them, the manager and circle are reinitialized with the old value.
        int investedRunePoints = RuneCircleManager.Instance.investedRunePoints;
        Debug.Log("Reloading rune circle with invested points: " + investedRunePoints);

        RuneCircle.Instance.ResetAll();
        RuneCircleManager.Instance.investedRunePoints = investedRunePoints;
        RuneCircleManager.Instance.Init(-1);
        RuneCircle.Instance.InitializeRuneCircle();
        
        closeableWindow.CloseWindow();
    }
    
    public void DeleteEntry(string fileName)
    {
        // The popout is activated before it is configured, and the file is deleted only when its
        // confirm action runs.
        confirmPopoutRef.SetActive(true);
        ConfirmPopout confirmPopout = confirmPopoutRef.GetComponent<ConfirmPopout>();
        confirmPopout.SetConfirmText(string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "DELETE_SAVE_CONFIRMATION"), fileName));
        confirmPopout.SetConfirmAction(() =>
        {
            // The path appends the .save extension to the entry name, so pvp becomes
            // runeCircleLoadouts/pvp.save, and the list is rebuilt afterwards.
            MainManager.PlatformHandler.Delete("runeCircleLoadouts/" + fileName + ".save");
            LoadAllEntries();
        });
    }
}
