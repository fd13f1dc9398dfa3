/*
 * Holds the player's soft, hard and reset currency balances. It fills them either from serialized
 * starting values or from the saved economy data. Every add or subtract call ignores amounts that
 * are not positive, changes the balance, and raises that currency's event with the signed change
 * rather than the new total. Reset restores only soft currency. It picks either the starting
 * amount or a reset amount that ImproveResetRewardIncrement can raise.
 */
using System.Runtime.CompilerServices;
using com.RalleVel.GameFramework.Reset;
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework.Economy
{
    public class EconomyController : Singleton<EconomyController>
    {
        [SerializeField]
        private double _startingSoftCurrency;
        [SerializeField]
        private double _startingHardCurrency;
        [SerializeField]
        private double _startingResetCurrency;
        /// <summary>
        /// Soft currency that Reset grants once the reset count is not 0;
        /// ImproveResetRewardIncrement adds to it.
        /// </summary>
        [SerializeField]
        private double _resetSoftCurrency;

        [NonSerialized]
        [ShowInInspector]
        [HideInEditorMode]
        private double _softCurrency;
        [NonSerialized]
        [ShowInInspector]
        [HideInEditorMode]
        private double _hardCurrency;
        [NonSerialized]
        [ShowInInspector]
        [HideInEditorMode]
        private double _resetCurrency;

        public event Action<double> OnSoftCurrencyChange;
        public event Action<double> OnHardCurrencyChange;
        public event Action<double> OnResetCurrencyChange;

        /// <summary>
        /// Rounded to the nearest whole value for readers, while _softCurrency keeps its fractions;
        /// Math.Round rounds halves to even by default, so 2.5 reads as 2.
        /// </summary>
        public double SoftCurrency => Math.Round(_softCurrency);

        public double HardCurrency => Math.Round(_hardCurrency);

        /// <summary>
        /// Unlike the other two balances, this one is returned without rounding.
        /// </summary>
        public double ResetCurrency => _resetCurrency;

        public void Initialize()
        {
            // A negative reset count selects the starting values; zero or more loads all three
            // balances from the saved economy block.
            if (ResetController.Instance.ResetCount < 0)
            {
                _softCurrency = _startingSoftCurrency;
                _hardCurrency = _startingHardCurrency;
                _resetCurrency = _startingResetCurrency;
            }
            else
            {
                var economySaveData = GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Economy;
                _softCurrency = economySaveData.SoftCurrency;
                _hardCurrency = economySaveData.HardCurrency;
                _resetCurrency = economySaveData.ResetCurrency;
            }
        }

        public void Reset()
        {
            // Count 0 restores the starting soft amount, and any other count uses
            // _resetSoftCurrency; hard and reset currency are left untouched.
            if(ResetController.Instance.ResetCount == 0)
            {
                _softCurrency = _startingSoftCurrency;
            }
            else
            {
                _softCurrency = _resetSoftCurrency;
            }
        }
        public void AddSoftCurrency(double softCurrency)
        {
            // Zero and negative amounts are dropped silently, so the balance only rises here and
            // the event never reports a zero change.
            if (softCurrency > 0)
            {
                _softCurrency += softCurrency;
                if (OnSoftCurrencyChange != null)
                {
                    OnSoftCurrencyChange(softCurrency);
                }
            }
        }
        public void SubtractSoftCurrency(double softCurrency)
        {
            if (softCurrency > 0)
            {
                _softCurrency -= softCurrency;
                if (OnSoftCurrencyChange != null)
                {
                    // Subscribers receive the change as a negative number, so subtracting 30
                    // reports -30.
                    OnSoftCurrencyChange(-softCurrency);
                }
            }
        }
        public void AddHardCurrency(double hardCurrency)
        {
            if (hardCurrency > 0)
            {
                _hardCurrency += hardCurrency;
                if (OnHardCurrencyChange != null)
                {
                    OnHardCurrencyChange(hardCurrency);
                }
            }
        }
        public void SubtractHardCurrency(double hardCurrency)
        {
            if (hardCurrency > 0)
            {
                _hardCurrency -= hardCurrency;
                if (OnHardCurrencyChange != null)
                {
                    OnHardCurrencyChange(-hardCurrency);
                }
            }
        }
        public void AddResetCurrency(double resetCurrency)
        {
            if (resetCurrency > 0)
            {
                _resetCurrency += resetCurrency;
                if (OnResetCurrencyChange != null)
                {
                    OnResetCurrencyChange(resetCurrency);
                }
            }
        }
        public void SubtractResetCurrency(double resetCurrency)
        {
            if (resetCurrency > 0)
            {
                _resetCurrency -= resetCurrency;
                if (OnResetCurrencyChange != null)
                {
                    OnResetCurrencyChange(-resetCurrency);
                }
            }
        }

        public void ImproveResetRewardIncrement(double increment)
        {
            _resetSoftCurrency += increment;
        }
    }
}
