using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Economy
{
    /// <summary>
    /// Holds one currency balance. Add and Substract ignore amounts of zero or less, raise OnChange
    /// with the signed change and do no balance check, so callers check affordability first.
    /// </summary>
    public class CurrencyController : BetterBehaviour, IRebootable
    {
        [SerializeField] private string _key;

        /// <summary>
        /// Balance of a new game, and the balance a prestige reboot goes back to.
        /// </summary>
        [SerializeField] private double _startingValue;

        private EconomyModule _context;
        private double _value;

        #region Properties
        public string Key { get { return _key; } }
        public double Value { get { return _value; } }
        public EconomyModule Context { get { return _context; } }
        #endregion

        #region Events
        public event Action<double> OnChange;
        #endregion

        #region Methods
        /// <summary>
        /// Takes the balance from the saved values at this currency's index, or the starting value
        /// when the save has none.
        /// </summary>
        public void Setup(EconomyModule context, double[] savedValues, int index)
        {
            _context = context;
            _value = savedValues != null && index < savedValues.Length ? savedValues[index] : _startingValue;
        }

        public void Add(double value)
        {
            if (value > 0)
            {
                _value += value;
                OnChange?.Invoke(value);
            }
        }

        public void Substract(double value)
        {
            if (value > 0)
            {
                _value -= value;
                OnChange?.Invoke(-value);
            }
        }

        /// <summary>
        /// Back to the starting balance after a prestige, without raising OnChange, and saved at
        /// once.
        /// </summary>
        public void Reboot()
        {
            _value = _startingValue;

            if (_context != null)
                _context.Persistence.SaveAsync();
        }
        #endregion
    }
}
