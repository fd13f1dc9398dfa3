/*
 * Tracks milestone multipliers that depend on the lowest level among all generators. PreInitialize
 * turns the per-level multiplier tables into equations, and the same equations serve as the global
 * ones. Generators read the per-level equations for their own rate and power, and call SetMinLevel
 * on each level change. When the minimum rises, the factors for every newly passed level are
 * multiplied into the global power and rate multipliers. They are then broadcast so each generator
 * rescales its live values.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    public class GeneratorsProgression : Singleton<GeneratorsProgression>
    {

        [Header("Generator Rate Multiplier Equation")]
        [SerializeField]
        private MultiplierDictionaryEquation.LevelMultiplierDictionary _rateLevelMultiplier;

        [Header("Generator Power Multiplier Equation")]
        [SerializeField]
        private MultiplierDictionaryEquation.LevelMultiplierDictionary _powerLevelMultiplier;


        private IEquation _rateMultiplierEquation;
        private IEquation _powerMultiplierEquation;
        private IEquation _globalRateMultiplierEquation;
        private IEquation _globalPowerMultiplierEquation;

        private uint _minLevel = 0;
        private float _globalPowerMultiplier = 1;
        private float _globalRateMultiplier = 1;

        public float GlobalPowerMultiplier => _globalPowerMultiplier;

        public float GlobalRateMultiplier => _globalRateMultiplier;

        public IEquation PowerMultiplierEquation => _powerMultiplierEquation;

        public IEquation RateMultiplierEquation => _rateMultiplierEquation;

        public MultiplierDictionaryEquation.LevelMultiplierDictionary RateLevelMultiplier => _rateLevelMultiplier;

        public MultiplierDictionaryEquation.LevelMultiplierDictionary PowerLevelMultiplier => _powerLevelMultiplier;


        public event System.Action<float> OnGlobalLevelPowerMultipliersChange;
        public event System.Action<float> OnGlobalLevelRateMultipliersChange;

        private void SetGlobalLevelPowerMultiplier(uint previousMinLevel)
        {
            float multiplier = 1;
            // Covers the levels after the previous minimum up to the new one: a minimum moving
            // from 9 to 11 multiplies eq(10) by eq(11). If the minimum fell, the loop runs zero
            // times and nothing changes.
            for (uint i = previousMinLevel + 1; i <= _minLevel; i++)
            {
                multiplier *= (float)_globalPowerMultiplierEquation.Calc(i);
            }
            // Only a real change is applied and broadcast; a product of 1 raises no event.
            if (multiplier != 1)
            {
                _globalPowerMultiplier *= multiplier;
                if (OnGlobalLevelPowerMultipliersChange != null)
                {
                    OnGlobalLevelPowerMultipliersChange(multiplier);
                }
            }
        }

        private void SetGlobalLevelRateMultiplier(uint previousMinLevel)
        {
            float multiplier = 1;
            for (uint i = previousMinLevel + 1; i <= _minLevel; i++)
            {
                multiplier *= (float)_globalRateMultiplierEquation.Calc(i);
            }
            if (multiplier != 1)
            {
                _globalRateMultiplier *= multiplier;
                if (OnGlobalLevelRateMultipliersChange != null)
                {
                    OnGlobalLevelRateMultipliersChange(multiplier);
                }
            }
        }

        private void SetMinLevelValues(uint previousMinLevel)
        {
            SetGlobalLevelPowerMultiplier(previousMinLevel);
            SetGlobalLevelRateMultiplier(previousMinLevel);
        }

        private void SetEquations()
        {
            _rateMultiplierEquation = new MultiplierDictionaryEquation(_rateLevelMultiplier);
            _powerMultiplierEquation = new MultiplierDictionaryEquation(_powerLevelMultiplier);
            // The global equations are the same instances as the per-level ones, so one table
            // drives both.
            _globalRateMultiplierEquation = _rateMultiplierEquation;
            _globalPowerMultiplierEquation = _powerMultiplierEquation;
        }

        public void PreInitialize()
        {
            SetEquations();
        }

        private uint GetCurrentMinLevel()
        {
            // uint.MaxValue marks that no generator was seen; with no generators the result is 0.
            uint minLevel = uint.MaxValue;
            for (int i = 0; i < GeneratorsController.Instance.Generators.Length; i++)
            {
                if (GeneratorsController.Instance.Generators[i].Level < minLevel)
                {
                    minLevel = GeneratorsController.Instance.Generators[i].Level;
                }
            }
            return minLevel == uint.MaxValue ? 0 : minLevel;
        }

        /// <summary>
        /// Reads GeneratorsController.Generators, so that array must already be built; the minimum
        /// is set without SetMinLevelValues, so no events fire.
        /// </summary>
        public void Initialize()
        {
            _globalPowerMultiplier = GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Generators.GlobalPowerMultiplier;
            _globalRateMultiplier = GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Generators.GlobalRateMultiplier;
            // The saved multipliers already include milestones up to the current minimum level.
            _minLevel = GetCurrentMinLevel();
        }

        public void Reset()
        {
            // Returns to neutral multipliers and minimum 0, so the next SetMinLevel applies
            // milestones again from level 1 up.
            _globalPowerMultiplier = 1;
            _globalRateMultiplier = 1;
            _minLevel = 0;
        }

        public void SetMinLevel()
        {
            uint minLevel = GetCurrentMinLevel();
            if (minLevel != _minLevel)
            {
                uint previousMinLevel = _minLevel;
                // _minLevel is updated before the events fire, so handlers that read it see the
                // new minimum.
                _minLevel = minLevel;
                SetMinLevelValues(previousMinLevel);
            }
        }
    }
}
