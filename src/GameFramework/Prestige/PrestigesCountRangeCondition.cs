/*
 * Serializable condition that is met while the prestige count lies between a minimum and a
 * maximum; a maximum below the minimum leaves the range open above. It only builds a plain
 * controller, and its progress overload throws.
 */
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Prestige
{
    [Serializable]
    public class PrestigesCountRangeCondition : ICondition
    {
        [SerializeField] private double _minPrestiges = 0.0;
        /// <summary>
        /// With both defaults at 0, only a count of exactly 0 is in range.
        /// </summary>
        [SerializeField] private double _maxPrestiges = 0.0;

        public PrestigesCountRangeCondition()
        {
        }

        public double MinPrestiges => _minPrestiges;

        public double MaxPrestiges => _maxPrestiges;

        public IConditionController GetController(ModulesManager gameManager)
        {
            return new PrestigesCountRangeConditionController(this, gameManager);
        }

        public IConditionController GetController(ModulesManager gameManager, double progress, double completeValue)
        {
            throw new NotImplementedException("This condition does not use progress");
        }
    }
}
