/*
 * Lets the player back up and restore game data through cloud persistence. Show puts the panel
 * into a searching state and asks CloudPersistenceManager for the last saved game, and
 * SetLoadedGame fills the info text from the answer. SaveGame runs a MEC coroutine that zips the
 * top-level .gd files in the persistent data folder, reads the archive into memory and sends it to
 * the cloud save with a timestamp description. LoadGame subscribes to the load result, unpacks the
 * returned bytes into the persistent data folder and loads the game scene. The owning CloudView
 * must be passed in through Setup before any of these run, because its loading view and hide
 * callbacks are used throughout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MEC;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
    public class CloudScreen : ScreenBehaviour
    {
        [SerializeField] private RectTransform _cloudPanel = null;
        [SerializeField] private Button _loadGameButton = null;
        [SerializeField] private TMP_Text _loadGameInfoText = null;
        [SerializeField] private Texture2D _snapshot = null;
        /// <summary>
        /// Owning view, set by Setup; it supplies the loading view and the HideStart/HideEnd
        /// callbacks.
        /// </summary>
        private CloudView _context = null;
        /// <summary>
        /// Guards Show and Hide so the sound, panel toggle and events run once for each period of
        /// visibility.
        /// </summary>
        private bool _isVisible = false;
        private string _loadedGameDescription = null;

        public override event Action OnShow;
        public override event Action OnHide;

        #region UnityMethods
        /// <summary>
        /// Detaches both static cloud-manager events so a destroyed screen is not called back; a
        /// static event keeps a delegate to this instance for as long as it stays subscribed.
        /// </summary>
        private void OnDestroy()
        {
            CloudPersistenceManager.OnLoadCompleted -= CloudPersistenceManager_OnLoadCompleted;
            CloudPersistenceManager.OnSaveCompleted -= CloudPersistenceManager_OnSaveCompleted;
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Callback for GetLastSavedGame. A null or empty title means no save exists, so the button
        /// stays disabled as Show left it; otherwise the button is enabled and the description, not
        /// the title, is formatted into the localized saved-game text.
        /// </summary>
        private void SetLoadedGame(string title, string description)
        {
            if (string.IsNullOrEmpty(title))
            {
                _loadGameInfoText.text = I2.Loc.ScriptLocalization.Get("Cloud.SavedGame.Empty");
            }
            else
            {
                _loadGameButton.Enabled = true;

                _loadGameInfoText.text = string.Format(I2.Loc.ScriptLocalization.Get("Cloud.SavedGame"), description);
            }
        }
        #endregion

        #region EventHandlers
        private void CloudPersistenceManager_OnLoadCompleted(bool result, string title, byte[] data)
        {
            // Unsubscribes first so that one LoadGame call handles one result; LoadGame subscribes
            // again on every call.
            CloudPersistenceManager.OnLoadCompleted -= CloudPersistenceManager_OnLoadCompleted;

            if (result)
            {
                // Writes the files packed in the downloaded archive bytes into the persistent data
                // folder.
                lzip.decompress_File(string.Empty, Application.persistentDataPath, null, data, null, null);

                // The game scene is loaded only after extraction has returned, so it starts from
                // the restored files.
                GlobalSingleton<ScenesManager>.Instance.LoadScene(ScenesManager.Scene.GameScene);
            }
            else
            {
                // On failure only the loading view is hidden, and the cloud screen stays open.
                _context.LoadingView.Screen.Hide();
            }
        }

        /// <summary>
        /// Unlike the load handler, this subscription is never removed here; each save keeps a single
        /// copy of it, and it is only cleared in OnDestroy.
        /// </summary>
        private void CloudPersistenceManager_OnSaveCompleted(bool result, string title, string description)
        {
            if (result)
            {
                _loadGameButton.Enabled = true;

                _loadGameInfoText.text = string.Format(I2.Loc.ScriptLocalization.Get("Cloud.SavedGame"), description);
            }

            _context.LoadingView.Screen.Hide();
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Save coroutine: shows the loading view, deletes any old savedata.zip and compresses the
        /// .gd files at level 9. Only when compression returns 1 does it read the archive and send
        /// it to the cloud.
        /// </summary>
        private IEnumerator<float> DoSaveGame()
        {
            _context.LoadingView.Show();
            string zipFilename = Path.Combine(Application.persistentDataPath, "savedata.zip");
            bool ok = false;
            try
            {
                // Finding file info
                string[] files = Directory.GetFiles(Application.persistentDataPath, "*.gd", SearchOption.TopDirectoryOnly);
                // Deletting previous zip file
                if (File.Exists(zipFilename))
                {                    
                    File.Delete(zipFilename);
                }

                // Creating a new zip file
                int value = lzip.compress_File_List(9, zipFilename, files, null, false, null, null, false);
                // Only return code 1 counts as success. The codes -1 and -2, and any other value,
                // are logged and leave ok false, which skips the upload.
                switch (value)
                {
                    case 1:
                        ok = true;
                        break;
                    case -1:
                        Debug.LogError("Could not create or append", new object[0]);
                        break;
                    case -2:
                        Debug.LogError("Error during operation", new object[0]);
                        break;
                    default:
                        Debug.LogError("Unknown: " + value, new object[0]);
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message, new object[0]);
            }

            if (ok)
            {
                // Waits one frame at a time until the archive exists on disk before it is read.
                while (!File.Exists(zipFilename))
                {
                    yield return 0f;
                }

                Debug.LogNotice("Zip file writed!", new object[0]);
                byte[] data;
                using (FileStream fileStream = new FileStream(zipFilename, FileMode.Open))
                {
                    // The whole archive is read into one buffer sized from the stream length.
                    data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, data.Length);
                }

                CloudPersistenceManager.OnSaveCompleted -= CloudPersistenceManager_OnSaveCompleted;
                CloudPersistenceManager.OnSaveCompleted += CloudPersistenceManager_OnSaveCompleted;
                // The description is the current time from TimeHelper as month/day/year -
                // hours:minutes:seconds on a 24-hour clock; the escaped slashes stay literal
                // slashes whatever date separator the culture uses.
                string description = TimeHelper.GetDateTime().ToString("MM\\/dd\\/yyyy - HH:mm:ss");
                // A false return means the save did not start, so the loading view is hidden at
                // once.
                if(!CloudPersistenceManager.SaveGame("death-tycoon", description, _snapshot, data))
                {
                    _context.LoadingView.Screen.Hide();
                }
            }

            // Reached on every path, including failed compression, so the loading view shown at
            // the start is closed.
            _context.LoadingView.Screen.Hide();
        }
        #endregion

        #region PublicMethods
        public void Setup(CloudView context)
        {
            _context = context;
        }

        /// <summary>
        /// Shows the loading view and subscribes to the load result before requesting it, so a
        /// result raised during the call is still received.
        /// </summary>
        public void LoadGame()
        {
            _context.LoadingView.Show();
            CloudPersistenceManager.OnLoadCompleted += CloudPersistenceManager_OnLoadCompleted;
            CloudPersistenceManager.LoadGame("death-tycoon");            
        }

        public void SaveGame()
        {
            // Runs through MEC's Timing so the wait loop in DoSaveGame can yield frame by frame.
            Timing.RunCoroutine(DoSaveGame());
        }

        /// <summary>
        /// Refreshes the saved-game info on every call, even when the screen is already visible.
        /// Only the first call in a visible period plays the sound, raises OnShow and returns true,
        /// and true is what makes CloudView register the screen with ViewManager.
        /// </summary>
        public override bool Show()
        {
            _loadGameButton.Enabled = false;
            _loadGameInfoText.text = I2.Loc.ScriptLocalization.Get("Cloud.SavedGame.Searching");
            // SetLoadedGame replaces the searching text when the lookup answers.
            CloudPersistenceManager.GetLastSavedGame(SetLoadedGame, null);

            _cloudPanel.gameObject.SetActive(true);

            if (!_isVisible)
            {
                _isVisible = true;

                GameAudioController.Instance.PlayGenericButtonSound();

                _cloudPanel.gameObject.SetActive(true);

                OnShow?.Invoke();

                return true;
            }

            return false;
        }

        /// <summary>
        /// The order matters: CloudView.HideStart removes the screen from ViewManager, HideEnd
        /// destroys its object and clears the reference, and OnHide fires last.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _context.HideStart();

                GameAudioController.Instance.PlayCloseButtonSound();

                _cloudPanel.gameObject.SetActive(false);

                _context.HideEnd();

                OnHide?.Invoke();
            }

            _loadedGameDescription = null;
        }
        #endregion
    }
}
