/*
 * Holds the end timestamp of the active time boost as a single MessagePack value under key 0; it
 * is zero on a new instance.
 */
using com.RalleVel.GameFramework.Economies.Boosts;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class TimeBoostSaveData
    {
        [SerializeField]
        double _activeBoostEndTimestamp;

        public TimeBoostSaveData() { }

        [Key(0)]
        public double ActiveBoostEndTimestamp { get => _activeBoostEndTimestamp; set => _activeBoostEndTimestamp = value; }

        public void FillData()
        {
        }
    }
}
