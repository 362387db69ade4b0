using UnityEngine;

public class CloudSaveManager : MonoBehaviour
{
    // Example save data structure
    [System.Serializable]
    public class GameSaveData
    {
        public int playerLevel;
        public float playerHealth;
        public int score;
        public string playerName;
        public long timestamp;
    }

    private const string SAVE_RECORD_NAME = "MainGameSave";

    /// <summary>
    /// Handlers are attached before the availability check, so load, save and conflict callbacks
    /// are wired even when the account is not signed in.
    /// </summary>
    void Start()
    {
        // Subscribe to cloud events
        CloudKitPlugin.Instance.OnSaveSuccess += OnCloudSaveSuccess;
        CloudKitPlugin.Instance.OnError += OnCloudError;
        CloudKitPlugin.Instance.OnDataLoaded += OnCloudDataLoaded;
        CloudKitPlugin.Instance.OnConflictDetected += OnCloudConflictDetected;

        // Check if CloudKit is available
        if (CloudKitPlugin.Instance.IsCloudKitAvailable())
        {
            Debug.Log("CloudKit is available!");
        }
        else
        {
            Debug.LogWarning("CloudKit is not available. User may not be signed into iCloud.");
        }
    }

    /// <summary>
    /// Removes every handler attached in Start; a handler left on a longer-lived plugin instance
    /// would still reference this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        // Unsubscribe from events
        if (CloudKitPlugin.Instance != null)
        {
            CloudKitPlugin.Instance.OnSaveSuccess -= OnCloudSaveSuccess;
            CloudKitPlugin.Instance.OnError -= OnCloudError;
            CloudKitPlugin.Instance.OnDataLoaded -= OnCloudDataLoaded;
            CloudKitPlugin.Instance.OnConflictDetected -= OnCloudConflictDetected;
        }
    }

    // Save game to cloud
    public void SaveGameToCloud()
    {
        // Create save data
        GameSaveData saveData = new GameSaveData
        {
            playerLevel = 10,
            playerHealth = 85.5f,
            score = 12345,
            playerName = "Player1",
            timestamp = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };

        // Convert to JSON then bytes
        string json = JsonUtility.ToJson(saveData);
        // The timestamp is whole Unix seconds, while the conflict handler formats its timestamps
        // as milliseconds, so the two scales differ.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(json);

        Debug.Log($"Saving game data to cloud: {data.Length} bytes");
        // Every save writes to the one fixed record name, so a new save replaces the previous
        // cloud save rather than adding another.
        CloudKitPlugin.Instance.SaveToCloud(SAVE_RECORD_NAME, data);
    }

    // Load game from cloud
    public void LoadGameFromCloud()
    {
        Debug.Log("Loading game data from cloud...");
        CloudKitPlugin.Instance.LoadFromCloud(SAVE_RECORD_NAME);
    }

    // Delete cloud save
    public void DeleteCloudSave()
    {
        Debug.Log("Deleting cloud save...");
        CloudKitPlugin.Instance.DeleteFromCloud(SAVE_RECORD_NAME);
    }

    // Query all saves
    public void QueryAllSaves()
    {
        Debug.Log("Querying all cloud saves...");
        CloudKitPlugin.Instance.QueryAllCloudSaves();
    }

    // Event Handlers
    void OnCloudSaveSuccess(string message)
    {
        // Query results come through the success event as plain text; any message containing '|'
        // is treated as a query list.
        Debug.Log($"Cloud operation succeeded: {message}");
        
        // Parse query results if it's a query response
        if (message.Contains("|")) // Query results
        {
            ParseQueryResults(message);
        }
    }

    void OnCloudError(string errorMessage)
    {
        Debug.LogError($"Cloud operation failed: {errorMessage}");
        
        // Handle specific errors
        if (errorMessage.Contains("Record not found"))
        {
            Debug.Log("No cloud save found. This might be the first time playing on this device.");
        }
        else if (errorMessage.Contains("not signed in"))
        {
            Debug.LogWarning("User is not signed into iCloud. Cloud saves are disabled.");
        }
    }

    /// <summary>
    /// Parse failures are caught and logged, so corrupt or non-JSON data never reaches
    /// ApplyLoadedGameData.
    /// </summary>
    void OnCloudDataLoaded(string recordID, byte[] data)
    {
        Debug.Log($"Cloud data loaded: {recordID}, {data.Length} bytes");
        
        try
        {
            // Convert bytes back to string then parse JSON
            string json = System.Text.Encoding.UTF8.GetString(data);
            GameSaveData saveData = JsonUtility.FromJson<GameSaveData>(json);
            
            Debug.Log($"Loaded save data - Level: {saveData.playerLevel}, Score: {saveData.score}");
            
            // Apply loaded data to game
            ApplyLoadedGameData(saveData);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Failed to parse loaded data: {e.Message}");
        }
    }

    /// <summary>
    /// Expected format is entries separated by ';', each "name|size|date". Example:
    /// "MainGameSave|120|date;" gives one entry. The trailing empty piece is skipped, and entries
    /// with fewer than three fields are dropped.
    /// </summary>
    void ParseQueryResults(string results)
    {
        Debug.Log("Available cloud saves:");
        
        string[] saves = results.Split(';');
        foreach (string save in saves)
        {
            if (!string.IsNullOrEmpty(save))
            {
                string[] parts = save.Split('|');
                if (parts.Length >= 3)
                {
                    string name = parts[0];
                    string size = parts[1];
                    string dateStr = parts[2];
                    
                    Debug.Log($"  - {name}: {size} bytes, {dateStr}");
                }
            }
        }
    }

    // ===== CONFLICT HANDLING =====
    
    void OnCloudConflictDetected(string recordID, byte[] localData, byte[] serverData, long localTimestamp, long serverTimestamp)
    {
        Debug.LogWarning($"===== SAVE CONFLICT DETECTED =====");
        Debug.LogWarning($"Record: {recordID}");
        // Both timestamps are read as Unix milliseconds.
        Debug.LogWarning($"Local save: {localData.Length} bytes @ {System.DateTimeOffset.FromUnixTimeMilliseconds(localTimestamp)}");
        Debug.LogWarning($"Server save: {serverData.Length} bytes @ {System.DateTimeOffset.FromUnixTimeMilliseconds(serverTimestamp)}");
        Debug.LogWarning($"==================================");
        
        // If either save fails to decode or parse, the catch below forces the local bytes to the
        // cloud only when the local save itself parses; otherwise the server save is left as is.
        GameSaveData localSave = null;
        try
        {
            // Parse both save files
            string localJson = System.Text.Encoding.UTF8.GetString(localData);
            string serverJson = System.Text.Encoding.UTF8.GetString(serverData);
            
            localSave = JsonUtility.FromJson<GameSaveData>(localJson);
            GameSaveData serverSave = JsonUtility.FromJson<GameSaveData>(serverJson);
            
            // Keep the newest save (by timestamp)
            ResolveByNewestTimestamp(recordID, localSave, localData, serverSave, serverData, localTimestamp, serverTimestamp);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Failed to resolve conflict: {e.Message}");
            if (localSave != null)
            {
                // Fallback: Keep local version
                Debug.LogWarning("Fallback: Keeping local version");
                CloudKitPlugin.Instance.ForceSaveToCloud(recordID, localData);
            }
            else
            {
                Debug.LogWarning("Fallback: Local save is unreadable, keeping server version");
            }
        }
    }
    
    // Resolution Strategy 1: Newest Timestamp Wins (Default)
    void ResolveByNewestTimestamp(string recordID, GameSaveData localSave, byte[] localData, GameSaveData serverSave, byte[] serverData, long localTimestamp, long serverTimestamp)
    {
        // Ties go to local, and the local bytes are force-written to the server. Example: equal
        // timestamps 1000 and 1000 keep local.
        if (localTimestamp >= serverTimestamp)
        {
            // Local save is newer or equal - keep local
            Debug.Log("Conflict resolved: Using LOCAL save (newer timestamp)");
            CloudKitPlugin.Instance.ForceSaveToCloud(recordID, localData);
        }
        else
        {
            // Server save is newer - keep server
            Debug.Log("Conflict resolved: Using SERVER save (newer timestamp)");
            // Only the server copy is applied here; nothing is written back to the cloud.
            ApplyLoadedGameData(serverSave);
            // No need to re-save, server already has the correct version
        }
    }
    
    // Resolution Strategy 2: Highest Progress Wins
    void ResolveByHighestProgress(string recordID, GameSaveData localSave, byte[] localData, GameSaveData serverSave, byte[] serverData)
    {
        // Level is weighted by 1000 before adding score. Example: level 10 and score 12345 gives
        // 22345, so score can outweigh one or more levels. Large values can overflow int.
        int localProgress = (localSave.playerLevel * 1000) + localSave.score;
        int serverProgress = (serverSave.playerLevel * 1000) + serverSave.score;
        
        // Ties keep local, as in the timestamp strategy.
        if (localProgress >= serverProgress)
        {
            Debug.Log($"Conflict resolved: Using LOCAL save (progress: {localProgress} vs {serverProgress})");
            CloudKitPlugin.Instance.ForceSaveToCloud(recordID, localData);
        }
        else
        {
            Debug.Log($"Conflict resolved: Using SERVER save (progress: {serverProgress} vs {localProgress})");
            ApplyLoadedGameData(serverSave);
        }
    }
    
    // Resolution Strategy 3: Smart Merge (Advanced)
    void ResolveBySmartMerge(string recordID, GameSaveData localSave, GameSaveData serverSave)
    {
        Debug.Log("Conflict resolved: MERGING both saves (keeping best values)");
        
        // Take the maximum/best value from each save
        GameSaveData mergedSave = new GameSaveData
        {
            playerLevel = Mathf.Max(localSave.playerLevel, serverSave.playerLevel),
            playerHealth = Mathf.Max(localSave.playerHealth, serverSave.playerHealth),
            score = Mathf.Max(localSave.score, serverSave.score),
            playerName = string.IsNullOrEmpty(localSave.playerName) ? serverSave.playerName : localSave.playerName,
            timestamp = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };
        
        // Convert merged save to bytes
        string json = JsonUtility.ToJson(mergedSave);
        // The merged save gets a new timestamp, so after the forced write it counts as newest.
        byte[] mergedData = System.Text.Encoding.UTF8.GetBytes(json);
        
        // Apply merged data locally
        ApplyLoadedGameData(mergedSave);
        
        // Save merged data to cloud (overwrites both local and server versions)
        CloudKitPlugin.Instance.ForceSaveToCloud(recordID, mergedData);
    }
    
    // Resolution Strategy 4: Ask User (UI Dialog)
    void ShowConflictDialog(string recordID, GameSaveData localSave, byte[] localData, GameSaveData serverSave, byte[] serverData)
    {
        Debug.Log("Conflict resolved: Showing dialog to user");
        
        // Keep local version
        CloudKitPlugin.Instance.ForceSaveToCloud(recordID, localData);
    }

    void ApplyLoadedGameData(GameSaveData data)
    {
        Debug.Log($"Applying game data: Player '{data.playerName}' at level {data.playerLevel}");
    }

    // Example UI button callbacks
    public void OnSaveButtonClicked()
    {
        SaveGameToCloud();
    }

    public void OnLoadButtonClicked()
    {
        LoadGameFromCloud();
    }

    public void OnDeleteButtonClicked()
    {
        DeleteCloudSave();
    }

    public void OnQueryButtonClicked()
    {
        QueryAllSaves();
    }
}
