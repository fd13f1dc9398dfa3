/*
 * Models one idle generator. From its GeneratorModel equations and a chain of multipliers it
 * derives the cycle length (Rate), the payout per cycle (Power) and the upgrade cost, both for the
 * current level and for the level that the next upgrade of NextUpgradeLevels levels reaches. A
 * level change promotes the precomputed next-level values to current ones and then precomputes the
 * next ones again. GeneratorsController counts the cycle timer down, which leads to Store, holding
 * one cycle's Power, and Collect, which pays it into EconomyController and restarts the timer.
 * Level milestones, global GeneratorsProgression milestones and the Improve/Decrease calls rescale
 * the cached values in place.
 */
using System;
using System.Linq;
using UnityEngine;
using com.RalleVel.GameFramework.Offline;
using com.RalleVel.GameFramework.Reset;
using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    [Serializable]
    public class Generator
    {
        private GeneratorModel _model;
        /// <summary>
        /// Cycle length in seconds while above MaxRate; at or below it a cycle lasts ConstantRate
        /// seconds and Power is scaled instead.
        /// </summary>
        private float _rate;
        private float _nextLevelRate;
        private double _power;
        private double _nextLevelPower;
        private double _upgradeCost;
        private int _index;
        private uint _level;
        /// <summary>
        /// Seconds until the current cycle ends; it can be negative after loading when the time
        /// away exceeded it.
        /// </summary>
        private float _nextGenerationTimeLeft;
        private int _offlineGenerations;
        private double _softCurrencyStored;
        private float _rateMultiplier = 1;
        private float _nextLevelRateMultiplier = 1;
        private double _powerMultiplier = 1;
        private double _nextLevelPowerMultiplier = 1;
        private float _ratePowerMultiplier = 1;
        private float _nextLevelRatePowerMultiplier = 1;
        private float _upgradeCostMultiplier = 1;
        private uint _nextUpgradeLevels = 1;
        private double _powerPerSecond;
        /// <summary>
        /// Starts true so the first read of PowerPerSecond computes the cache.
        /// </summary>
        private bool _powerPerSecondDirty = true;

        public Generator(GeneratorModel model)
        {
            _model = model;
        }
        public GeneratorModel Model => _model;

        public int Index => _index;

        public uint Level
        {
            get => _level;
            set
            {
                if (value != _level)
                {
                    // The change is reported as an unsigned step: going from 5 to 8 raises
                    // OnLevelChange(3), and only after every derived value has been rebuilt.
                    var change = value - _level;
                    _level = value;
                    SetLevelValues();
                    if(OnLevelChange != null)
                    {
                        OnLevelChange(change);
                    }
                }
            }
        }

        public float Rate
        {
            get => _rate;
            private set
            {
                if (value != _rate)
                {
                    _rate = value;
                    // The static event fires only on the clean-to-dirty transition, so many
                    // changes between reads of PowerPerSecond notify listeners once.
                    if (!_powerPerSecondDirty)
                    {
                        _powerPerSecondDirty = true;
                        if(OnPowerPerSecondDirty != null)
                        {
                            OnPowerPerSecondDirty(this);
                        }
                    }
                }
            }
        }

        public float NextLevelRate => _nextLevelRate;

        public double Power
        {
            get => _power;
            private set
            {
                if (value != _power)
                {
                    _power = value;
                    if (!_powerPerSecondDirty)
                    {
                        _powerPerSecondDirty = true;
                        if (OnPowerPerSecondDirty != null)
                        {
                            OnPowerPerSecondDirty(this);
                        }
                    }
                }
            }
        }

        public double NextLevelPower => _nextLevelPower;

        public double UpgradeCost => _upgradeCost;

        public float NextGenerationTimeLeft
        {
            get => _nextGenerationTimeLeft;
            set
            {
                if (value != _nextGenerationTimeLeft)
                {
                    _nextGenerationTimeLeft = value;
                    // The timer event is raised only for long cycles above MaxRate;
                    // constant-length cycles change the timer without an event.
                    if (Rate > GeneratorsController.Instance.MaxRate && (OnNextCollectTimeChange != null))
                    {
                        OnNextCollectTimeChange();
                    }
                }
            }
        }

        public double PowerMultiplier => _powerMultiplier;

        public float RateMultiplier => _rateMultiplier;

        public float UpgradeCostMultiplier => _upgradeCostMultiplier;

        public float NextLevelRateMultiplier => _nextLevelRateMultiplier;

        public double NextLevelPowerMultiplier => _nextLevelPowerMultiplier;

        public double PowerPerSecond
        {
            get
            {
                if (_powerPerSecondDirty)
                {
                    // Power divided by the cycle length: Power 10 with Rate 5 above MaxRate 1
                    // gives 2 per second; at or below MaxRate the divisor is ConstantRate. Level 0
                    // yields 0.
                    _powerPerSecond = _level > 0 ? Power / (Rate > GeneratorsController.Instance.MaxRate ? Rate : GeneratorsController.Instance.ConstantRate) : 0;
                    _powerPerSecondDirty = false;
                }
                return _powerPerSecond;
            }
        }

        public int OfflineGenerations => _offlineGenerations;

        public uint NextUpgradeLevels 
        { 
            get
            {
                // A generator at level 0 always buys exactly one level, whatever was requested.
                return _level == 0 ? 1 : _nextUpgradeLevels;
            }
            set
            {
                // As a uint the value can only be 0 here, and it is raised to 1.
                if(value <= 0)
                {
                    value = 1;
                }
                if(value != _nextUpgradeLevels)
                {
                    _nextUpgradeLevels = value;
                    // At level 0 the new count is stored, but next-level values are not rebuilt
                    // and no event fires.
                    if(_level > 0)
                    {
                        SetNextLevelValues();
                        if (OnNextUpgradeLevelsChange != null)
                        {
                            OnNextUpgradeLevelsChange();
                        }
                    }
                }
            }
        }

        public double SoftCurrencyStored => _softCurrencyStored;

        public event Action<uint> OnLevelChange;
        public event Action OnLevelPowerMultiplierChange;
        public event Action OnLevelRateMultiplierChange;
        public event Action OnPowerMultiplierChange;
        public event Action OnRateMultiplierChange;
        public event Action OnUpgradeCostMultiplierChange;
        public event Action OnNextCollectTimeChange;
        public event Action OnNextUpgradeLevelsChange;
        public event Action<double> OnSoftCurrencyCollect;
        public event Action OnSoftCurrencyStore;

        public delegate double SetDoubleEventHandler(Generator generator, ref double value);
        public static event Generator.SetDoubleEventHandler OnSetPowerMultiplier;

        public delegate float SetFloatEventHandler(Generator generator, ref float value);
        public static event Generator.SetFloatEventHandler OnSetRateMultiplier;
        public static event Action<Generator> OnPowerPerSecondDirty;

        ~Generator()
        {
            if (GeneratorsProgression.HasInstance)
            {
                GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalPowerMultipliersChange;
                GeneratorsProgression.Instance.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalRateMultipliersChange;
            }
        }

        /// <summary>
        /// Order matters. SetMinLevel may first fire global multiplier events that rescale this
        /// generator. Rate multipliers then feed SetRate, which sets the rate power multiplier, and
        /// the cost comes last from the new level. The precomputed next-level values span the old
        /// level plus NextUpgradeLevels, so they match the new level when the step equals
        /// NextUpgradeLevels, as it does in Upgrade.
        /// </summary>
        private void SetLevelValues()
        {
            GeneratorsProgression.Instance.SetMinLevel();
            UpgradeRateMultiplier();
            UpgradePowerMultiplier();
            SetRate();
            UpgradePower();
            SetUpgradeCost();
        }

        /// <summary>
        /// Rebuilds only the preview of the next upgrade after NextUpgradeLevels changes;
        /// multipliers are computed before the rate and power that read them, and current values
        /// stay as they are.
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
            // A zero next-level rate means nothing was precomputed yet, as on the first
            // Initialize, so the rate for the current level is built directly.
            if(_nextLevelRate == 0)
            {
                _nextLevelRate = (float)_model.RateEquation.Calc(_level) * _rateMultiplier * GeneratorsProgression.Instance.GlobalRateMultiplier;
            }
            float previous = Rate;
            // While a cycle runs, the remaining time is rescaled to the new cycle length: with 3 s
            // left, an old Rate 10 and a new Rate 5 (both above MaxRate), the timer becomes 1.5 s.
            // Dropping from above MaxRate to the constant cycle rescales by ConstantRate/previous
            // instead.
            if (_nextGenerationTimeLeft > 0)
            {
                if(_nextLevelRate > GeneratorsController.Instance.MaxRate)
                {
                    if(_nextLevelRate != previous)
                    {
                        if (previous > 0)
                        {
                            NextGenerationTimeLeft *= _nextLevelRate / previous;
                        }
                        else
                        {
                            NextGenerationTimeLeft = _nextLevelRate;
                        }
                    }
                }
                else if(previous > GeneratorsController.Instance.MaxRate)
                {
                    if(previous > 0)
                    {
                        NextGenerationTimeLeft *= GeneratorsController.Instance.ConstantRate / previous;
                    }
                    else
                    {
                        NextGenerationTimeLeft = GeneratorsController.Instance.ConstantRate;
                    }
                }
            }
            else if (_level == 1)
            {
                // A generator just bought to level 1 with no running timer starts its first cycle
                // with the full new rate.
                NextGenerationTimeLeft = _nextLevelRate;
            }
            // Assigning through the property marks PowerPerSecond dirty; the next-level rate and
            // the rate power multiplier are then derived from the new Rate.
            Rate = _nextLevelRate;
            SetNextLevelRate();
            SetRatePowerMultiplier();
        }

        private void SetNextLevelRate()
        {
            // Rate for the level after the next upgrade: level 4 with NextUpgradeLevels 3
            // evaluates the equation at 7, including the multipliers those levels would add.
            _nextLevelRate = (float)_model.RateEquation.Calc(_level + NextUpgradeLevels) * _rateMultiplier * _nextLevelRateMultiplier * GeneratorsProgression.Instance.GlobalRateMultiplier;
        }

        private void SetRatePowerMultiplier()
        {
            float rate = Rate;
            // At or under MaxRate, cycles last ConstantRate seconds, so power is multiplied by
            // ConstantRate/Rate to keep income per second. For example, ConstantRate 1 and Rate
            // 0.25 gives 4x. Above MaxRate no compensation is needed.
            if (rate <= GeneratorsController.Instance.MaxRate)
            {
                _ratePowerMultiplier = GeneratorsController.Instance.ConstantRate / rate;
            }
            else
            {
                _ratePowerMultiplier = 1;
            }
            SetNextLevelRatePowerMultiplier();
        }

        private void SetNextLevelRatePowerMultiplier()
        {
            float nextLevelRate = NextLevelRate;
            if(nextLevelRate <= GeneratorsController.Instance.MaxRate)
            {
                _nextLevelRatePowerMultiplier = GeneratorsController.Instance.ConstantRate / nextLevelRate;
            }
            else
            {
                _nextLevelRatePowerMultiplier = 1;
            }
        }

        private void SetPower()
        {
            // Used by Initialize to build Power from scratch; level changes go through
            // UpgradePower instead.
            Power = _model.PowerEquation.Calc(_level) * _powerMultiplier * _ratePowerMultiplier * GeneratorsProgression.Instance.GlobalPowerMultiplier;
            SetNextLevelPower();
        }

        private void SetNextLevelPower()
        {
            // Reads _nextLevelRatePowerMultiplier, so that value must already be set for the same
            // next-level rate.
            _nextLevelPower = _model.PowerEquation.Calc(_level + NextUpgradeLevels) * _powerMultiplier * _nextLevelPowerMultiplier * _nextLevelRatePowerMultiplier * GeneratorsProgression.Instance.GlobalPowerMultiplier;
        }

        private void UpgradePower()
        {
            // Promotes the precomputed next-level power instead of evaluating the equation at the
            // new level.
            Power = _nextLevelPower;
            SetNextLevelPower();
        }

        private void SetUpgradeCost()
        {
            // Rounded up so costs are whole amounts, so 12.2 becomes 13; the equation receives
            // both the level and the number of levels being bought.
            _upgradeCost = Math.Ceiling(_model.UpgradeCostEquation.Calc(_level, NextUpgradeLevels) * _upgradeCostMultiplier);
        }

        private void SetPowerMultiplier()
        {
            // Rebuilds the power multiplier from the reset multiplier and every level milestone
            // from 0 to the current level inclusive: level 2 gives reset × m(0) × m(1) × m(2).
            double multiplier = ResetController.Instance.CurrentResetMultiplier;
            for (uint i = 0; i <= _level; i++)
            {
                multiplier *= GeneratorsProgression.Instance.PowerMultiplierEquation.Calc(i);
            }
            _powerMultiplier = multiplier;
        }

        private void SetNextLevelPowerMultiplier()
        {
            double multiplier = 1;
            // Multiplies only the milestones the next upgrade would pass: level 5 with
            // NextUpgradeLevels 3 multiplies levels 6, 7 and 8.
            for (uint i = _level + 1; i <= _level + NextUpgradeLevels; i++)
            {
                multiplier *= GeneratorsProgression.Instance.PowerMultiplierEquation.Calc(i);
            }
            _nextLevelPowerMultiplier = multiplier;
        }

        private void UpgradePowerMultiplier()
        {
            // The event fires only when the step crossed a milestone with a factor other than 1.
            if(_nextLevelPowerMultiplier != 1)
            {
                _powerMultiplier *= _nextLevelPowerMultiplier;
                SetNextLevelPowerMultiplier();
                if (OnLevelPowerMultiplierChange != null)
                {
                    OnLevelPowerMultiplierChange();
                }
            }
            else
            {
                SetNextLevelPowerMultiplier();
            }
        }

        private void SetRateMultiplier()
        {
            // Unlike the power version, no reset multiplier is applied to the rate.
            float multiplier = 1;
            for (uint i = 0; i <= _level; i++)
            {
                multiplier *= (float)GeneratorsProgression.Instance.RateMultiplierEquation.Calc(i);
            }
            _rateMultiplier = multiplier;
        }

        private void SetNextLevelRateMultiplier()
        {
            float multiplier = 1;
            for (uint i = _level + 1; i <= _level + NextUpgradeLevels; i++)
            {
                multiplier *= (float)GeneratorsProgression.Instance.RateMultiplierEquation.Calc(i);
            }
            _nextLevelRateMultiplier = multiplier;
        }

        private void UpgradeRateMultiplier()
        {
            if(_nextLevelRateMultiplier != 1)
            {
                _rateMultiplier *= _nextLevelRateMultiplier;
                SetNextLevelRateMultiplier();
                if (OnLevelRateMultiplierChange != null)
                {
                    OnLevelRateMultiplierChange();
                }
            }
            else
            {
                SetNextLevelRateMultiplier();
            }
        }

        private void MultiplyPower(double multiplier)
        {
            // Scales current and next power together so the upgrade preview stays in step; a
            // factor of exactly 1 is ignored and raises no event.
            if(multiplier != 1)
            {
                Power *= multiplier;
                _nextLevelPower *= multiplier;
                if (OnPowerMultiplierChange != null)
                {
                    OnPowerMultiplierChange();
                }
            }
        }

        private void MultiplyRate(float multiplier)
        {
            if(multiplier != 1)
            {
                // Rate, next rate and remaining time all scale by the same factor, so cycle
                // progress stays proportional.
                Rate *= multiplier;
                _nextLevelRate *= multiplier;
                NextGenerationTimeLeft *= multiplier;
                float oldRatePowerMultiplier = _ratePowerMultiplier;
                float oldNextLevelRatePowerMultiplier = _nextLevelRatePowerMultiplier;
                SetRatePowerMultiplier();
                // Power is rescaled by the change in compensation: with MaxRate 1 and ConstantRate
                // 1, Rate 0.5 becoming 0.25 moves the rate power multiplier from 2 to 4, and Power
                // doubles.
                Power *= _ratePowerMultiplier / oldRatePowerMultiplier;
                _nextLevelPower *= _nextLevelRatePowerMultiplier / oldNextLevelRatePowerMultiplier;
                if (OnRateMultiplierChange != null)
                {
                    OnRateMultiplierChange();
                }
            }
        }

        private void MultiplyUpgradeCost(float multiplier)
        {
            if (multiplier != 1)
            {
                // The cost is rounded up again after each scaling instead of being recomputed from
                // the equation.
                _upgradeCost = Math.Ceiling(_upgradeCost * multiplier);
                if (OnUpgradeCostMultiplierChange != null)
                {
                    OnUpgradeCostMultiplierChange();
                }
            }
        }

        /// <summary>
        /// Builds all derived values from scratch for the current _level, so a level loaded with
        /// SetData must be set before this call. Multipliers come first because the rate and power
        /// formulas read them. SetRate precedes SetPower because it sets the rate power multiplier.
        /// </summary>
        public void Initialize(int index)
        {
            _index = index;
            SetPowerMultiplier();
            SetRateMultiplier();
            SetNextLevelRateMultiplier();
            SetNextLevelPowerMultiplier();
            SetRate();
            SetPower();
            SetUpgradeCost();
            GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalPowerMultipliersChange;
            GeneratorsProgression.Instance.OnGlobalLevelRateMultipliersChange += GeneratorsProgression_OnGlobalRateMultipliersChange;
        }

        public void SetOfflineGenerations()
        {
            // Acts only on a bought generator whose timer has expired or overshot, as after
            // loading.
            if (_level > 0 && Rate > 0 && _nextGenerationTimeLeft <= 0)
            {
                // Below the auto-collect level at most one payout waits: the timer is zeroed and
                // one cycle's Power is stored for a manual Collect.
                if (_level < GeneratorsController.Instance.AutoCollectLevel)
                {
                    NextGenerationTimeLeft = 0;
                    Store();
                }
                else
                {
                    // For example, an overshoot of 7s with Rate 2 gives 4 generations and 1s left
                    // on the timer.
                    float cycle = Rate > GeneratorsController.Instance.MaxRate ? Rate : GeneratorsController.Instance.ConstantRate;
                    // A timer of exactly 0 still counts one generation and restarts a full cycle.
                    _offlineGenerations = Mathf.FloorToInt(-_nextGenerationTimeLeft / cycle) + 1;
                    NextGenerationTimeLeft = cycle - (-_nextGenerationTimeLeft % cycle);
                }
            }
        }

        public void SetData(GeneratorData data)
        {
            // Writes the fields directly, bypassing the Level setter, so no derived values or
            // events come from this call.
            _level = data.Level;
            // Time away is capped at MaxOfflineTime: 5 s left at save and 12 s away leaves -7 s,
            // which SetOfflineGenerations turns into payouts.
            _nextGenerationTimeLeft = data.NextActionTime -
                Mathf.Min(OfflineController.Instance.MaxOfflineTime, GlobalSingleton<PersistenceManager>.Instance.GetTimeSinceLastSave());
        }

        public uint GetMaxUpgradeLevels(double softCurrency)
        {
            // The equation result is truncated to a whole number of levels.
            return (uint)_model.MaxLevelsUpgradeEquation.Calc(_level, softCurrency);
        }

        public bool Upgrade()
        {
            // Compares the rounded balance with the rounded-up cost; on success the currency is
            // taken before the level rises, and the Level setter then rebuilds every derived
            // value.
            if(EconomyController.Instance.SoftCurrency >= UpgradeCost)
            {
                EconomyController.Instance.SubtractSoftCurrency(UpgradeCost);
                Level += NextUpgradeLevels;
                return true;
            }
            return false;
        }

        public void Store()
        {
            // Replaces rather than adds, so storing twice before a Collect still holds one cycle's
            // worth.
            _softCurrencyStored = Power;
            if(OnSoftCurrencyStore != null)
            {
                OnSoftCurrencyStore();
            }
        }

        public void Collect()
        {
            // The store is cleared before paying so GeneratorsController resumes the countdown; an
            // empty store pays nothing, since AddSoftCurrency ignores 0.
            double softCurrencyCollected = _softCurrencyStored;
            _softCurrencyStored = 0;
            EconomyController.Instance.AddSoftCurrency(softCurrencyCollected);
            if(OnSoftCurrencyCollect != null)
            {
                OnSoftCurrencyCollect(softCurrencyCollected);
            }
            // Adds one cycle to whatever time remains, writing the field directly, so
            // OnNextCollectTimeChange is not raised.
            float timeIncrement = Rate > GeneratorsController.Instance.MaxRate ? Rate : GeneratorsController.Instance.ConstantRate;
            _nextGenerationTimeLeft += timeIncrement;
        }

        public void Reset()
        {
            // Drops the global handlers and zeroes level and timer directly; the other cached
            // values keep their contents and no events fire.
            GeneratorsProgression.Instance.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalPowerMultipliersChange;
            GeneratorsProgression.Instance.OnGlobalLevelRateMultipliersChange -= GeneratorsProgression_OnGlobalRateMultipliersChange;
            _level = 0;
            _nextGenerationTimeLeft = 0;
        }

        public void ImprovePowerMultiplier(double multiplier)
        {
            // Updates both the stored multiplier used by later recomputations and the live values.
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
            // The inverse of the Improve call: dividing by 2 undoes an earlier improvement of 2.
            _powerMultiplier /= divider;
            MultiplyPower(1d / divider);
        }

        public void DecreaseRateMultiplier(float divider)
        {
            _rateMultiplier /= divider;
            MultiplyRate(1f / divider);
        }

        public void DecreaseUpgradeCostMultiplier(float divider)
        {
            _upgradeCostMultiplier /= divider;
            MultiplyUpgradeCost(1f / divider);
        }

        private void GeneratorsProgression_OnGlobalPowerMultipliersChange(float multiplier)
        {
            // Global milestone factors scale only the live values; the global multiplier itself
            // lives in GeneratorsProgression and enters later formulas from there.
            MultiplyPower(multiplier);
        }

        private void GeneratorsProgression_OnGlobalRateMultipliersChange(float multiplier)
        {
            MultiplyRate(multiplier);
        }

        private void ImproveGeneratorsProgression_OnGlobalPowerMultiplierChange(float multiplier)
        {
            MultiplyPower(multiplier);
        }
    }
}
