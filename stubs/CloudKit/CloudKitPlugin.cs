// Stand-in for the iOS CloudKit plugin (the native iCloud save bridge): iCloud is a host service that
// is not here, so CloudKit reports itself unavailable and every cloud call answers through OnError.
using System;

public class CloudKitPlugin
{
    const string NOT_AVAILABLE = "CloudKit is not available on this device";

    public static CloudKitPlugin Instance { get; } = new CloudKitPlugin();

    public event Action<string> OnError;

    // Never raised: without CloudKit no call succeeds, loads data or meets a conflict.
#pragma warning disable CS0067
    public event Action<string> OnSaveSuccess;
    public event Action<string, byte[]> OnDataLoaded;
    public event Action<string, byte[], byte[], long, long> OnConflictDetected;
#pragma warning restore CS0067

    public bool IsCloudKitAvailable() => false;

    public void SaveToCloud(string recordName, byte[] data) => Fail("save " + recordName);
    public void ForceSaveToCloud(string recordName, byte[] data) => Fail("save " + recordName);
    public void LoadFromCloud(string recordName) => Fail("load " + recordName);
    public void DeleteFromCloud(string recordName) => Fail("delete " + recordName);
    public void QueryAllCloudSaves() => Fail("query saves");

    void Fail(string operation) => OnError?.Invoke(NOT_AVAILABLE + ": cannot " + operation);
}
