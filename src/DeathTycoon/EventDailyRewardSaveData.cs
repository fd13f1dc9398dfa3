/*
 * Stores when the next daily reward is due as an absolute timestamp, serialized with MessagePack
 * under key 0.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    [MessagePack.MessagePackObject()]
    public class EventDailyRewardSaveData : ISaveData<EventDailyRewardModule>
    {
        private double _nextRewardTimestamp;

        [MessagePack.Key(0)]
        public double NextRewardTimestamp
        {
            get
            {
                return _nextRewardTimestamp;
            }
            set
            {
                _nextRewardTimestamp = value;
            }
        }

        /// <summary>
        /// Converts the controller's Time.time deadline back to a timestamp. With now 1000,
        /// deadline 500 and Time.time 200, the result is 1300, which is 300 s remaining. Init
        /// reverses this conversion.
        /// </summary>
        public void Fill(EventDailyRewardModule context)
        {
            _nextRewardTimestamp = TimeHelper.GetTimestamp() + context.Controller.NextRewardEndTime - UnityEngine.Time.time;
        }
    }
}
