/*
 * Tracks the lowest level among all generators and turns each new minimum into global power and
 * rate multipliers. SetMinLevel scans the generators. When the minimum changes, the product of
 * each equation over the levels crossed is multiplied into the running global value. An event then
 * carries just that step's factor. Reboot puts the globals and the minimum back to their start
 * values.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace com.RalleVel.GameFramework.Generators
{
    public class GeneratorsProgression : SerializedBetterBehaviour
    {
        public event Action<float> OnGlobalLevelPowerMultipliersChange;
        public event Action<float> OnGlobalLevelRateMultipliersChange;

        [SerializeField] private IEquation _rateMultiplierEquation;
        [SerializeField] private IEquation _powerMultiplierEquation;

        private GeneratorsModule _context;
        private uint _minLevel = 0;
        private float _globalPowerMultiplier = 1;
        private float _globalRateMultiplier = 1;

        public float GlobalPowerMultiplier => _globalPowerMultiplier;
        public float GlobalRateMultiplier => _globalRateMultiplier;
        public IEquation PowerMultiplierEquation => _powerMultiplierEquation;
        public IEquation RateMultiplierEquation => _rateMultiplierEquation;

        /// <summary>
        /// Multiplies the equation values for levels previousMinLevel+1 through _minLevel. For
        /// example, moving from 2 to 4 takes Calc(3)*Calc(4). If the minimum went down, the loop
        /// runs zero times and nothing changes.
        /// </summary>
        private void SetGlobalLevelPowerMultiplier(uint previousMinLevel)
        {
            var finalMultiplier = 1f;

            for (uint i = previousMinLevel + 1; i <= _minLevel; i++)
            {
                finalMultiplier *= (float) _powerMultiplierEquation.Calc(i);
            }

            // Listeners get only this step's factor, not the running total. Nothing is raised when
            // the product is exactly 1.
            if (finalMultiplier != 1)
            {
                _globalPowerMultiplier *= finalMultiplier;
                OnGlobalLevelPowerMultipliersChange?.Invoke(finalMultiplier);
            }
        }

        /// <summary>
        /// Same scheme as the power multiplier, using the rate equation and its own event.
        /// </summary>
        private void SetGlobalLevelRateMultiplier(uint previousMinLevel)
        {
            var finalMultiplier = 1f;

            for (uint i = previousMinLevel + 1; i <= _minLevel; i++)
            {
                finalMultiplier *= (float)_rateMultiplierEquation.Calc(i);
            }

            if (finalMultiplier != 1)
            {
                _globalRateMultiplier *= finalMultiplier;
                OnGlobalLevelRateMultipliersChange?.Invoke(finalMultiplier);
            }
        }

        private void SetMinLevelValues(uint previousMinLevel)
        {
            SetGlobalLevelPowerMultiplier(previousMinLevel);
            SetGlobalLevelRateMultiplier(previousMinLevel);
        }

        public void Setup(GeneratorsModule context)
        {
            _context = context;

            // While _minLevel is still 0 (after construction or Reboot), both loops are empty, so
            // Setup changes no multiplier.
            SetGlobalLevelPowerMultiplier(0);
            SetGlobalLevelRateMultiplier(0);
        }

        public void Reboot()
        {
            _globalPowerMultiplier = 1;
            _globalRateMultiplier = 1;
            _minLevel = 0;
        }

        public void SetMinLevel()
        {
            // Starts at the largest uint so any generator's level lowers it. With no generators it
            // stays there and falls back to 0 below.
            uint newMinLevel = uint.MaxValue;

            for (int i = 0; i < _context.Controller.Generators.Length; i++)
            {
                if (_context.Controller.Generators[i].Level < newMinLevel)
                    newMinLevel = _context.Controller.Generators[i].Level;
            }

            if (newMinLevel == uint.MaxValue)
                newMinLevel = 0;

            // Only a real change applies factors, so repeated calls at the same minimum do
            // nothing.
            if (newMinLevel != _minLevel)
            {
                uint lastMinLevel = _minLevel;
                _minLevel = newMinLevel;
                SetMinLevelValues(lastMinLevel);
            }
        }
    }
}
