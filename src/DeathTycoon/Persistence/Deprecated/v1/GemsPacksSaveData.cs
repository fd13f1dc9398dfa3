/*
 * Stores the gems pack timers as an array under MessagePack key 0 and finds one entry by its pack
 * key.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class GemsPacksSaveData
    {
        [SerializeField]
        private GemsPackData[] _gemsPacksTimers;

        [Key(0)] public GemsPackData[] GemsPacksTimers { get => _gemsPacksTimers; set => _gemsPacksTimers = value; }

        public void FillData()
        {
        }

        /// <summary>
        /// Returns the first entry whose Key matches by string value, or null when none does. The
        /// array must be non-null, and a null element throws when its Key is read.
        /// </summary>
        public GemsPackData GetGemsPackDataByKey(string key)
        {
            for (int i = 0; i < _gemsPacksTimers.Length; i++)
            {
                if (_gemsPacksTimers[i].Key == key)
                {
                    return _gemsPacksTimers[i];
                }
            }
            return null;
        }
    }
}
