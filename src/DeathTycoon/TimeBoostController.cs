/*
 * Applies one global generator power multiplier while a time boost is active and removes it when
 * the boost runs out. The end time is kept as a Time.time value, with 0 meaning no boost, and a
 * delayed MEC call tied to this object performs the removal. Buying more while a boost is active
 * only moves that call later, so the multiplier is added once. Initialize restores a boost from a
 * saved wall-clock end timestamp.
 */
using MEC;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TimeBoostController : Singleton<TimeBoostController>
    {
        #region Events
        public event Action OnActiveBoostChange = null;
        #endregion

        #region Variables
        /// <summary>
        /// The same value is added at the start and subtracted at the end, so changing it while a
        /// boost runs would unbalance the global multiplier.
        /// </summary>
        [SerializeField] private float _powerMultiplier = default;
        private float _activeBoostEndTime = default;
        private CoroutineHandle _activeBoostCoroutine = default;
        #endregion

        #region Properties
        public float PowerMultiplier { get => _powerMultiplier; }
        public float ActiveBoostEndTime { get => _activeBoostEndTime; }
        public bool IsBoostActive { get => _activeBoostEndTime > 0f; }
        #endregion

        #region Methods
        private void ActiveBoostEnd()
        {
            _activeBoostEndTime = 0;
            FindObjectOfType<GameFramework.Generators.GeneratorsModule>().Controller.SubstractGlobalPowerMultiplier(_powerMultiplier);
            OnActiveBoostChange?.Invoke();
        }

        public void Initialize()
        {
            double endTimestamp = FindObjectOfType<TemporaryBoostModule>().Persistence.Data.ActiveBoostEndTimestamp;
            double timestampNow = TimeHelper.GetTimestamp();
            // A saved end that is still in the future resumes with the remaining time; for
            // example, saved 1300, now 1240 and Time.time 5 give an end of 65 and a delay of 60.
            if (endTimestamp > timestampNow)
            {
                FindObjectOfType<GameFramework.Generators.GeneratorsModule>().Controller.AddGlobalPowerMultiplier(_powerMultiplier);
                _activeBoostEndTime = Time.time + (float)(endTimestamp - timestampNow);
                _activeBoostCoroutine = Timing.CallDelayed(_activeBoostEndTime - Time.time, this.ActiveBoostEnd, base.gameObject);
                OnActiveBoostChange?.Invoke();
            }
            else if (endTimestamp > 0)
            {
                // A past, non-zero end means the boost expired while away; listeners are notified
                // without the multiplier being applied.
                OnActiveBoostChange?.Invoke();
            }
        }

        public void AddActiveBoost(float duration)
        {
            if (this.IsBoostActive)
            {
                // Extends from the current end rather than from now: 30 left plus 60 gives 90. The
                // old delayed call is killed and a new one is scheduled for the whole remainder.
                _activeBoostEndTime = _activeBoostEndTime + duration;
                Timing.KillCoroutines(_activeBoostCoroutine);
                _activeBoostCoroutine = Timing.CallDelayed(_activeBoostEndTime - Time.time, this.ActiveBoostEnd, base.gameObject);
            }
            else
            {
                FindObjectOfType<GameFramework.Generators.GeneratorsModule>().Controller.AddGlobalPowerMultiplier(_powerMultiplier);
                _activeBoostEndTime = Time.time + duration;
                _activeBoostCoroutine = Timing.CallDelayed(duration, this.ActiveBoostEnd, base.gameObject);
                OnActiveBoostChange?.Invoke();
            }
        }
        #endregion
    }

}
