/*
 * Holds one tap event's key and best tap count for MessagePack, with keys 0 and 1 fixing each
 * field's slot, plus a parameterless constructor beside the filling one.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class TapEventData
    {
        [SerializeField] private string _key;
        [SerializeField] private int _record;

        public TapEventData()
        {

        }

        public TapEventData(string key, int record)
        {
            _key = key;
            _record = record;
        }

        [Key(0)]
        public string Key
        {
            get => _key;
            set => _key = value;
        }

        [Key(1)]
        public int Record
        {
            get => _record;
            set => _record = value;
        }
    }
}
