/*
 * Saves one mission as its model key, its completion progress and its cycled flag, each under a
 * fixed MessagePack key.
 */
using System;
using MessagePack;
using UnityEngine;


namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class MissionData
    {
        [SerializeField]
        string _modelKey;
        [SerializeField]
        uint _currentValue;
        [SerializeField]
        bool _cycled;

        public MissionData() { }

        /// <summary>
        /// Reads the progress from the mission's completion condition controller and stores it
        /// through an explicit cast to uint.
        /// </summary>
        public MissionData(Mission mission)
        {
            _modelKey = mission.Model.Key;
            _currentValue = (uint)mission.CompleteConditionController.Progress;
            _cycled = mission.Cycled;
        }

        [Key(0)]
        public string ModelKey { get => _modelKey; set => _modelKey = value; }
        [Key(1)]
        public uint CurrentValue { get => _currentValue; set => _currentValue = value; }
        [Key(2)]
        public bool Cycled { get => _cycled; set => _cycled = value; }
    }
}
