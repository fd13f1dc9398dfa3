/*
 * Stores and fetches game saves as Google Play saved-game snapshots through a plugin's static
 * events and singleton managers. Each public call keeps its callback in a field, and if the player
 * is not connected it waits for the next connection result before acting, starting a connection
 * unless one is already under way. Each plugin event handler is attached just before its request
 * and detaches itself when it runs, then answers the stored callback and clears it. The conflict
 * handler is attached in the constructor, detached in the finalizer, and keeps the snapshot
 * modified later.
 */
using UnityEngine;

using System;

namespace com.RalleVel
{
    public class GooglePlayPersistenceController : ICloudPersistenceController
    {
        /// <summary>
        /// One slot per operation kind, shared by the public calls and the event handlers; LoadGame
        /// and LoadLastSavedGame share _onLoadComplete. A second call of the same kind before the
        /// first finishes replaces the stored callback, so only the newer caller is answered.
        /// </summary>
        private Action<bool, string, string> _onSaveComplete;
        private Action<string, string> _onGameLoaded;
        private Action<bool, string, byte[]> _onLoadComplete;
        /// <summary>
        /// Title to prefer when choosing among several saves; set by GetLastSavedGame and
        /// LoadLastSavedGame and read by the list handlers.
        /// </summary>
        string _preferredTitle;
        public GooglePlayPersistenceController()
        {
            // Attached for the object's life rather than per request, so a conflict raised during
            // any save or load is resolved by the same rule.
            GooglePlaySavedGamesManager.ActionConflict += GooglePlaySavedGamesManager_ActionConflict;
        }

        ~GooglePlayPersistenceController()
        {
            GooglePlaySavedGamesManager.ActionConflict -= GooglePlaySavedGamesManager_ActionConflict;
        }
        #region ICloudPersistenceController implementation

        public void SaveGame(string title, string description, Texture2D snapshot, byte[] saveData, Action<bool, string, string> onSaveCompleted)
        {
            _onSaveComplete = onSaveCompleted;
            // When not connected, the request is deferred to the connection result. The anonymous
            // handler removes itself when it runs, so it answers only the next connection result.
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                // Declared first so the delegate can capture its own variable and remove itself
                // from the event.
                Action<GooglePlayConnectionResult> onConnected = null;
                GooglePlayConnection.ActionConnectionResultReceived += onConnected = delegate(GooglePlayConnectionResult result)
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= onConnected;
                    if (result.IsSuccess)
                    {
                        SaveGameToGooglePlay(title, description, snapshot, saveData);
                    }
                    else
                    {
                        // A failed connection reports failure with null title and description,
                        // then clears the slot.
                        if (_onSaveComplete != null) _onSaveComplete(false, null, null);
                        _onSaveComplete = null;
                    }
                };

                // When a connection attempt is already running, its result will reach the handler,
                // so no second Connect is made.
                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
            else
            {
                SaveGameToGooglePlay(title, description, snapshot, saveData);
            }
        }

        public void GetLastSavedGame(System.Action<string, string> onGameLoaded, string preferredTitle = null)
        {
            _onGameLoaded = onGameLoaded;
            _preferredTitle = preferredTitle;

            // Same connect-then-act pattern as SaveGame, here listing saves and reporting only the
            // chosen save's title and description.
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                Action<GooglePlayConnectionResult> onConnected = null;
                GooglePlayConnection.ActionConnectionResultReceived += onConnected = delegate(GooglePlayConnectionResult result)
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= onConnected;
                    if (result.IsSuccess)
                    {
                        LoadSaveGameFromGooglePlay(false);
                    }
                    else
                    {
                        if (_onGameLoaded != null) _onGameLoaded(null, null);
                        _onGameLoaded = null;
                    }
                };

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
            else
            {
                LoadSaveGameFromGooglePlay(false);
            }
        }

        public void LoadGame(string title, Action<bool, string, byte[]> onLoadCompleted)
        {
            _onLoadComplete = onLoadCompleted;
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                Action<GooglePlayConnectionResult> onConnected = null;
                GooglePlayConnection.ActionConnectionResultReceived += onConnected = delegate(GooglePlayConnectionResult result)
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= onConnected;
                    if (result.IsSuccess)
                    {
                        // The load handler is attached before the request is made, so even a
                        // result raised during the call reaches it.
                        GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                        SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.LoadSpanshotByName(title);
                    }
                    else
                    {
                        // LoadGame reports failure with an empty string title, where SaveGame
                        // passes null.
                        if (_onLoadComplete != null) _onLoadComplete(false, string.Empty, null);
                        _onLoadComplete = null;
                    }
                };

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
            else
            {
                GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.LoadSpanshotByName(title);
            }
        }

        public void LoadLastSavedGame(Action<bool, string, byte[]> onLoadCompleted, string preferredTitle = null)
        {
            _onLoadComplete = onLoadCompleted;
            _preferredTitle = preferredTitle;
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                Action<GooglePlayConnectionResult> onConnected = null;
                GooglePlayConnection.ActionConnectionResultReceived += onConnected = delegate(GooglePlayConnectionResult result)
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= onConnected;
                    if (result.IsSuccess)
                    {
                        LoadSaveGameFromGooglePlay(true);
                    }
                    else
                    {
                        if (_onLoadComplete != null) _onLoadComplete(false, string.Empty, null);
                        _onLoadComplete = null;
                    }
                };

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
            else
            {
                LoadSaveGameFromGooglePlay(true);
            }
        }

        /// <summary>
        /// There is no callback, and a failed connection drops the deletion without any report.
        /// </summary>
        public void DeleteGame(string title)
        {
            if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
            {
                Action<GooglePlayConnectionResult> onConnected = null;
                GooglePlayConnection.ActionConnectionResultReceived += onConnected = delegate(GooglePlayConnectionResult result)
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= onConnected;
                    if (result.IsSuccess)
                    {
                        DeleteGameFromGooglePlay(title);
                    }
                };

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
            }
            else
            {
                DeleteGameFromGooglePlay(title);
            }
        }

        #endregion

        /// <summary>
        /// Picks whichever snapshot was modified later; on equal timestamps the local one is kept.
        /// For example, local at 500 and server at 700 resolve to the server copy.
        /// </summary>
        private void GooglePlaySavedGamesManager_ActionConflict(GP_SnapshotConflict result)
        {
            GP_Snapshot local = result.Snapshot;
            GP_Snapshot server = result.ConflictingSnapshot;
            if (local.meta.LastModifiedTimestamp < server.meta.LastModifiedTimestamp)
                result.Resolve(server);
            else
                result.Resolve(local);
        }

        private void GooglePlaySavedGamesManager_ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            // Detaches first so this handler answers only one save result.
            GooglePlaySavedGamesManager.ActionGameSaveResult -= GooglePlaySavedGamesManager_ActionGameSaveResult;

            if (_onSaveComplete != null)
            {
                if (result.IsSucceeded)
                {
                    // Success passes back the title and description the saved snapshot carries.
                    _onSaveComplete(true, result.Snapshot.meta.Title, result.Snapshot.meta.Description);
                }
                else
                {
                    // Failure passes the plugin's message to Debug.LogWarning, then reports false
                    // with null title and description.
                    Debug.LogWarning(result.Message);
                    _onSaveComplete(false, null, null);
                }
            }
            _onSaveComplete = null;
        }

        /// <summary>
        /// loadLastGame picks which list handler runs: the LoadLast one goes on to load the chosen
        /// save's data, the other only reports its title and description.
        /// </summary>
        private void LoadSaveGameFromGooglePlay(bool loadLastGame)
        {
            if (loadLastGame)
                GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast;
            else
                GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded;
            // Requests the list of saves; the handler attached above receives the result.
            SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.LoadAvailableSavedGames();
        }

        private void SaveGameToGooglePlay(string title, string description, Texture2D snapshot, byte[] saveData)
        {
            GooglePlaySavedGamesManager.ActionGameSaveResult += GooglePlaySavedGamesManager_ActionGameSaveResult;
            SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot(title, description, snapshot, saveData, DateTime.Now.Ticks);
        }

        private void GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded(GooglePlayResult result)
        {
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded;

            // A failed request or an empty list reports null title and description.
            if (result.IsSucceeded && SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 0)
            {
                if (SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 1)
                {
                    GP_SnapshotMeta fileToLoad = null;
                    // Scans every save: a non-empty preferred title that matches ends the scan
                    // with that save, otherwise the most recently modified one seen so far is
                    // kept. For example, A at 100, B at 300 and C at 200 titled as preferred give
                    // A, then B, then C; without the match the result would be B.
                    for (int i = 0; i < SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(_preferredTitle) && SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].Title == _preferredTitle)
                        {
                            fileToLoad = SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                            break;
                        }
                        else if (fileToLoad == null || SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].LastModifiedTimestamp > fileToLoad.LastModifiedTimestamp)
                        {
                            fileToLoad = SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                        }
                    }
                    
                    if (_onGameLoaded != null)
                    {
                        if (fileToLoad == null)
                        _onGameLoaded(null, null);
                        else
                        _onGameLoaded(fileToLoad.Title, fileToLoad.Description);
                    }
                }
                else
                {
                    // With a single save the preferred title is not compared; that save is
                    // reported.
                    GP_SnapshotMeta fileToLoad = SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[0];
                    if (_onGameLoaded != null) _onGameLoaded(fileToLoad.Title, fileToLoad.Description);
                }
            }
            else
            {
                if (_onGameLoaded != null) _onGameLoaded(null, null);
            }
            // Both stored values are cleared whichever branch ran, so the next GetLastSavedGame
            // starts fresh.
            _onGameLoaded = null;
            _preferredTitle = null;
        }

        private void GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast(GooglePlayResult result)
        {
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast;

            if (result.IsSucceeded && SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 0)
            {
                if (SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 1)
                {
                    GP_SnapshotMeta fileToLoad = null;
                    for (int i = 0; i < SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count; i++)
                    {
                        // Same choice as the title-only handler, but the title is compared with
                        // _preferredTitle directly, without the emptiness check.
                        if (SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].Title == _preferredTitle)
                        {
                            fileToLoad = SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                            break;
                        }
                        else if (fileToLoad == null || SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].LastModifiedTimestamp > fileToLoad.LastModifiedTimestamp)
                        {
                            fileToLoad = SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                        }
                    }

                    if (fileToLoad != null)
                    {
                        GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                        // The chosen save is then loaded by title, and its data reaches the caller
                        // through the load handler.
                        SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.LoadSpanshotByName(fileToLoad.Title);
                    }
                }
                else
                {
                    GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                    SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.LoadSpanshotByName(SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[0].Title);
                }
            }
            else
            {
                // A failed or empty listing ends the request here, reporting failure with an empty
                // title and no data.
                if (_onLoadComplete != null) _onLoadComplete(false, string.Empty, null);
                _onLoadComplete = null;
                _preferredTitle = null;
            }
        }

        private void GooglePlaySavedGamesManager_ActionGameSaveLoaded(GP_SpanshotLoadResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveLoaded -= GooglePlaySavedGamesManager_ActionGameSaveLoaded;

            // Success passes the snapshot's title and raw bytes; failure passes an empty title and
            // null data.
            if (result.IsSucceeded)
            {
                if (_onLoadComplete != null)
                    _onLoadComplete(true, result.Snapshot.meta.Title, result.Snapshot.bytes);
            }
            else
            {
                if (_onLoadComplete != null) _onLoadComplete(false, string.Empty, null);
            }

            // Cleared after either outcome, so the stored callback runs at most once per request.
            _onLoadComplete = null;
        }

        /// <summary>
        /// The deletion result is not observed; no handler is attached.
        /// </summary>
        private void DeleteGameFromGooglePlay(string title)
        {
            SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>.Instance.DeleteSpanshotByName(title);
        }
    }
}
