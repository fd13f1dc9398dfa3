/*
 * Declares a cloud saved-games service whose save, load and lookup calls return nothing and report
 * results through the callbacks they are given, so callers must continue their work inside those
 * callbacks.
 */
using System;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// A platform's cloud saved games service, as used by CloudPersistenceManager.
    /// </summary>
    public interface ICloudPersistenceController
    {
        void SaveGame(string title, string description, Texture2D snapshot, byte[] saveData, Action<bool, string, string> onSaveCompleted);
        void GetLastSavedGame(Action<string, string> onGameLoaded, string preferredTitle = null);
        void LoadGame(string title, Action<bool, string, byte[]> onLoadCompleted);
        void LoadLastSavedGame(Action<bool, string, byte[]> onLoadCompleted, string preferredTitle = null);
        void DeleteGame(string title);
    }
}
