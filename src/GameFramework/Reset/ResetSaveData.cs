/*
 * Saved reset section filled from ResetController: the reset count and two currency values, stored
 * under MessagePack keys 0–2.
 */
using System;

using UnityEngine;
using MessagePack;

namespace com.RalleVel.GameFramework.Reset
{
    [Serializable]
    [MessagePackObject(keyAsPropertyName: false)]
    public class ResetSaveData
    {
        [Key(0)]
        public int ResetCount { get { return _resetCount; } set { _resetCount = value; } }
        /// <summary>
        /// These keys are out of declaration order. The key numbers, not the property order, define
        /// the layout, so they must stay as they are for existing saves to load.
        /// </summary>
        [Key(2)]
        public double LastResetCurrency { get { return _lastResetCurrency; } set { _lastResetCurrency = value; } }
        [Key(1)]
        public double CurrentResetCurrency { get { return _currentResetCurrency; } set { _currentResetCurrency = value; } }

        [SerializeField]
        private double _lastResetCurrency;
        [SerializeField]
        private double _currentResetCurrency;
        /// <summary>
        /// The count stays -1 until FillData copies the controller's value.
        /// </summary>
        [SerializeField]
        private int _resetCount = -1;

        public void FillData()
        {
            _resetCount = ResetController.Instance.ResetCount;
            _lastResetCurrency = ResetController.Instance.LastResetCurrency;
            _currentResetCurrency = ResetController.Instance.CurrentResetCurrency;
        }
    }
}
