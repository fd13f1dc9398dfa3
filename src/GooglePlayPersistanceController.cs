/*
 * Saves, lists, loads and deletes cloud snapshots through the Google Play saved games manager.
 * Each public method stores its callback in a field, then either acts at once if already connected
 * or attaches a one-shot handler to the connection result and starts connecting unless a
 * connection is already under way. The work continues in private handlers that subscribe to a
 * manager event just before issuing the request, remove themselves when it fires, call the stored
 * callback and clear it. Only one callback of each kind is held, so one request of each kind is
 * expected at a time. Snapshot conflicts are settled by a handler subscribed for the object's
 * lifetime.
 */
using System;
using SA.Common.Pattern;
using UnityEngine;

namespace com.RalleVel
{
    public class GooglePlayPersistanceController : ICloudPersistanceController
    {
        /// <summary>
        /// Callback for the save in progress, given success plus the saved title and description;
        /// cleared after it is called.
        /// </summary>
        private System.Action<bool, string, string> _onSaveComplete;
        /// <summary>
        /// Callback for GetLastSavedGame, given a title and description, or two nulls when nothing
        /// is found or the request fails.
        /// </summary>
        private System.Action<string, string> _onGameLoaded;
        /// <summary>
        /// Shared by LoadGame and LoadLastSavedGame, so whichever of them was called last receives
        /// the next load result.
        /// </summary>
        private System.Action<bool, string, byte[]> _onLoadComplete;
        /// <summary>
        /// Title to favour when several saves exist, read by the available-saves handlers.
        /// </summary>
        private string _preferredTitle;

        public GooglePlayPersistanceController()
        {
            // The conflict handler is attached here for the instance's lifetime and removed only
            // in the finalizer.
            GooglePlaySavedGamesManager.ActionConflict += GooglePlaySavedGamesManager_ActionConflict;
        }

        ~GooglePlayPersistanceController()
        {
            GooglePlaySavedGamesManager.ActionConflict -= GooglePlaySavedGamesManager_ActionConflict;
        }

        public void SaveGame(string title, string description, Texture2D snapshot, byte[] saveData, System.Action<bool, string, string> onSaveCompleted)
        {
            // Storing the callback first lets both the immediate path and the deferred connection
            // path reach it; a new call replaces any callback still waiting.
            _onSaveComplete = onSaveCompleted;

            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                SaveGameToGooglePlay(title, description, snapshot, saveData);
            }
            else
            {
                // This handler is added on every call and removes itself when the next connection
                // result arrives, so it runs at most once.
                Action<GooglePlayConnectionResult> handler = null;
                handler = result =>
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= handler;
                    // Success continues straight into the save; the captured title, description,
                    // snapshot and data are used unchanged.
                    if (result.IsSuccess)
                    {
                        SaveGameToGooglePlay(title, description, snapshot, saveData);
                    }
                    else
                    {
                        // Fail
                        if (_onSaveComplete != null)
                        {
                            _onSaveComplete(false, null, null);
                        }
                        // Cleared so a late or repeated result cannot report this save again.
                        _onSaveComplete = null;
                    }
                };
                // Subscribing before Connect means a result raised during the Connect call is
                // still caught.
                GooglePlayConnection.ActionConnectionResultReceived += handler;

                // Starting a second connection while one is in progress is skipped; the handler
                // above still receives that attempt's result.
                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    GooglePlayConnection.Instance.Connect();
            }
        }

        /// <summary>
        /// Only reports the chosen save's title and description; it does not fetch the save data.
        /// </summary>
        public void GetLastSavedGame(System.Action<string, string> onGameLoaded, string preferredTitle = null)
        {
            _onGameLoaded = onGameLoaded;
            _preferredTitle = preferredTitle;

            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                LoadSaveGameFromGooglePlay(false);
            }
            else
            {
                // Same wait-for-connection pattern as SaveGame; on failure the callback gets two
                // nulls.
                Action<GooglePlayConnectionResult> handler = null;
                handler = result =>
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= handler;
                    if (result.IsSuccess)
                    {
                        LoadSaveGameFromGooglePlay(false);
                    }
                    else
                    {
                        // Fail
                        if (_onGameLoaded != null)
                        {
                            _onGameLoaded(null, null);
                        }
                        _onGameLoaded = null;
                    }
                };
                GooglePlayConnection.ActionConnectionResultReceived += handler;

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    GooglePlayConnection.Instance.Connect();
            }
        }

        /// <summary>
        /// Loads a snapshot by exact title; the result arrives through
        /// GooglePlaySavedGamesManager_ActionGameSaveLoaded.
        /// </summary>
        public void LoadGame(string title, System.Action<bool, string, byte[]> onLoadCompleted)
        {
            _onLoadComplete = onLoadCompleted;

            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                // The load handler is attached just before the request so it catches this one
                // result and then removes itself.
                GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(title);
            }
            else
            {
                // On connection failure the callback gets false, an empty title and null data, the
                // same shape as a failed load.
                Action<GooglePlayConnectionResult> handler = null;
                handler = result =>
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= handler;
                    if (result.IsSuccess)
                    {
                        GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(title);
                    }
                    else
                    {
                        // Fail
                        if (_onLoadComplete != null)
                        {
                            _onLoadComplete(false, string.Empty, null);
                        }
                        _onLoadComplete = null;
                    }
                };
                GooglePlayConnection.ActionConnectionResultReceived += handler;

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    GooglePlayConnection.Instance.Connect();
            }
        }

        /// <summary>
        /// Picks a save by preferred title or newest timestamp, then loads its data through the
        /// shared load handler.
        /// </summary>
        public void LoadLastSavedGame(System.Action<bool, string, byte[]> onLoadCompleted, string preferredTitle = null)
        {
            _onLoadComplete = onLoadCompleted;
            _preferredTitle = preferredTitle;

            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                LoadSaveGameFromGooglePlay(true);
            }
            else
            {
                Action<GooglePlayConnectionResult> handler = null;
                handler = result =>
                {
                    GooglePlayConnection.ActionConnectionResultReceived -= handler;
                    if (result.IsSuccess)
                    {
                        LoadSaveGameFromGooglePlay(true);
                    }
                    else
                    {
                        // Fail
                        if (_onLoadComplete != null)
                        {
                            _onLoadComplete(false, string.Empty, null);
                        }
                        _onLoadComplete = null;
                    }
                };
                GooglePlayConnection.ActionConnectionResultReceived += handler;

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    GooglePlayConnection.Instance.Connect();
            }
        }

        /// <summary>
        /// Takes no callback: if the connection attempt fails, nothing is deleted and the caller is
        /// not told.
        /// </summary>
        public void DeleteGame(string title)
        {
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
            {
                DeleteGameFromGooglePlay(title);
            }
            else
            {
                Action<GooglePlayConnectionResult> handler = null;
                handler = delegate (GooglePlayConnectionResult result) {
                    GooglePlayConnection.ActionConnectionResultReceived -= handler;
                    if (result.IsSuccess)
                    {
                        DeleteGameFromGooglePlay(title);
                    }
                };
                GooglePlayConnection.ActionConnectionResultReceived += handler;

                if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTING)
                    GooglePlayConnection.Instance.Connect();
            }
        }

        #region Private methods

        /// <summary>
        /// Keeps the snapshot with the later LastModifiedTimestamp: local 100 against remote 200
        /// resolves to remote, and a tie resolves to local.
        /// </summary>
        private void GooglePlaySavedGamesManager_ActionConflict(GP_SnapshotConflict result)
        {
            GP_Snapshot local = result.Snapshot;
            GP_Snapshot remote = result.ConflictingSnapshot;

            if (local.meta.LastModifiedTimestamp < remote.meta.LastModifiedTimestamp)
            {
                result.Resolve(remote);
            }
            else
            {
                result.Resolve(local);
            }
        }

        /// <summary>
        /// Removes itself first so each save request is answered once. On success the title and
        /// description come from the stored snapshot's metadata; on failure the manager's message
        /// is logged.
        /// </summary>
        private void GooglePlaySavedGamesManager_ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveResult -= GooglePlaySavedGamesManager_ActionGameSaveResult;

            if (_onSaveComplete != null)
            {
                if (result.IsSucceeded)
                {
                    _onSaveComplete(true, result.Snapshot.meta.Title, result.Snapshot.meta.Description);
                }
                else
                {
                    Debug.LogWarning(result.Message);
                    _onSaveComplete(false, null, null);
                }
            }

            _onSaveComplete = null;
        }

        /// <summary>
        /// The flag picks which one-shot handler receives the list: true continues to a full load,
        /// false only reports metadata.
        /// </summary>
        private void LoadSaveGameFromGooglePlay(bool loadLastGame)
        {
            if (loadLastGame)
                GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast;
            else
                GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded;
            // Requests the list of available saves; the chosen handler reads it from
            // AvailableGameSaves.
            GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
        }

        private void SaveGameToGooglePlay(string title, string description, Texture2D snapshot, byte[] saveData)
        {
            GooglePlaySavedGamesManager.ActionGameSaveResult += GooglePlaySavedGamesManager_ActionGameSaveResult;
            // The current local time is passed in ticks as the last argument.
            GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(title, description, snapshot, saveData, DateTime.Now.Ticks);
        }

        private void GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded(GooglePlayResult result)
        {
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded;

            // A failed request and an empty list both end in the else branch below.
            if (result.IsSucceeded && Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 0)
            {
                if (Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 1)
                {
                    GP_SnapshotMeta fileToLoad = null;
                    for (int i = 0; i < Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count; i++)
                    {
                        // A non-empty preferred title wins wherever it appears, since the loop
                        // breaks on it; otherwise the newest save is kept. For saves A (timestamp
                        // 5) and B (timestamp 9) with preferred title A, A is chosen even if B
                        // comes first; with no preference, B is chosen.
                        if (!string.IsNullOrEmpty(_preferredTitle) && Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].Title == _preferredTitle)
                        {
                            fileToLoad = Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                            break;
                        }
                        else if (fileToLoad == null || Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].LastModifiedTimestamp > fileToLoad.LastModifiedTimestamp)
                        {
                            fileToLoad = Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                        }
                    }

                    // With no callback stored, the chosen save is discarded and the fields are
                    // still cleared below.
                    if (_onGameLoaded == null)
                    {
                    }
                    else if (fileToLoad == null)
                    {
                        _onGameLoaded(null, null);
                    }
                    else
                    {
                        _onGameLoaded(fileToLoad.Title, fileToLoad.Description);
                    }

                }
                else
                {
                    // With exactly one save, its metadata is returned without checking the
                    // preferred title.
                    GP_SnapshotMeta meta = Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[0];
                    if (_onGameLoaded != null)
                    {
                        _onGameLoaded(meta.Title, meta.Description);
                    }
                }
            }
            else
            {
                // Fail or no games available.
                if (_onGameLoaded != null)
                {
                    _onGameLoaded(null, null);
                }
            }
            // Both fields are cleared on every path, so the next request starts without a leftover
            // callback or preference.
            _onGameLoaded = null;
            _preferredTitle = null;
        }

        private void GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast(GooglePlayResult result)
        {
            // Removed first, like the other handlers, so a later list refresh does not trigger
            // another load.
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= GooglePlaySavedGamesManager_ActionAvailableGameSavesLoaded_LoadLast;

            if (result.IsSucceeded && Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 0)
            {
                if (Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count > 1)
                {
                    GP_SnapshotMeta fileToLoad = null;
                    for (int i = 0; i < Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves.Count; i++)
                    {
                        // Unlike the metadata handler, the title is compared even when
                        // _preferredTitle is null or empty, so such a value only matches a save
                        // with that same title.
                        if (Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].Title == _preferredTitle)
                        {
                            fileToLoad = Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                            break;
                        }
                        else if (fileToLoad == null || Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i].LastModifiedTimestamp > fileToLoad.LastModifiedTimestamp)
                        {
                            fileToLoad = Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[i];
                        }
                    }

                    if (fileToLoad != null)
                    {
                        // The data itself arrives later in
                        // GooglePlaySavedGamesManager_ActionGameSaveLoaded, which calls and clears
                        // _onLoadComplete.
                        GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                        GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(fileToLoad.Title);
                    }
                }
                else
                {
                    // A single save is loaded by its title regardless of the preferred title.
                    GooglePlaySavedGamesManager.ActionGameSaveLoaded += GooglePlaySavedGamesManager_ActionGameSaveLoaded;
                    GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves[0].Title);
                }
            }
            else
            {
                // Fail or no games available.
                if (_onLoadComplete != null)
                {
                    _onLoadComplete(false, string.Empty, null);
                }
                // On success _onLoadComplete is instead cleared by the load handler once the data
                // arrives.
                _onLoadComplete = null;
                _preferredTitle = null;
            }
        }

        private void GooglePlaySavedGamesManager_ActionGameSaveLoaded(GP_SpanshotLoadResult result)
        {
            // Removes itself first so each load request delivers one result.
            GooglePlaySavedGamesManager.ActionGameSaveLoaded -= GooglePlaySavedGamesManager_ActionGameSaveLoaded;

            // Success hands over the snapshot's title and raw bytes; failure passes false, an
            // empty title and null.
            if (result.IsSucceeded)
            {
                if (_onLoadComplete != null)
                {
                    _onLoadComplete(true, result.Snapshot.meta.Title, result.Snapshot.bytes);
                }
            }
            else
            {
                // Fail
                if (_onLoadComplete != null)
                {
                    _onLoadComplete(false, string.Empty, null);
                }
            }
            _onLoadComplete = null;
        }

        private void DeleteGameFromGooglePlay(string title)
        {
            // Deletes by exact title through the manager singleton.
            Singleton<GooglePlaySavedGamesManager>.Instance.DeleteSpanshotByName(title);
        }

        #endregion Private methods
    }
}
