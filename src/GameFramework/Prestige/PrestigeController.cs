/*
 * Tracks prestige state: currency earned since the last prestige, the threshold for the next one,
 * and the multiplier given to generators. Setup must run first to copy values from the module's
 * save data. Init then works out the threshold and multiplier, registers the multiplier with
 * generators and subscribes to exchange-currency changes. Each spend of exchange currency passes
 * through the progression equation into pending prestige currency, which is then saved
 * asynchronously. Prestige moves the pending amount into the prestige currency, reboots the
 * configured rebootables and persists.
 */
using System;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigeController : SerializedBetterBehaviour
    {
        [SerializeField] private IRebootable[] _prestigeables;

        private PrestigeModule _context;
        private int _prestigesCount;
        private double _lastPrestigeCurrency;
        private double _currentPrestigeCurrency;
        private double _minPrestigeCurrencyNeeded;
        private double _prestigeCurrencyRewardIncrement;

        /// <summary>
        /// Scales the last prestige amount into the next threshold; the inspector keeps it at least
        /// 1.
        /// </summary>
        [SerializeField] [MinValue(1)] private float _minPrestigeFactor = 1.1f;

        /// <summary>
        /// Owned prestige currency times this gives the multiplier; with 0.05, 40 prestige currency
        /// gives 2.0.
        /// </summary>
        [SerializeField] private float _prestigeCurrencyMultiplierFactor = 0.05f;

        private double _currentPrestigeMultiplier = 1;
        private bool _prestigeAvailable;

        public PrestigeController()
        {
        }

        public int PrestigesCount => _prestigesCount;

        public double LastPrestigeCurrency => _lastPrestigeCurrency;

        public double CurrentPrestigeCurrency
        {
            get => _currentPrestigeCurrency;

            private set
            {
                if (value != _currentPrestigeCurrency)
                {
                    _currentPrestigeCurrency = value;
                    // Availability needs strictly more than the threshold and is re-evaluated only
                    // when the amount actually changes.
                    PrestigeAvailable = _currentPrestigeCurrency > _minPrestigeCurrencyNeeded;
                }
            }
        }

        public double MinPrestigeCurrencyNeeded => _minPrestigeCurrencyNeeded;

        /// <summary>
        /// Previews the multiplier after the next prestige by adding pending to owned currency;
        /// owned 20, pending 20 and factor 0.05 give 2.0.
        /// </summary>
        public double PrestigeMultiplier => (_context.PrestigeCurrency.Value + _currentPrestigeCurrency) *
                                            _prestigeCurrencyMultiplierFactor;

        public double CurrentPrestigeMultiplier => _currentPrestigeMultiplier;

        public bool PrestigeAvailable
        {
            get => _prestigeAvailable;

            private set
            {
                if (value != _prestigeAvailable)
                {
                    _prestigeAvailable = value;
                    // The event fires only on the false-to-true change.
                    if (_prestigeAvailable)
                    {
                        OnPrestigeAvailable?.Invoke();
                    }
                }
            }
        }

        public float PrestigeCurrencyMultiplierFactor => _prestigeCurrencyMultiplierFactor;

        public event Action OnPrestigeAvailable;
        public event Action OnPrestige;

        private void OnDestroy()
        {
            if (_context != null && _context.ExchangeCurrency != null)
                _context.ExchangeCurrency.OnChange -= ExchangeCurrency_OnChange;
        }

        private void ExchangeCurrency_OnChange(double currencyChange)
        {
            // Only decreases, which are spends, count, and the spent amount is passed as a
            // positive number. With PrestigeEquation base 2 and divisor 100, spending 400 adds 2 ×
            // sqrt(4) = 4.
            if (currencyChange < 0)
            {
                CurrentPrestigeCurrency += _context.Progression.PrestigeCurrencyEquation.Calc(-currencyChange);
                _context.Persistence.SaveAsync();
            }
        }

        /// <summary>
        /// Initialize prestigeable class variables parsed from save data
        /// </summary>
        public void Setup(PrestigeModule context)
        {
            _context = context;
            // Fields are set directly, bypassing the property setter, so loading raises no
            // availability event.
            PrestigeSaveData saveData = _context.Persistence.Data;
            _prestigesCount = saveData.PrestigeCount;
            _lastPrestigeCurrency = saveData.LastPrestigeCurrency;
            _currentPrestigeCurrency = saveData.CurrentPrestigeCurrency;
        }

        public void Init()
        {
            _currentPrestigeMultiplier = _context.PrestigeCurrency.Value * _prestigeCurrencyMultiplierFactor;
            // With a last amount of 100 and factor 1.1 the threshold is 110; with a last amount of
            // 0, any positive pending amount allows prestige.
            _minPrestigeCurrencyNeeded = _lastPrestigeCurrency * _minPrestigeFactor;
            // Set on the field so Init raises no OnPrestigeAvailable.
            _prestigeAvailable = _currentPrestigeCurrency > _minPrestigeCurrencyNeeded;
            _context.Generators.Controller.AddGlobalPowerMultiplier(_currentPrestigeMultiplier);
            _context.ExchangeCurrency.OnChange += ExchangeCurrency_OnChange;
        }

        /// <summary>
        /// Prestigegging reboots all prestigeables and save exchange currency as prestige currency
        /// </summary>
        public void Prestige()
        {
            // Spending after this adds no pending currency until Init subscribes again.
            _context.ExchangeCurrency.OnChange -= ExchangeCurrency_OnChange;
            _prestigesCount += 1;
            // Save data starts the count at -1, so the first call makes it 0 and replaces the
            // pending amount with the start amount. With factor 0.05 the start amount is 20, which
            // gives a multiplier of 1.0.
            if (_prestigesCount == 0)
            {
                _currentPrestigeCurrency = GetStartPrestigeCurrency();
            }

            // The accumulated reward increment is added on every prestige.
            _currentPrestigeCurrency += _prestigeCurrencyRewardIncrement;
            _context.PrestigeCurrency.Add(_currentPrestigeCurrency);

            _lastPrestigeCurrency = _currentPrestigeCurrency;
            _currentPrestigeCurrency = 0;
            // Worked out from the total owned prestige currency, which now includes the amount
            // just added.
            _currentPrestigeMultiplier =
                _context.PrestigeCurrency.Value * _prestigeCurrencyMultiplierFactor;

            // The count-0 prestige only grants the start currency; reboots begin with the second
            // call.
            if (_prestigesCount > 0)
            {
                foreach (IRebootable rebootable in _prestigeables)
                {
                    rebootable.Reboot();
                }
            }

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
            // The prestige currency just added is kept too (the first prestige reboots nothing).
            _context.PrestigeCurrency.Context.Persistence.SaveAsync();

            OnPrestige?.Invoke();
        }

        public double GetStartPrestigeCurrency()
        {
            // With factor 0.05 this returns 20, the amount whose multiplier is exactly 1.
            return 1 / _prestigeCurrencyMultiplierFactor;
        }

        public void ImprovePrestigeRewardIncrement(double increment)
        {
            // Increments accumulate, and the running sum is added on every later prestige.
            _prestigeCurrencyRewardIncrement += increment;
        }
    }
}
