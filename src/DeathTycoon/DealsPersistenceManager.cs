/*
 * Defines the MessagePack save record for the deals module and the persistence manager type that
 * uses it. Fill records the current deal key, or null when there is none, and the end time as a
 * wall-clock timestamp; DealsController.Setup reverses that conversion.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Keys 0 and 1 are the serialized field indices, so changing them affects how existing saves
    /// are read.
    /// </summary>
    [MessagePackObject(false)]
    public class DealSaveData : ISaveData<DealsModule>
    {
        private string _currentDealKey;
        private double _currendDealEndTimestamp;

        #region Data

        [Key(0)]
        public string CurrentDealKey { get { return _currentDealKey; } set { _currentDealKey = value; } }
        [Key(1)]
        public double CurrendDealEndTimestamp { get { return _currendDealEndTimestamp; } set { _currendDealEndTimestamp = value; } }
        #endregion

        #region API

        public void Fill(DealsModule context)
        {
            if (context.Controller.CurrentDeal != null)
            {
                _currentDealKey = context.Controller.CurrentDeal.Key;
            }
            else
            {
                _currentDealKey = null;
            }

            // Converts the Time.time end into a wall-clock timestamp by adding the time remaining
            // to now. Example: end 500 at Time.time 200 is saved as now + 300. The value is
            // written even when no deal is running, using the last end time.
            _currendDealEndTimestamp = TimeHelper.GetTimestamp() + context.Controller.CurrentDealEndTime - Time.time;
        }

        #endregion
    }

    /// <summary>
    /// The generic base class does all the work with these type arguments.
    /// </summary>
    public class DealsPersistenceManager : PersistenceManager<DealsModule, DealSaveData>
    {

    }
}
