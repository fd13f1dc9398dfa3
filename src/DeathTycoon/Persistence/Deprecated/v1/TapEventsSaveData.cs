/*
 * Stores an array of per-key tap event records for MessagePack and looks up a single record by its
 * key.
 */
using com.RalleVel.DeathTycoon.Economies.TapEvents;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class TapEventsSaveData
    {
        TapEventData[] _tapEventsRecords;
        
        public TapEventsSaveData() { }

        [Key(0)]
        public TapEventData[] TapEventsRecords { get => _tapEventsRecords; set => _tapEventsRecords = value; }

        public void FillData()
        {
        }

        /// <summary>
        /// Scans linearly and returns the first record whose key matches, so later duplicates are
        /// never returned. Returns null when nothing matches, and expects the array to be set.
        /// </summary>
        public TapEventData GetTapEventDataByKey(string key)
        {
            for (int i = 0; i < _tapEventsRecords.Length; i++)
            {
                if (_tapEventsRecords[i].Key == key)
                {
                    return _tapEventsRecords[i];
                }
            }
            return null;
        }
    }


}
