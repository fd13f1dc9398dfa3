/*
 * Shows a currency amount that can run ahead of the controller's stored value. Add and Substract
 * change a frame buffer. Each late update copies a changed buffer to the displayed value, formats
 * it and raises OnCurrencyChange once, however many changes came before it. Init seeds everything
 * from the controller and registers with LateUpdateManager, which is what starts the late updates.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using System;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyView : MonoBehaviour, ILateUpdatable
    {
        [SerializeField]
        private CurrencyController _currency = default;

        private LateUpdateNodeInfo _lateUpdateNode;

        /// <summary>
        /// Only Add, Substract and Init write this value, and it is not re-read from the controller
        /// after Init.
        /// </summary>
        private double _frameCurrencyValue;

        [ShowInInspector]
        private double _currencyValue = default;

        [ShowInInspector]
        private string _currencyString = default;

        #region PROPERTIES
        public LateUpdateNodeInfo LateUpdateNode { get { return _lateUpdateNode; } set { _lateUpdateNode = value; } }
        public CurrencyController Currency => _currency;
        public string CurrencyKey => _currency.Key;
        public string CurrencyString => _currencyString;
        public double CurrencyValue => _currencyValue;
        #endregion PROPERTIES

        #region EVENTS
        public event Action OnCurrencyChange;
        #endregion EVENTS

        #region UNITY FUNCTIONS
        private void OnDestroy()
        {
            if (Singleton<LateUpdateManager>.HasInstance)
            {
                Singleton<LateUpdateManager>.Instance.Remove(this);
            }
        }
        #endregion UNITY FUNCTIONS

        #region ILATEUPDATABLE FUNCTIONS
        public void OnLateUpdate()
        {
            if (_frameCurrencyValue != _currencyValue)
            {
                _currencyValue = _frameCurrencyValue;
                _currencyString = BigNumbersHelper.FormatWithSuffix(_currencyValue);
                OnCurrencyChange?.Invoke();
            }
        }
        #endregion ILATEUPDATABLE FUNCTIONS

        #region UI FUNCTIONS

        public void Add(double value)
        {
            // Math.Round uses banker's rounding by default, so 0 + 2.5 gives 2 but 1 + 2.5 gives
            // 4.
            _frameCurrencyValue = Math.Round(_frameCurrencyValue + value); // Temp patch to avoid adding floating point problems.
        }

        public void Substract(double value)
        {
            _frameCurrencyValue = Math.Round(_frameCurrencyValue - value); // Temp patch to avoid adding floating point problems.
        }

        public bool CanSpend(double value)
        {
            // Both the pending value and the controller's value must cover the amount, so pending
            // 100 with a stored 80 allows at most 80.
            return value <= _frameCurrencyValue && value <= _currency.Value;
        }

        public double GetAvailableValue()
        {
            return Math.Min(_frameCurrencyValue, _currency.Value);
        }

        public void Init()
        {
            _frameCurrencyValue = _currency.Value;
            _currencyValue = _frameCurrencyValue;
            _currencyString = BigNumbersHelper.FormatWithSuffix(_currencyValue);
            OnCurrencyChange?.Invoke();
            // Registration comes last, so the first OnLateUpdate finds buffer and display equal
            // and raises nothing.
            Singleton<LateUpdateManager>.Instance.Add(this);
        }

        #endregion UI FUNCTIONS
    }
}
