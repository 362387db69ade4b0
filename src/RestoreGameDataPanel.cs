/*
 * Lists the platform's backup files as entries, newest first, or a single no-backup entry when
 * there are none. RestoreGameData forwards a chosen backup to the confirmation popout.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Platforms.Handler;
using UnityEngine.UI;

public class RestoreGameDataPanel : MonoBehaviour
{
    public GameDataEntry gameDataEntryPrefab;
    public RectTransform contentPanel;
    public RestoreGameDataPopout restoreGameDataPopout;
    
    void Start()
    {
        var platform = MainManager.PlatformHandler;
        var backupFiles = platform.GetBackupFiles();
        
        Debug.Log($"{nameof(RestoreGameDataPanel)} found {backupFiles?.Length ?? 0} backup files.");

        if (backupFiles.Length == 0)
        {
            Instantiate(gameDataEntryPrefab, transform).SetNoBackupDataText();
            return;
        }
        
        // The comparer compares y with x, so entries whose names parse to later dates come first.
        Array.Sort(backupFiles, (x, y) =>
        {
            platform.TryParseBackupDate(x.Name, out var backupXDate);
            platform.TryParseBackupDate(y.Name, out var backupYDate);
            return DateTime.Compare(backupYDate, backupXDate);
        });
        
        foreach (var backupFile in backupFiles)
        {
            Instantiate(gameDataEntryPrefab, transform).SetEntryText(backupFile.Name);
        }
        
        // Forces the layout to rebuild now, so the new entries are sized and placed within the
        // same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentPanel);
    }

    public void RestoreGameData(SaveDataManager.GlobalData gameData)
    {
        restoreGameDataPopout.RestoreGameData(gameData);
    }
}
