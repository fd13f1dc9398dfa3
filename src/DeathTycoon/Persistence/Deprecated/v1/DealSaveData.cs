/*
 * Keeps the key of the active deal and the timestamp at which it ends, at MessagePack keys 0 and
 * 1. On a new instance the key is null and the timestamp is 0.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class DealSaveData
    {
        [SerializeField]
        private string _currentDealKey;
        [SerializeField]
        private double _currendDealEndTimestamp;

        [Key(0)] public string CurrentDealKey { get => _currentDealKey; set => _currentDealKey = value; }
        [Key(1)] public double CurrendDealEndTimestamp { get => _currendDealEndTimestamp; set => _currendDealEndTimestamp = value; }

        public void FillData()
        {
        }
    }
}
