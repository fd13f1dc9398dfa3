/*
 * Keeps the current daily missions, whether their reward was claimed and the timestamp at which
 * the current set ends. These are MessagePack keys 0 to 2, each backed by a SerializeField-marked
 * field.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class DailyMissionsSaveData
    {
        [SerializeField]
        private MissionData[] _currentMissions;
        [SerializeField]
        private bool _rewardClaimed;
        [SerializeField]
        private double _currentMissionsEndTimestamp;

        /// <summary>
        /// Nothing in this class allocates the array, so it is null on a fresh instance until it is
        /// set.
        /// </summary>
        [Key(0)] public MissionData[] CurrentMissions { get => _currentMissions; set => _currentMissions = value; }
        [Key(1)] public bool RewardClaimed { get => _rewardClaimed; set => _rewardClaimed = value; }
        [Key(2)] public double CurrentMissionsEndTimestamp { get => _currentMissionsEndTimestamp; set => _currentMissionsEndTimestamp = value; }

        public void FillData()
        {
        }
    }
}
