/*
 * Keeps session-wide values in static fields: a first-session flag, a tutorial flag, a just-paid
 * flag, and running totals of completed rewarded ads and soft-currency gains. Setup loads the
 * saved values, and Init subscribes to the ads and generator-income events that grow the totals.
 * GameStateSaveData.Fill reads these statics back when saving. On resuming after a pause longer
 * than SESSION_PAUSE_ALLOWED, the first-session and just-paid flags are cleared.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GameStateManager : MonoBehaviour
    {
        /// <summary>
        /// 30 * 60 = 1800, compared with GameStatePersistenceManager.SaveTimeElapsed, so it is in
        /// the same unit as the saved timestamps.
        /// </summary>
        public const int SESSION_PAUSE_ALLOWED = 30 * 60;

        #region Dependencies

        GameStateModule _context;

        #endregion
        #region Static Properties

        [ShowInInspector, DisableInEditorMode]
        static bool _isFirstSession;

        public static bool IsFirstSession
        {
            get { return _isFirstSession; }
        }

        [ShowInInspector]
        static bool _isTutorialActive;
        public static bool IsTutorialActive
        {
            get { return _isTutorialActive; }
            set { _isTutorialActive = value; }
        }

        [ShowInInspector]
        static bool _justPaid = false;
        public static bool JustPaid
        {
            get { return _justPaid; }
            set { _justPaid = value; }
        }

        [ShowInInspector]
        static int _totalRewardedAdsCompleted = 0;
        public static int TotalRewardedAdsCompleted
        {
            get { return _totalRewardedAdsCompleted; }
        }

        [ShowInInspector]
        static double _totalSoftCurrencyEarned = 0;
        public static double TotalSoftCurrencyEarned
        {
            get { return _totalSoftCurrencyEarned; }
        }
        #endregion
        #region Private Static Members
        static DateTime _pauseTime;
        #endregion
        #region Unity and IDispose Callbacks

        private void OnDestroy()
        {
            if(_context != null)
            {
                if (_context.Ads != null)
                {
                    _context.Ads.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
                }

                if(_context.Generators != null && _context.GeneratorsIncomeCurrency != null)
                {
                    _context.GeneratorsIncomeCurrency.OnChange -= GeneratorsIncomeCurrency_OnChange;
                }
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // Ignored until the modules are loaded. Pausing saves at once, and resuming compares
            // the time since the last save with the allowed pause.
            if(_context != null && _context.ModulesManager.IsLoaded)
            {
                if (pause)
                {
                    _pauseTime = DateTime.Now;

                    _context.Persistence.Save();
                }
                else
                {
                    bool sessionPauseSkipped = _context.Persistence.SaveTimeElapsed() > SESSION_PAUSE_ALLOWED;
                    if (sessionPauseSkipped)
                    {
                        _justPaid = false;
                        _isFirstSession = false;
                    }

                    _context.Persistence.Clear();
                }
            }
        }

        /// <summary>
        /// Counts an ad only when it closed with its reward granted.
        /// </summary>
        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            if(rewarded)
            {
                _totalRewardedAdsCompleted++;
            }
        }

        /// <summary>
        /// Only gains are added: changes of +50, -20 and +30 raise the total by 80.
        /// </summary>
        private void GeneratorsIncomeCurrency_OnChange(double change)
        {
            if(change > 0)
            {
                _totalSoftCurrencyEarned += change;
            }
        }
        #endregion
        #region Public Methods

        public void Setup(GameStateModule context)
        {
            _context = context;

            GameStateSaveData data = _context.Persistence.Data;
            // A saved first-session flag survives only if the save is recent enough: saved 10
            // minutes ago it stays true, and saved 40 minutes ago it becomes false.
            _isFirstSession = data.IsFirstSession && _context.Persistence.SaveTimeElapsed() <= SESSION_PAUSE_ALLOWED;
            _totalRewardedAdsCompleted = data.TotalRewardedAdsCompleted;
            _totalSoftCurrencyEarned = data.TotalSoftCurrencyEarned;
        }

        public void Init()
        {
            if(_context.Ads != null)
            {
                _context.Ads.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
            }
            // GeneratorsIncomeCurrency reads through the generators module, so the Generators
            // check must come first.
            if(_context.Generators != null)
            {
                _context.GeneratorsIncomeCurrency.OnChange += GeneratorsIncomeCurrency_OnChange;
            }
        }
    }
    #endregion
}
