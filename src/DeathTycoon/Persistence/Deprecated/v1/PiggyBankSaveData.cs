/*
 * Holds a saved piggy bank state, a hard currency amount and a level index, under MessagePack keys
 * 0 and 1.
 */
using com.RalleVel.GameFramework.Economies.PiggyBank;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class PiggyBankSaveData
    {
        [SerializeField]
        double _hardCurrency;
        [SerializeField]
        int _currentLevelIndex;

        /// <summary>
        /// Both values start at zero on a new instance and change through the properties or by
        /// deserialization.
        /// </summary>
        public PiggyBankSaveData() { }

        [Key(0)]
        public double HardCurrency { get => _hardCurrency; set => _hardCurrency = value; }
        [Key(1)]
        public int CurrentLevelIndex { get => _currentLevelIndex; set => _currentLevelIndex = value; }

        public void FillData()
        {
        }
    }
}
