/*
 * Pairs a tap event key with an integer record for MessagePack. The parameterless constructor
 * leaves both at their defaults, and the other sets both at once.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class TapEventData
    {
        [SerializeField]
        string _key;
        [SerializeField]
        int _record;

        public TapEventData() { }

        public TapEventData(string key, int record)
        {
            _key = key;
            _record = record;
        }

        [Key(0)]
        public string Key { get => _key; set => _key = value; }
        [Key(1)]
        public int Record { get => _record; set => _record = value; }
    }
}
