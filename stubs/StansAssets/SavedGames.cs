// Stand-in for Stan's Assets Google Play saved games: snapshots kept as files under <persistentDataPath>/SavedGames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class GP_SnapshotMeta
{
    public string Title { get; set; }
    public string Description { get; set; }
    public long LastModifiedTimestamp { get; set; }
    public long PlayedTime { get; set; }
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta { get; }
    public byte[] bytes { get; }

    public GP_Snapshot(GP_SnapshotMeta meta, byte[] bytes)
    {
        this.meta = meta;
        this.bytes = bytes;
    }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_Snapshot Snapshot { get; }

    public GP_SpanshotLoadResult(GP_Snapshot snapshot, string message = "") : base(snapshot != null, message)
    {
        Snapshot = snapshot;
    }
}

// Raised when the local and the stored copy differ; one folder never disagrees with itself, so this never comes.
public class GP_SnapshotConflict
{
    public GP_Snapshot Snapshot { get; }
    public GP_Snapshot ConflictingSnapshot { get; }

    public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public void Resolve(GP_Snapshot snapshot)
    {
        GooglePlaySavedGamesManager.Write(snapshot.meta, snapshot.bytes);
    }
}

// Each snapshot is <title>.bin with its data and <title>.json with its meta; the player must be connected.
public class GooglePlaySavedGamesManager : SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
    public static event Action<GP_SnapshotConflict> ActionConflict;

    public List<GP_SnapshotMeta> AvailableGameSaves { get; } = new List<GP_SnapshotMeta>();

    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "SavedGames"); }
    }

    private static bool IsConnected
    {
        get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
    }

    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] spanshotData, long PlayedTime)
    {
        if (!IsConnected)
        {
            ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(null, "Not connected"));
            return;
        }
        GP_SnapshotMeta meta = new GP_SnapshotMeta
        {
            Title = name,
            Description = description,
            LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            PlayedTime = PlayedTime
        };
        // coverImage is ignored and the snapshot is written at once to a local file; the real
        // manager sends it, with its cover, to Google Play asynchronously.
        Write(meta, spanshotData ?? new byte[0]);
        ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(new GP_Snapshot(meta, spanshotData)));
    }

    public void LoadSpanshotByName(string name)
    {
        // Reads the local file and raises the result before returning; the real manager loads from
        // Google Play asynchronously.
        GP_Snapshot snapshot = IsConnected ? Read(name) : null;
        ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(snapshot, snapshot == null ? "Snapshot not found: " + name : ""));
    }

    public void DeleteSpanshotByName(string name)
    {
        if (IsConnected)
        {
            File.Delete(DataFile(name));
            File.Delete(MetaFile(name));
            AvailableGameSaves.RemoveAll(m => m.Title == name);
        }
    }

    public void LoadAvailableSavedGames()
    {
        if (!IsConnected)
        {
            ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(false, "Not connected"));
            return;
        }
        AvailableGameSaves.Clear();
        if (Directory.Exists(Folder))
        {
            foreach (string metaFile in Directory.GetFiles(Folder, "*.json"))
            {
                AvailableGameSaves.Add(JsonSerializer.Deserialize<GP_SnapshotMeta>(File.ReadAllText(metaFile)));
            }
        }
        ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(true));
    }

    internal static void Write(GP_SnapshotMeta meta, byte[] data)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllBytes(DataFile(meta.Title), data);
        File.WriteAllText(MetaFile(meta.Title), JsonSerializer.Serialize(meta));
    }

    private static GP_Snapshot Read(string name)
    {
        if (name == null || !File.Exists(DataFile(name)) || !File.Exists(MetaFile(name)))
        {
            return null;
        }
        GP_SnapshotMeta meta = JsonSerializer.Deserialize<GP_SnapshotMeta>(File.ReadAllText(MetaFile(name)));
        return new GP_Snapshot(meta, File.ReadAllBytes(DataFile(name)));
    }

    private static string DataFile(string name)
    {
        return Path.Combine(Folder, FileName(name) + ".bin");
    }

    private static string MetaFile(string name)
    {
        return Path.Combine(Folder, FileName(name) + ".json");
    }

    private static string FileName(string name)
    {
        char[] chars = (name ?? string.Empty).ToCharArray();
        char[] invalid = Path.GetInvalidFileNameChars();
        for (int i = 0; i < chars.Length; i++)
        {
            if (Array.IndexOf(invalid, chars[i]) >= 0)
            {
                chars[i] = '_';
            }
        }
        return new string(chars);
    }
}
