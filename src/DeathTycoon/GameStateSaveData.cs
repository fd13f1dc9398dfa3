/*
 * Save record for the game-state module, serialized with MessagePack under integer keys 0 to 4.
 * Fill takes its snapshot from static state rather than from its context argument: the current
 * timestamp, GameStateManager's first-session flag and totals, and FtueStateController's current
 * step.
 */
using MessagePack;
using UnityEngine;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class GameStateSaveData : ISaveData<GameStateModule>
    {
        #region Private Members

        double _saveTimestamp;
        /// <summary>
        /// Defaults to true, so data that was never filled counts as a first session.
        /// </summary>
        bool _isFirstSession = true;
        int _totalRewardedAdsCompleted;
        double _totalSoftCurrencyEarned;
        FtueStateController.EFirstTimeFlowStep _currentFirstTimeFlowStep;

        #endregion
        #region Serialized Members

        /// <summary>
        /// The key numbers identify members in stored data, so changing or reusing one breaks
        /// reading older saves.
        /// </summary>
        [Key(0)]
        public double SaveTimestamp
        {
            get { return _saveTimestamp; }
            set { _saveTimestamp = value; }
        }

        [Key(1)]
        public bool IsFirstSession
        {
            get { return _isFirstSession; }
            set { _isFirstSession = value; }
        }

        [Key(2)]
        public int TotalRewardedAdsCompleted
        {
            get { return _totalRewardedAdsCompleted; }
            set { _totalRewardedAdsCompleted = value; }
        }

        [Key(3)]
        public double TotalSoftCurrencyEarned
        {
            get { return _totalSoftCurrencyEarned; }
            set { _totalSoftCurrencyEarned = value; }
        }

        [Key(4)]
        public FtueStateController.EFirstTimeFlowStep CurrentFirstTimeFlowStep
        {
            get { return _currentFirstTimeFlowStep; }
            set { _currentFirstTimeFlowStep = value; }
        }

        #endregion
        #region Public Methods

        public void Fill(GameStateModule context)
        {
            // Stamped on every fill; GameStatePersistenceManager.SaveTimeElapsed measures from
            // this value and treats 0 as never saved.
            _saveTimestamp = TimeHelper.GetTimestamp();
            _isFirstSession = GameStateManager.IsFirstSession;
            _totalRewardedAdsCompleted = GameStateManager.TotalRewardedAdsCompleted;
            _totalSoftCurrencyEarned = GameStateManager.TotalSoftCurrencyEarned;
            _currentFirstTimeFlowStep = FtueStateController.CurrentFirstTimeFlowStep;
        }
        #endregion
    }
}
