/*
 * Models one currency generator. From its model's rate, power and upgrade-cost equations, plus
 * per-level and global multipliers, it derives the current cycle length, the output per cycle and
 * the cost of the next upgrade. It also caches the matching values for the level the next upgrade
 * reaches. Setup must run first: it either computes everything from scratch or restores saved data
 * through SetData, then subscribes to the progression's global multiplier events. A level change
 * promotes the cached next-level values to current ones, while multiplier changes scale current
 * and next values in place. GeneratorsController counts cycles down, calling Store when one ends
 * and, from the auto-collect level on, Collect.
 */
using System;
using UnityEngine;
using com.RalleVel.GameFramework.Components;
using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.GameFramework.Generators
{
    [Serializable]
    public class Generator
    {
        /// <summary>
        /// Owning module, null until Setup; every member that reads the controller, progression,
        /// persistence or currencies needs it.
        /// </summary>
        private GeneratorsModule _context;
        private GeneratorModel _model;

        /// <summary>
        /// Current cycle length in seconds: the countdown is reset to it and Collect adds it. At or
        /// below the controller's MaxRate the cycle lasts ConstantRate seconds instead.
        /// </summary>
        private float _rate;
        /// <summary>
        /// Rate for level + NextUpgradeLevels. SetRate treats 0 as not yet cached and then computes
        /// the current level's rate itself.
        /// </summary>
        private float _nextLevelRate;
        /// <summary>
        /// Product of the progression's per-level rate factors for levels 0 to _level, times any
        /// Improve or Decrease factors.
        /// </summary>
        private float _rateMultiplier = 1;
        /// <summary>
        /// Product of the per-level rate factors for the levels the next upgrade adds only, so this
        /// times _rateMultiplier gives the target level's full factor.
        /// </summary>
        private float _nextLevelRateMultiplier = 1;

        private double _power;
        private double _nextLevelPower;
        private double _powerMultiplier = 1;
        private double _nextLevelPowerMultiplier = 1;

        private float _ratePowerMultiplier = 1; //Compensates power when constant rate
        /// <summary>
        /// Same compensation as _ratePowerMultiplier, computed for NextLevelRate.
        /// </summary>
        private float _nextLevelRatePowerMultiplier = 1;

        private int _index;
        private uint _level;
        /// <summary>
        /// How many levels the next Upgrade buys; the NextUpgradeLevels getter reports 1 at level 0
        /// whatever this holds.
        /// </summary>
        private uint _nextUpgradeLevels = 1;
        private double _upgradeCost;
        private float _upgradeCostMultiplier = 1;
        /// <summary>
        /// Seconds left in the current cycle; GeneratorsController counts it down and stops at 0.
        /// </summary>
        private float _nextGenerationTimeLeft;

        /// <summary>
        /// Output of a finished cycle waiting for Collect; while it is nonzero the controller does
        /// not advance the countdown.
        /// </summary>
        private double _currencyStored;

        private double _powerPerSecond;
        /// <summary>
        /// Cleared when PowerPerSecond refreshes its cache, set again by the Rate and Power
        /// setters.
        /// </summary>
        private bool _powerPerSecondDirty = true;

        #region Events
        /// <summary>
        /// Receives the levels gained, computed as new level minus old in unsigned arithmetic.
        /// </summary>
        public event Action<uint> OnLevelChange;
        public event Action OnLevelPowerMultiplierChange;
        public event Action OnLevelRateMultiplierChange;
        public event Action OnPowerMultiplierChange;
        public event Action OnRateMultiplierChange;
        public event Action OnUpgradeCostMultiplierChange;
        public event Action OnNextCollectTimeChange;
        public event Action OnNextUpgradeLevelsChange;
        public event Action<double> OnCurrencyCollect;
        public event Action OnCurrencyStore;

        public static event SetDoubleEventHandler OnSetPowerMultiplier;
        public delegate Double SetDoubleEventHandler(Generator generator, ref double value);

        public static event SetFloatEventHandler OnSetRateMultiplier;
        public delegate Single SetFloatEventHandler(Generator generator, ref float value);

        /// <summary>
        /// Static, so every generator raises the same event. It is raised only on the change from
        /// clean to dirty, so several Rate or Power changes before the next PowerPerSecond read
        /// produce one notification.
        /// </summary>
        public static event Action<Generator> OnPowerPerSecondDirty;
        #endregion

        #region Properties
        public GeneratorsModule Context { get { return _context; } }
        public GeneratorModel Model { get { return _model; } }
        public int Index { get { return _index; } }
        /// <summary>
        /// Assigning a different level runs SetLevelValues, which promotes the cached next-level
        /// values to current ones. These match the new level when it rises by exactly
        /// NextUpgradeLevels, as in Upgrade. SetData and Reboot write _level directly to skip this.
        /// </summary>
        public uint Level {
            get { return _level; }
            set {
                if (value != _level) 
                {
                    uint delta = value - _level;
                    _level = value;
                    SetLevelValues();

                    if (OnLevelChange != null) OnLevelChange(delta);
                }
            }
        }

        public float Rate
        {
            get
            {
                return _rate;
            }
            private set
            {
                if (value != _rate)
                {
                    _rate = value;
                    if (!_powerPerSecondDirty)
                    {
                        _powerPerSecondDirty = true;
                        if (OnPowerPerSecondDirty != null) OnPowerPerSecondDirty(this);
                    }
                }
            }
        }

        public float NextLevelRate { get { return _nextLevelRate; } }
        public double Power
        {
            get
            {
                return _power;
            }
            private set
            {
                if (value != _power)
                {
                    _power = value;
                    if (!_powerPerSecondDirty)
                    {
                        _powerPerSecondDirty = true;
                        if (OnPowerPerSecondDirty != null) OnPowerPerSecondDirty(this);
                    }
                }
            }
        }

        public double NextLevelPower { get { return _nextLevelPower; } }
        public double UpgradeCost { get { return _upgradeCost; } }

        public float NextGenerationTimeLeft
        {
            get { return _nextGenerationTimeLeft; }
            // OnNextCollectTimeChange fires only while Rate exceeds MaxRate; at or below it the
            // countdown still changes but no event is raised.
            set
            {
                if (value != _nextGenerationTimeLeft)
                {
                    _nextGenerationTimeLeft = value;
                    if (Rate > _context.Controller.MaxRate)
                        if (OnNextCollectTimeChange != null) OnNextCollectTimeChange();
                }
            }
        }

        public double PowerMultiplier { get { return _powerMultiplier; } }
        public float RateMultiplier { get { return _rateMultiplier; } }
        public float UpgradeCostMultiplier { get { return _upgradeCostMultiplier; } }
        public float NextLevelRateMultiplier { get { return _nextLevelRateMultiplier; } }
        public double NextLevelPowerMultiplier { get { return _nextLevelPowerMultiplier; } }

        public double PowerPerSecond
        {
            get
            {
                // Recomputed only when flagged dirty. For fast rates Power already holds the
                // ConstantRate / Rate compensation, so dividing by ConstantRate gives the true
                // output per second: Rate 0.25, ConstantRate 1 and base power 3 give Power 12 and
                // 12 per second.
                if (_powerPerSecondDirty)
                {
                    if (_level > 0)
                    {
                        //para evitar la precision de punto flotante, cuando el
                        //el tiempo de generacion es estático calculamos aqui directamente el
                        //powerpersecond, podria calcularse en power al multiplicar, pero costaria mucho calculo
                        if (Rate > _context.Controller.MaxRate)
                            _powerPerSecond = Power / Rate;
                        else
                            _powerPerSecond = Power / _context.Controller.ConstantRate;
                    }
                    else
                    {
                        // A level 0 generator produces nothing, whatever its Rate and Power.
                        _powerPerSecond = 0;
                    }
                    _powerPerSecondDirty = false;
                }

                return _powerPerSecond;
            }
        }

        public uint NextUpgradeLevels
        {
            // The next 1 level is virtual, means it is not saved in mem
            get { return (uint)(_level == 0 ? 1 : _nextUpgradeLevels); }
            // A value of 0 is raised to 1. Next-level values and the event are refreshed only at
            // level above 0; at level 0 the getter keeps reporting 1 until the level rises.
            set
            {
                if (value <= 0) value = 1;
                if (value != _nextUpgradeLevels)
                {
                    _nextUpgradeLevels = value;
                    if (_level > 0)
                    {
                        SetNextLevelValues();
                        if (OnNextUpgradeLevelsChange != null) OnNextUpgradeLevelsChange();
                    }
                }
            }
        }

        public double CurrencyStored { get { return _currencyStored; } }
        #endregion

        ~Generator()
        {
            if (_context != null && _context.Progression != null)
            {
                _context.Progression.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalPowerMultipliersChange;
                _context.Progression.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalRateMultipliersChange;
            }
        }

        public Generator(GeneratorModel model)
        {
            _model = model;
        }

        #region Value Setters
        /// <summary>
        /// Order matters. The multipliers are promoted first because SetRate and UpgradePower
        /// compute next-level values from them. SetRate runs before UpgradePower because it
        /// refreshes the rate power compensations that the next-level power reads.
        /// </summary>
        private void SetLevelValues()
        {
            _context.Progression.SetMinLevel();
            UpgradeRateMultiplier();
            UpgradePowerMultiplier();
            SetRate();
            UpgradePower();
            SetUpgradeCost();
        }

        /// <summary>
        /// Recomputes every next-level value after NextUpgradeLevels changes: rate factor before
        /// rate, rate before its power compensation, and all of them before the next-level power.
        /// </summary>
        private void SetNextLevelValues()
        {
            SetUpgradeCost();
            SetNextLevelRateMultiplier();
            SetNextLevelRate();
            SetNextLevelRatePowerMultiplier();
            SetNextLevelPowerMultiplier();
            SetNextLevelPower();
        }

        private void SetRate()
        {
            // A 0 here means no next-level rate is cached yet (first setup), so the current
            // level's rate is computed. Otherwise the cached value already is the new level's
            // rate.
            if (_nextLevelRate == 0)
                _nextLevelRate = (float)_model.RateEquation.Calc(_level) 
                    * _rateMultiplier * _context.Progression.GlobalRateMultiplier;

            float currentRate = Rate;
            // A cycle in progress keeps its progress. Moving between two rates above MaxRate
            // scales the time left in proportion: 2s left of a 4s cycle becomes 3s at rate 6. Two
            // rates at or below MaxRate share the ConstantRate cycle, so the time left stays as it
            // is.
            if (_nextGenerationTimeLeft > 0)
            {
                //if next rate is a constant rate and current is not then becomes
                if (_nextLevelRate > _context.Controller.MaxRate)
                {
                    //if rates are different
                    if (_nextLevelRate != currentRate)
                    {
                        if (currentRate > 0)
                            NextGenerationTimeLeft *= _nextLevelRate / currentRate;
                        else
                            NextGenerationTimeLeft = _nextLevelRate;
                    }
                }
                //if current rate is constant then becomes next rate
                else if (currentRate > _context.Controller.MaxRate)
                {
                    // Moving from a slow rate to the fixed cycle: 3s left of a 6s cycle with
                    // ConstantRate 1 becomes 0.5s.
                    if (currentRate > 0)
                        NextGenerationTimeLeft *= _context.Controller.ConstantRate / currentRate;
                    else NextGenerationTimeLeft = _context.Controller.ConstantRate;
                }
            }
            else if (_level == 1)
            {
                // if next rate level is 1 then && not being generated, sets next gen time left
                //as rate, used for reseting generator menu to lvl 1
                NextGenerationTimeLeft = _nextLevelRate;
            }

            // Rate changes only after the countdown is adjusted, because the scaling above reads
            // the old value; the next rate and the compensations then follow for the new level.
            Rate = _nextLevelRate;
            SetNextLevelRate();
            SetRatePowerMultiplier();
        }

        private void SetNextLevelRate()
        {
            // Uses the current and pending rate factors together, so it is the rate right after
            // the next Upgrade.
            _nextLevelRate = (float)_model.RateEquation.Calc(_level + NextUpgradeLevels)
                * _rateMultiplier * _nextLevelRateMultiplier * _context.Progression.GlobalRateMultiplier;
        }

        private void SetRatePowerMultiplier()
        {
            // A fast rate pays out once per ConstantRate seconds, so power is scaled by
            // ConstantRate / rate: rate 0.2 with ConstantRate 1 pays five cycles' worth at once.
            float rate = Rate;
            // Above MaxRate no compensation is needed.
            if (rate <= _context.Controller.MaxRate)
                _ratePowerMultiplier = _context.Controller.ConstantRate / rate;
            else
                _ratePowerMultiplier = 1;

            SetNextLevelRatePowerMultiplier();
        }

        private void SetNextLevelRatePowerMultiplier()
        {
            float rate = NextLevelRate;
            if (rate <= _context.Controller.MaxRate)
                _nextLevelRatePowerMultiplier = _context.Controller.ConstantRate / rate;
            else
                _nextLevelRatePowerMultiplier = 1;
        }

        private void SetPower()
        {
            // Built from the equation rather than from _nextLevelPower, for Setup and SetData,
            // where no next-level value is cached.
            Power = _model.PowerEquation.Calc(_level) 
                * _powerMultiplier * _ratePowerMultiplier * _context.Progression.GlobalPowerMultiplier;
            SetNextLevelPower();
        }

        private void SetNextLevelPower()
        {
            _nextLevelPower = _model.PowerEquation.Calc(_level + NextUpgradeLevels)
                * _powerMultiplier * _nextLevelPowerMultiplier 
                * _nextLevelRatePowerMultiplier * _context.Progression.GlobalPowerMultiplier;
        }

        private void UpgradePower()
        {
            // The cached next-level power already holds the new level's equation value,
            // multipliers and rate compensation, so it becomes current without evaluating the
            // equation again.
            Power = _nextLevelPower;
            SetNextLevelPower();
        }

        private void SetUpgradeCost()
        {
            // Cost of buying NextUpgradeLevels levels from the current level, rounded up after the
            // cost multiplier: 10.2 becomes 11.
            _upgradeCost = Math.Ceiling(_model.UpgradeCostEquation.Calc(_level, NextUpgradeLevels) 
                * _upgradeCostMultiplier);
        }

        private void SetPowerMultiplier()
        {
            double powerMultiplier = 1;
            // Inclusive of level 0 and of _level, so level 3 multiplies the factors of levels 0,
            // 1, 2 and 3.
            for (uint i=0; i <= _level; i++)
            {
                powerMultiplier *= _context.Progression.PowerMultiplierEquation.Calc(i);
            }

            _powerMultiplier = powerMultiplier;
        }

        private void SetNextLevelPowerMultiplier()
        {
            double powerMultiplier = 1;
            // Covers only the levels the next upgrade adds: at level 3 with 2 next levels, levels
            // 4 and 5.
            for (uint i = _level + 1; i <= _level + NextUpgradeLevels; i++)
            {
                powerMultiplier *= _context.Progression.PowerMultiplierEquation.Calc(i);
            }

            _nextLevelPowerMultiplier = powerMultiplier;
        }

        private void UpgradePowerMultiplier()
        {
            // Folds the pending factor into the current one, then computes the next step's factor
            // from the new level; the event fires only when the folded factor is not 1.
            if (_nextLevelPowerMultiplier != 1)
            {
                _powerMultiplier *= _nextLevelPowerMultiplier;
                SetNextLevelPowerMultiplier();
                if (OnLevelPowerMultiplierChange != null)
                    OnLevelPowerMultiplierChange();
            }
            else SetNextLevelPowerMultiplier();
        }

        private void SetRateMultiplier()
        {
            float rateMultiplier = 1;
            for (uint i = 0; i <= _level; i++)
            {
                rateMultiplier *= (float)_context.Progression.RateMultiplierEquation.Calc(i);
            }

            _rateMultiplier = rateMultiplier;
        }

        private void SetNextLevelRateMultiplier()
        {
            float rateMultiplier = 1;
            for (uint i = _level + 1; i <= _level + NextUpgradeLevels; i++)
            {
                rateMultiplier *= (float)_context.Progression.RateMultiplierEquation.Calc(i);
            }

            _nextLevelRateMultiplier = rateMultiplier;
        }

        private void UpgradeRateMultiplier()
        {
            if (_nextLevelRateMultiplier != 1)
            {
                _rateMultiplier *= _nextLevelRateMultiplier;
                SetNextLevelRateMultiplier();
                if (OnLevelRateMultiplierChange != null)
                    OnLevelRateMultiplierChange();
            }
            else SetNextLevelRateMultiplier();
        }

        private void MultiplyPower(double multiplier)
        {
            // Scales current and next power in place without evaluating the equations again; a
            // factor of exactly 1 is ignored, event included.
            if (multiplier != 1)
            {
                Power *= multiplier;
                _nextLevelPower *= multiplier;
                if (OnPowerMultiplierChange != null)
                    OnPowerMultiplierChange();
            }
        }

        private void MultiplyRate(float multiplier)
        {
            if (multiplier != 1)
            {
                // Rates and the time left scale by the same factor, so a half-finished cycle stays
                // half finished. Both rate power compensations are then recomputed and the powers
                // rescaled by new over old: rate 0.4 to 0.2 with MaxRate 0.5 and ConstantRate 1
                // moves the compensation from 2.5 to 5, doubling Power.
                Rate *= multiplier;
                _nextLevelRate *= multiplier;
                float oldNextLevelRatePowerMultiplier = _nextLevelRatePowerMultiplier;
                SetNextLevelRatePowerMultiplier();
                _nextLevelPower *= _nextLevelRatePowerMultiplier / oldNextLevelRatePowerMultiplier;
                NextGenerationTimeLeft *= multiplier;

                //Set power multiplier
                float oldRatePowerMultiplier = _ratePowerMultiplier;
                if (Rate <= _context.Controller.MaxRate)
                {
                    _ratePowerMultiplier = _context.Controller.ConstantRate / Rate;
                    if (Double.IsInfinity(_ratePowerMultiplier))
                        Debug.Break();
                }
                else
                    _ratePowerMultiplier = 1;
                Power *= _ratePowerMultiplier / oldRatePowerMultiplier;

                if (OnRateMultiplierChange != null)
                    OnRateMultiplierChange();
            }
        }

        private void MultiplyUpgradeCost(float multiplier)
        {
            if (multiplier != 1)
            {
                // Rounded up again after each scaling, so repeated changes compound the rounding.
                _upgradeCost = Math.Ceiling(_upgradeCost * multiplier);
                if (OnUpgradeCostMultiplierChange != null)
                    OnUpgradeCostMultiplierChange();
            }
        }
        #endregion
        #region Setup
        /// <summary>
        /// Fresh setup for a generator with no saved data. Multipliers come before SetRate and
        /// SetRate before SetPower, because each step reads what the one before produced.
        /// _nextLevelRate is still 0 here, so SetRate computes the current rate.
        /// </summary>
        public void Setup(GeneratorsModule context, int index)
        {
            _context = context;
            _index = index;
            SetPowerMultiplier();
            SetRateMultiplier();
            SetNextLevelRateMultiplier();
            SetNextLevelPowerMultiplier();
            SetRate();
            SetPower();
            SetUpgradeCost();

            // Subscribed only once the values exist, since the handlers scale them; Reboot removes
            // these handlers.
            _context.Progression.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalPowerMultipliersChange;
            _context.Progression.OnGlobalLevelRateMultipliersChange += GeneratorsProgression_OnGlobalRateMultipliersChange;
        }

        public void Setup(GeneratorsModule context, int index, GeneratorData data)
        {
            _context = context;
            _index = index;

            // _context must be assigned first: SetData reads the offline and controller settings
            // through it.
            SetData(data, _context.Persistence.TimeSinceLastSave);

            _context.Progression.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalPowerMultipliersChange;
            _context.Progression.OnGlobalLevelRateMultipliersChange += GeneratorsProgression_OnGlobalRateMultipliersChange;
        }

        /// <summary>
        /// Calculates in the specified time if the generator were active
        /// </summary>
        /// <param name="timeElapsed"></param>
        /// <returns></returns>
        public double GetTimeGeneration(float timeElapsed)
        {
            // Counts only whole cycles: 10s at a 3s cycle is 3 cycles, so 3 * Power. Level 0, zero
            // rate or no elapsed time give 0.
            if (_level > 0 && Rate > 0 && timeElapsed > 0)
            {
                float baseRate = Rate > _context.Controller.MaxRate ? Rate : _context.Controller.ConstantRate;
                return Mathf.FloorToInt(timeElapsed / baseRate) * Power;
            }
            else return 0;
        }

        public void SetData(GeneratorData data, float timeSinceLastSave)
        {
            // Written directly so the Level setter's promotion of cached values and its event do
            // not run; every value is recomputed below instead.
            _level = data.Level;

            // Offline time beyond MaxOfflineTime is ignored. A negative result means the cycle
            // ended that many seconds ago.
            float nextGenTimeLeft = data.NextGenerationTimeLeft - Mathf.Min(_context.Offline.MaxOfflineTime, timeSinceLastSave);
            SetPowerMultiplier();
            SetRateMultiplier();
            SetNextLevelRateMultiplier();
            SetNextLevelPowerMultiplier();
            SetRate();
            SetPower();
            SetUpgradeCost();

            if (_level > 0 && Rate > 0 && nextGenTimeLeft <= 0)
            {
                // Below the auto-collect level a finished cycle is stored and the countdown left
                // at 0 until collection; one cycle's output is stored however many cycles passed.
                if (_level < _context.Controller.AutoCollectLevel)
                {
                    nextGenTimeLeft = 0;
                    Store();
                }
                else
                {
                    // Keeps the time still left in the current cycle after the overdue
                    // time. For example, 7s overdue at a rate of 3 leaves 2.
                    float baseRate = Rate > _context.Controller.MaxRate ? Rate : _context.Controller.ConstantRate;
                    nextGenTimeLeft = baseRate - (-nextGenTimeLeft % baseRate);
                }
            }

            NextGenerationTimeLeft = nextGenTimeLeft;
        }
        #endregion
        #region Operations
        /// <summary>
        /// The equation receives the current level and the available currency; its result is
        /// truncated to uint.
        /// </summary>
        public uint GetMaxUpgradeLevels(double softCurrency)
        {
            return (uint)_model.MaxLevelsUpgradeEquation.Calc(_level, softCurrency);
        }

        public void Upgrade()
        {
            // The cost is charged before the level changes, because the Level setter recomputes
            // UpgradeCost for the following upgrade.
            _context.PurchaseCurrency.Substract(UpgradeCost);
            Level += NextUpgradeLevels;
            _context.Persistence.SaveAsync();
            _context.PurchaseCurrency.Context.Persistence.SaveAsync();
        }

        /// <summary>
        /// Stores the current generated amount
        /// </summary>
        public void Store()
        {
            // Stores one cycle's output, replacing any earlier stored amount rather than adding to
            // it.
            _currencyStored = Power;

            if(OnCurrencyStore != null)
                OnCurrencyStore();
        }

        /// <summary>
        /// Collects the previously stored ammount
        /// </summary>
        public void Collect()
        {
            // Moves the stored amount to the collect currency and starts the next cycle. After a
            // finished cycle the countdown sits at 0, so adding one cycle length (Rate above
            // MaxRate, otherwise ConstantRate) gives a full cycle.
            double collectedAmount = _currencyStored;
            _currencyStored = 0;

            _context.CollectCurrency.Add(collectedAmount);

            if (OnCurrencyCollect != null)
                OnCurrencyCollect(collectedAmount);

            //Set next generation
            float baseRate = Rate > _context.Controller.MaxRate ? Rate : _context.Controller.ConstantRate;
            NextGenerationTimeLeft += baseRate;
        }

        public void Reboot()
        {
            // Detaches from progression and zeroes level and countdown, without recomputing rate,
            // power or cost and without raising events.
            _context.Progression.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalPowerMultipliersChange;
            _context.Progression.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalRateMultipliersChange;

            _level = 0;
            _nextGenerationTimeLeft = 0;
        }

        public void ImprovePowerMultiplier(double multiplier)
        {
            // The stored factor is updated for later recomputations from the equations, then the
            // same factor scales the current values.
            _powerMultiplier *= multiplier;
            MultiplyPower(multiplier);
        }

        public void ImproveRateMultiplier(float multiplier)
        {
            _rateMultiplier *= multiplier;
            MultiplyRate(multiplier);
        }

        public void ImproveUpgradeCostMultiplier(float multiplier)
        {
            _upgradeCostMultiplier *= multiplier;
            MultiplyUpgradeCost(multiplier);
        }

        public void DecreasePowerMultiplier(double divider)
        {
            // Inverse of ImprovePowerMultiplier: divides the stored factor and scales the current
            // values by 1 / divider.
            _powerMultiplier /= divider;
            MultiplyPower(1 / divider);
        }

        public void DecreaseRateMultiplier(float divider)
        {
            _rateMultiplier /= divider;
            MultiplyRate(1 / divider);
        }

        public void DecreaseUpgradeCostMultiplier(float divider)
        {
            _upgradeCostMultiplier /= divider;
            MultiplyUpgradeCost(1 / divider);
        }
        #endregion

        #region Callbacks
        private void GeneratorsProgression_OnGlobalPowerMultipliersChange(float multiplier)
        {
            // Global progression factors only scale the values. _powerMultiplier stays unchanged
            // because recomputations read Progression.GlobalPowerMultiplier separately.
            MultiplyPower(multiplier);
        }

        private void GeneratorsProgression_OnGlobalRateMultipliersChange(float multiplier)
        {
            // As with power, _rateMultiplier stays unchanged; rate recomputations read
            // Progression.GlobalRateMultiplier.
            MultiplyRate(multiplier);
        }

        private void ImproveGeneratorsProgression_OnGlobalPowerMultiplierChange(float multiplier)
        {
            MultiplyPower(multiplier);
        }
        #endregion
    }
}
