/*
 * Holds three currency balances, soft, hard and reset, as doubles at MessagePack keys 0 to 2. Each
 * is also a SerializeField-marked field, and each is 0 on a new instance.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class EconomySaveData
    {
        [SerializeField]
        private double _softCurrency;
        [SerializeField]
        private double _hardCurrency;
        [SerializeField]
        private double _resetCurrency;

        [Key(0)] public double SoftCurrency { get => _softCurrency; set => _softCurrency = value; }
        [Key(1)] public double HardCurrency { get => _hardCurrency; set => _hardCurrency = value; }
        [Key(2)] public double ResetCurrency { get => _resetCurrency; set => _resetCurrency = value; }

        public void FillData()
        {
        }
    }
}
