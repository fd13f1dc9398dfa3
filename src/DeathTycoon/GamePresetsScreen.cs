/*
 * A presets screen that is shown and hidden by toggling one panel. Hiding calls GamePresetsView's
 * HideStart and HideEnd. ResetData deletes every file directly under the persistent data path and
 * reloads the game scene. With no tweens, the whole hide runs synchronously.
 */
using System.IO;
using DG.Tweening;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Screen for <see cref="GamePresetsPanel"/>.
    /// </summary>
    public class GamePresetsScreen : ScreenBehaviour
    {
        [SerializeField]
        private RectTransform _presetsPanel;
        [SerializeField]
        private RectTransform _presetsContent;
        [SerializeField]
        private PresetButton _presetButtonPrefab;

        private GamePresetsView _context;
        private bool _isVisible;

        public override event System.Action OnShow;
        public override event System.Action OnHide;

        public void Setup(GamePresetsView context)
        {
            _context = context;
        }

        #region Screens

        /// <summary>
        /// Returns true only when the screen was hidden.
        /// </summary>
        public override bool Show()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            if (!_isVisible)
            {
                _isVisible = true;
                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                _presetsPanel.ChangeActive(true);

                if (OnShow != null)
                {
                    OnShow.Invoke();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// HideStart and HideEnd both run within this same call.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;

                _context.HideStart();

                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                _presetsPanel.ChangeActive(false);

                _context.HideEnd();

                if (OnHide != null)
                {
                    OnHide();
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Directory.GetFiles lists top-level files only, so subdirectories are left untouched.
        /// Reloading the scene rebuilds game state without the deleted save files.
        /// </summary>
        public void ResetData()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            // Destroy all files in persistent data.
            string[] files = Directory.GetFiles(Application.persistentDataPath);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }  

            // Reload the game scene
            GlobalSingleton<ScenesManager>.Instance.LoadScene(ScenesManager.Scene.GameScene);
        }
    }
}
