using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework.Economy
{
    /// <summary>
    /// Owns the game's currencies and their save file. The currencies are saved in the order soft,
    /// hard, prestige.
    /// </summary>
    [RequireComponent(typeof(EconomyPersistenceManager))]
    public class EconomyModule : Module
    {
        [SerializeField, BoxGroup("Components")] private EconomyPersistenceManager _persistence;
        [SerializeField, BoxGroup("Components")] private CurrencyController _softCurrency;
        [SerializeField, BoxGroup("Components")] private CurrencyController _hardCurrency;
        [SerializeField, BoxGroup("Components")] private CurrencyController _prestigeCurrency;

        private CurrencyController[] _currencies;

        #region Properties
        public EconomyPersistenceManager Persistence { get { return _persistence; } }
        public CurrencyController SoftCurrency { get { return _softCurrency; } }
        public CurrencyController HardCurrency { get { return _hardCurrency; } }
        public CurrencyController PrestigeCurrency { get { return _prestigeCurrency; } }

        /// <summary>
        /// The currencies in save order.
        /// </summary>
        public CurrencyController[] Currencies
        {
            get
            {
                if (_currencies == null)
                    _currencies = new[] { _softCurrency, _hardCurrency, _prestigeCurrency };

                return _currencies;
            }
        }
        #endregion

        /// <summary>
        /// Persistence is set up first, because the currencies take their balances from the saved
        /// data. The data is released once it has been read.
        /// </summary>
        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            _persistence.Setup(this);

            double[] savedValues = _persistence.Data.CurrenciesValues;

            for (int i = 0; i < Currencies.Length; i++)
            {
                Currencies[i].Setup(this, savedValues, i);
            }

            _persistence.Clear();
        }
    }
}
