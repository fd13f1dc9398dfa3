/*
 * Holds the save data for daily missions. Fill snapshots the controller's missions as MissionData,
 * along with the claimed flag and the end time. The controller's Init reads these back. The end
 * time is stored as an absolute timestamp, because Time.time starts over at each launch.
 */
using MessagePack;
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class DailyMissionsSaveData : ISaveData<DailyMissionsModule>
    {
        private MissionData[] _currentMissions;
        private bool _rewardClaimed;
        private double _currentMissionsEndTimestamp;

        [Key(0)]
        public MissionData[] CurrentMissions
        {
            get
            {
                return _currentMissions;
            }
            set
            {
                _currentMissions = value;
            }
        }
        [Key(1)]
        public bool RewardClaimed
        {
            get
            {
                return _rewardClaimed;
            }
            set
            {
                _rewardClaimed = value;
            }
        }
        [Key(2)]
        public double CurrentMissionsEndTimestamp
        {
            get
            {
                return _currentMissionsEndTimestamp;
            }
            set
            {
                _currentMissionsEndTimestamp = value;
            }
        }

        public void Fill(DailyMissionsModule context)
        {
            // One record per slot; every slot must hold a mission, since each one's model key and
            // condition controller are read.
            _currentMissions = new MissionData[context.Controller.CurrentMissions.Length];

            for (int i = 0; i < _currentMissions.Length; i++)
            {
                _currentMissions[i] = new MissionData(context.Controller.CurrentMissions[i]);
            }

            _rewardClaimed = context.Controller.RewardClaimed;
            // Converts from the Time.time clock: a timestamp of 1000, an end time of 300 and a
            // Time.time of 100 store 1200; the controller's Init reverses this.
            _currentMissionsEndTimestamp = TimeHelper.GetTimestamp() + context.Controller.CurrentMissionsEndTime - Time.time;
        }
    }
}
