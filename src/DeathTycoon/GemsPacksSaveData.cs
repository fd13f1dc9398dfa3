/*
 * Save records for gem-pack cooldowns, serializable both by Unity and by MessagePack. FillData
 * turns each running countdown into a key plus an absolute end timestamp, which is now plus the
 * remaining time. Because an absolute end time is stored rather than the time left, the cooldown
 * keeps elapsing while the game is closed.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[MessagePackObject]
public class GemsPackData
{
    #region Variables
    [SerializeField] private string _key = default;
    [SerializeField] private double _endTimestamp = default;
    #endregion

    #region Constructors
    public GemsPackData()
    {

    }

    public GemsPackData(string key, double endTimestamp)
    {
        _key = key;
        _endTimestamp = endTimestamp;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The integer keys fix the MessagePack layout; changing them would stop existing saves from
    /// reading back correctly.
    /// </summary>
    [Key(0)]
    public string Key { get => _key; set => _key = value; }
    [Key(1)]
    public double EndTimestamp { get => _endTimestamp; set => _endTimestamp = value; }
    #endregion
}

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [MessagePackObject]
    public class GemsPacksSaveData
    {
        #region Variables
        [SerializeField] private GemsPackData[] _gemsPacksTimers = default;
        #endregion

        #region Properties
        [Key(0)]
        public GemsPackData[] GemsPacksTimers { get => _gemsPacksTimers; set => _gemsPacksTimers = value; }
        #endregion

        #region Public Methods
        public void FillData()
        {
            List<GemsPacksController.GemsPackCountdown> countdowns = Singleton<GemsPacksController>.Instance.GemsPacksCountdown;
            // A new array is built on each call, so entries from an earlier fill are dropped.
            _gemsPacksTimers = new GemsPackData[countdowns.Count];
            for (int i = 0; i < countdowns.Count; ++i)
            {
                // For example, now 5000 with 120 left stores 5120.
                _gemsPacksTimers[i] = new GemsPackData(countdowns[i].GemsPack.Key, GameFramework.TimeHelper.GetTimestamp() + countdowns[i].TimeLeft);
            }
        }

        public GemsPackData GetGemsPackDataByKey(string key)
        {
            // Linear search that returns the first entry with the key, or null when none matches;
            // the array must already be set by FillData or by deserialization.
            for (int i = 0; i < _gemsPacksTimers.Length; ++i)
            {
                if (_gemsPacksTimers[i].Key == key)
                {
                    return _gemsPacksTimers[i];
                }
            }
            return null;
        }
        #endregion
    }
}
