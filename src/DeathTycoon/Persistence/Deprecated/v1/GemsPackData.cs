/*
 * Pairs a gems pack key with the timestamp at which its timer ends, at MessagePack keys 0 and 1.
 * The two-argument constructor sets both; the parameterless one leaves the key null and the
 * timestamp 0.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class GemsPackData
    {
        [SerializeField]
        private string _key;
        [SerializeField]
        private double _endTimestamp;

        [Key(0)] public string Key { get => _key; set => _key = value; }
        [Key(1)] public double EndTimestamp { get => _endTimestamp; set => _endTimestamp = value; }

        public GemsPackData() { }
        public GemsPackData(string key, double endTimestamp)
        {
            _key = key;
            _endTimestamp = endTimestamp;
        }
    }
}
