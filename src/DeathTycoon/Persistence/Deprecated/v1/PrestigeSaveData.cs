/*
 * Snapshots a PrestigeModule's controller for MessagePack: the number of prestiges, and the last
 * and current prestige currency amounts.
 */
using com.RalleVel.GameFramework.Prestige;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class PrestigeSaveData
    {
        [SerializeField]
        double _lastResetCurrency;
        [SerializeField]
        double _currentResetCurrency;
        /// <summary>
        /// A new instance holds -1 here until FillData copies the controller's count.
        /// </summary>
        [SerializeField]
        int _resetCount = -1;

        public PrestigeSaveData() { }

        [Key(0)]
        public int ResetCount { get => _resetCount; set => _resetCount = value; }
        /// <summary>
        /// Key numbers, not declaration order, set each value's position in the saved array: the
        /// last currency is key 2 and the current currency is key 1.
        /// </summary>
        [Key(2)]
        public double LastResetCurrency { get => _lastResetCurrency; set => _lastResetCurrency = value; }
        [Key(1)]
        public double CurrentResetCurrency { get => _currentResetCurrency; set => _currentResetCurrency = value; }

        public void FillData(PrestigeModule context)
        {
            _resetCount = context.Controller.PrestigesCount;
            _lastResetCurrency = context.Controller.LastPrestigeCurrency;
            _currentResetCurrency = context.Controller.CurrentPrestigeCurrency;
        }
    }
}
