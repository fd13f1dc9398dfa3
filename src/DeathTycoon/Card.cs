/*
 * Holds the runtime state of one collectible card: its level, owned quantity, viewed flag and
 * next-upgrade costs, and it applies its model's mechanics whenever the level changes. The first
 * gain of quantity at level 0 unlocks the card by raising it to level 1. Upgrade spends cards and
 * purchase currency to go further, then saves. A static counter shared by all cards tracks how
 * many want attention, and OnNotifyChange fires only when that count crosses zero. Saved state
 * comes back through SetData(CardData), which writes fields directly.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class Card
    {
        #region Members

        /// <summary>
        /// Shared by every Card; it counts the cards whose _notify is currently true.
        /// </summary>
        private static int _notifiesCount = 0;

        private CardsModule _context;

        private CardModel _model;

        private bool _enabled;
        private bool _viewed;
        private byte _level;
        private int _quantity;
        private int _nextLevelCardsQuantityCost;
        private double _nextLevelHardCurrencyCost;
        /// <summary>
        /// Level at or above which an upgradeable card raises a notice; loaded from CardData and
        /// settable from outside.
        /// </summary>
        private int _levelUpgradeNotified;

        private bool _notify;

        #endregion

        #region Methods

        public static event Action<bool> OnNotifyChange;
        public static event Action<Card, long> OnPurchaseUpgrade;

        public event Action<Card> OnLevelChange;
        public event Action<Card, int> OnQuantityChange;
        public event Action<Card> OnEnable;
        public event Action<Card> OnViewed;

        public Card(CardsModule context, CardModel model)
        {
            _context = context;
            _model = model;

            // A card starts enabled only if its location set's index is at or before the current
            // prestige location. With a current index of 3, a card at index 2 is enabled and a
            // card at index 4 is not.
            _enabled = _model.CardsLocationSet.LocationIndex <= context.PrestigeLocations.Manager.CurrentLocationIndex;

            for (int i = 0; i < _model.Mechanics.Length; i++)
            {
                // Each mechanic is bound to this card before any level is applied to it.
                _model.Mechanics[i].Setup(this);
            }
        }
        public CardsModule Context => _context;
        public CardModel Model => _model;
        public int Quantity
        {
            get => _quantity;
            set
            {
                if (value != _quantity)
                {
                    // diff is signed: a drop from 5 to 1 reports -4 to OnQuantityChange.
                    int diff = value - _quantity;

                    _quantity = value;

                    // The first gain of a locked card, for example 0 to 3, levels it to 1,
                    // computes the level-1 costs and flags a notice. An owned card is flagged only
                    // when it can afford its next upgrade and its level has reached
                    // LevelUpgradeNotified.
                    if (_level == 0)
                    {
                        LevelUp();
                        Notify = true;
                    }
                    else if (CanUpgrade && _level >= _levelUpgradeNotified)
                    {
                        Notify = true;
                    }

                    // Raised after any level-up, so listeners already see the new level.
                    OnQuantityChange?.Invoke(this, diff);
                }
            }
        }
        public byte Level => _level;
        public bool Enabled{ 
            set 
            {
                _enabled = value;
            } 
            get => _enabled; 
        }
        public bool Viewed
        {
            get => _viewed;
            set
            {
                if(value != _viewed)
                {
                    _viewed = value;
                    OnViewed?.Invoke(this);

                    // Saves only when the flag actually changes.
                    _context.Persistence.SaveAsync();
                }

                // Runs even when the value is unchanged, so setting Viewed to true always clears
                // this card's notice.
                if (_viewed)
                    Notify = false;
            }
        }
        public int NextLevelCardsQuantityCost => _nextLevelCardsQuantityCost;
        public double NextLevelCurrencyCost => _nextLevelHardCurrencyCost;
        public int LevelUpgradeNotified { get => _levelUpgradeNotified; set => _levelUpgradeNotified = value; }
        /// <summary>
        /// Checks the card count only; Upgrade also checks the currency.
        /// </summary>
        public bool CanUpgrade => _quantity >= _nextLevelCardsQuantityCost;
        private bool Notify
        {
            get => _notify;
            set
            {
                if (value != _notify)
                {
                    _notify = value;

                    if (_notify)
                    {
                        _notifiesCount++;

                        // Only the changes from 0 to 1 and from 1 to 0 raise the event. If three
                        // cards notify and one then clears, nothing fires.
                        if(_notifiesCount == 1)
                            OnNotifyChange?.Invoke(true);
                    }
                    else
                    {
                        _notifiesCount--;

                        if (_notifiesCount == 0)
                            OnNotifyChange?.Invoke(false);
                    }
                }
            }
        }

        public static bool HasNotifies => _notifiesCount > 0;

        private void LevelUp()
        {
            _level++;
            // Mechanics see the new level before the costs are recomputed and before listeners are
            // told.
            UpgradeMechanics();
            UpgradeNextLevelCost();

            OnLevelChange?.Invoke(this);
        }
        private void UpgradeMechanics()
        {
            for (int i = 0; i < _model.Mechanics.Length; i++)
            {
                _model.Mechanics[i].ApplyUpgrade(_level);
            }
        }
        private void UpgradeNextLevelCost()
        {
            _nextLevelHardCurrencyCost = _model.Rarity.GetUpgradeCurrencyCost(_level);
            // The currency cost comes from the rarity and the card count from the module's
            // controller, both keyed by the current level.
            _nextLevelCardsQuantityCost = _context.Controller.GetUpgradeCardsQuantityCost(_level);
        }

        public void SetData()
        {
            // With no saved data, only the costs are computed, which happens at level 0.
            UpgradeNextLevelCost();
        }
        public void SetData(CardData data)
        {
            // The fields are written directly, so loading raises no Quantity or Viewed side
            // effects, events or saves.
            _level = data.Level;
            _quantity = data.Quantity;
            _viewed = data.Viewed;
            _levelUpgradeNotified = data.LevelUpgradeNotified;

            for (int i = 0; i < _model.Mechanics.Length; i++)
            {
                _model.Mechanics[i].Apply(_level);
            }

            UpgradeNextLevelCost();

            // The notice is restored for an owned card that is either unseen or upgradeable at or
            // past its notified level.
            if (_level > 0 && (!_viewed || (CanUpgrade && _level >= _levelUpgradeNotified)))
                Notify = true;
        }

        public bool Upgrade()
        {
            if (CanUpgrade && _context.PurchaseCurrency.Value >= _nextLevelHardCurrencyCost)
            {
                // Example: 5 cards held, a cost of 4 cards and 100 currency, and 150 currency
                // available. Quantity becomes 1 (diff -4), currency drops to 50, the level rises,
                // both stores are saved and the event gets 100.
                Quantity -= _nextLevelCardsQuantityCost;

                double purchasedCost = _nextLevelHardCurrencyCost;
                _context.PurchaseCurrency.Substract(purchasedCost);

                LevelUp();

                _context.Persistence.SaveAsync();
                _context.PurchaseCurrency.Context.Persistence.SaveAsync();

                // The cast to long drops any fractional part of the cost.
                OnPurchaseUpgrade?.Invoke(this, (long)purchasedCost);

                return true;
            }
            else
                return false;
        }

        ~Card()
        {
            // Adjusts the shared count but raises no OnNotifyChange.
            if (_notify)
                _notifiesCount--;
        }
        #endregion
    }
}
