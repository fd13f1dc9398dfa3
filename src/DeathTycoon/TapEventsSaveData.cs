/*
 * Saves one key-and-record pair per configured tap event and looks them up by key on load. Fill
 * snapshots every model of the controller in array order, taking each key and current record.
 * GetTapEventDataByKey scans linearly and returns null for a key not saved, so such a model keeps
 * its current record.
 */
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class TapEventsSaveData : ISaveData<TapEventsModule>
    {
        private TapEventData[] _tapEventsRecords;

        [Key(0)]
        public TapEventData[] TapEventsRecords
        {
            get => _tapEventsRecords;
            set => _tapEventsRecords = value;
        }

        public void Fill(TapEventsModule context)
        {
            _tapEventsRecords = new TapEventData[context.Controller.TapEvents.Length];

            for (int a = 0; a < context.Controller.TapEvents.Length; a++)
            {
                _tapEventsRecords[a] = new TapEventData(context.Controller.TapEvents[a].Key, context.Controller.TapEvents[a].Record);
            }
        }

        public TapEventData GetTapEventDataByKey(string key)
        {
            // Needs the array to be set; the controller checks it for null before calling.
            for (int a = 0; a < _tapEventsRecords.Length; a++)
            {
                if (_tapEventsRecords[a].Key == key)
                {
                    return _tapEventsRecords[a];
                }
            }

            return null;
        }
    }
}
