/*
 * Tracks the piggy bank's stored balance, its level and its reward multiplier. Setup restores the
 * balance and level from persistence and rebuilds the multiplier; Init must run afterwards,
 * because the income conditions it hooks up call AddCurrency, which uses the context Setup stores.
 * Crack pays balance × multiplier into the module's income currency, empties the balance and
 * levels up. Both AddCurrency and Crack save and then clear persistence on every call.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PiggyBankController : SerializedMonoBehaviour
    {
        #region Private members

        [SerializeField]
        private PiggyBankLevel[] _levels = null;

        [OdinSerialize]
        private PiggyBankIncome[] _incomesConditions = null;

        [SerializeField]
        private float _defaultLevelUpMultiplier = 1.0f;

        private PiggyBankModule _context = null;
        private double _currencyValue = 0;
        private int _currentLevelIndex = 0;
        /// <summary>
        /// Starts at 1, and each level's RewardMultiplier is added on top of it, so the base payout
        /// is the plain balance.
        /// </summary>
        private float _currentMultiplier = 1;

        #endregion

        #region Public properties

        public bool CanCrack => _currencyValue > 0;

        public int CurrentLevelIndex => _currentLevelIndex;

        public PiggyBankLevel CurrentPiggyBankLevel => _levels[_currentLevelIndex];
        /// <summary>
        /// The level name is used as a format string with a 1-based level number. Example: index 0
        /// fills "{0}" with 1.
        /// </summary>
        public string CurrentPiggyBankLevelName => string.Format(CurrentPiggyBankLevel.Name, (_currentLevelIndex + 1));
        public float CurrentMultiplier => _currentMultiplier;

        public float NextPiggyBankLevelRewardMultiplier
        {
            get
            {
                int nextLevel = _currentLevelIndex + 1;

                if (nextLevel < _levels.Length)
                {
                    // Previews the value LevelUp would produce. Example: current 1.5 and a next
                    // level with 0.5 gives 2.0. At the last level, the default increment is added
                    // instead.
                    return _currentMultiplier + _levels[nextLevel].RewardMultiplier;
                }
                else
                {
                    return _currentMultiplier + _defaultLevelUpMultiplier;
                }
            }
        }

        public Sprite NextPiggyBankLevelAvatar
        {
            get
            {
                int nextLevel = _currentLevelIndex + 1;

                if (nextLevel < _levels.Length)
                {
                    return _levels[nextLevel].Avatar;
                }
                // At the last level there is no next avatar, so the current one is shown.
                return CurrentPiggyBankLevel.Avatar;
            }
        }

        public double CurrencyValue => _currencyValue;

        public double CurrencyReward => _currencyValue * _currentMultiplier;

        #region Actions

        /// <summary>
        /// Receives the amount just added, not the new total.
        /// </summary>
        public event System.Action<double> OnCurrencyChange = null;

        #endregion

        #endregion

        #region Unity Methods

        private void OnDestroy()
        {
            // Each income unsubscribes from and disposes its condition controller.
            for (int i = 0; i < _incomesConditions.Length; i++)
            {
                _incomesConditions[i].Dispose();
            }
        }

        #endregion

        #region Private Methods

        private void LevelUp()
        {
            // At the last level the index stays where it is and only the multiplier keeps growing,
            // by the default increment.
            if (_currentLevelIndex + 1 < _levels.Length)
            {
                _currentLevelIndex += 1;
                _currentMultiplier += _levels[_currentLevelIndex].RewardMultiplier;
            }
            else
            {
                _currentMultiplier += _defaultLevelUpMultiplier;
            }
        }

        #endregion

        #region Public Methods

        public void Setup(PiggyBankModule context)
        {
            _context = context;

            var saveData = _context.Persistence.Data;

            _currencyValue = saveData.CurrencyValue;
            _currentLevelIndex = saveData.CurrentLevelIndex;

            // Rebuilds the multiplier by adding the rewards of levels 0 up to and including the
            // saved index. Example: rewards 0, 0.5, 0.5 and saved index 1 give 1 + 0 + 0.5 = 1.5.
            // Increments from LevelUp past the last level come from the default value and are not
            // part of this sum.
            for (int i = 0; i <= _currentLevelIndex; i++)
            {
                _currentMultiplier += _levels[i].RewardMultiplier;
            }
        }

        public void Init()
        {
            for (int i = 0; i < _incomesConditions.Length; i++)
            {
                _incomesConditions[i].Init(_context);
            }
        }

        public void AddCurrency(double currency)
        {
            _currencyValue += currency;

            OnCurrencyChange?.Invoke(currency);

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }

        public double Crack()
        {
            // The reward is read before the balance is zeroed and before the level-up, so the
            // payout uses the pre-level multiplier. Example: balance 100 × 1.5 pays 150. CanCrack
            // is not checked here.
            double rewardCurrency = CurrencyReward;

            _context.IncomeCurrency.Add(rewardCurrency);

            _currencyValue = 0;

            LevelUp();

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();

            return rewardCurrency;
        }

        #endregion
    }
}
