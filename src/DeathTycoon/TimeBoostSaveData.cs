/*
 * Save record for the time boost. FillData converts the controller's Time.time-based end into an
 * absolute timestamp, or stores 0 when no boost is active.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [MessagePackObject]
    public class TimeBoostSaveData
    {
        #region Variables
        [SerializeField] private double _activeBoostEndTimestamp = default;
        #endregion

        #region Properties
        [Key(0)]
        public double ActiveBoostEndTimestamp { get => _activeBoostEndTimestamp; set => _activeBoostEndTimestamp = value; }
        #endregion

        #region Public Methods
        public void FillData()
        {
            if (Singleton<TimeBoostController>.Instance.IsBoostActive)
            {
                // For example, timestamp 2000, end 150 and Time.time 100 store 2050.
                _activeBoostEndTimestamp = GameFramework.TimeHelper.GetTimestamp() + Singleton<TimeBoostController>.Instance.ActiveBoostEndTime - Time.time;
            }
            else
            {
                _activeBoostEndTimestamp = 0;
            }
        }
        #endregion
    }
}
