/*
 * Records one currency pack's countdown for saving: the pack key paired with the absolute
 * timestamp at which the countdown ends. Keys 0 and 1 fix the MessagePack field order.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class CurrencyPackData
    {
        [SerializeField] private string _key;
        [SerializeField] private double _endTimestamp;

        /// <summary>
        /// Empty constructor, so the serializer can create an instance and fill it through the
        /// keyed setters.
        /// </summary>
        public CurrencyPackData()
        {

        }
        public CurrencyPackData(string key, double endTimestamp)
        {
            _key = key;
            _endTimestamp = endTimestamp;
        }

        [Key(0)]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }
        [Key(1)]
        public double EndTimestamp
        {
            get
            {
                return _endTimestamp;
            }
            set
            {
                _endTimestamp = value;
            }
        }
    }
}
