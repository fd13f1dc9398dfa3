using System;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// The inverse of GeneratorCostEquation with the same parameters.
    /// </summary>
    public class GeneratorMaxUpgradeEquation : IEquation
    {
        [SerializeField] private double _startingCost;
        [SerializeField] private float _factor;

        public GeneratorMaxUpgradeEquation()
        {
        }

        public GeneratorMaxUpgradeEquation(double startingCost, float factor)
        {
            _startingCost = startingCost;
            _factor = factor;
        }

        /// <summary>
        /// The most levels that currency vars[1] can buy from level vars[0]; 0 when it cannot buy
        /// one.
        /// </summary>
        public double Calc(params double[] vars)
        {
            double level = vars[0];
            double currency = vars[1];

            if (_startingCost <= 0 || currency <= 0)
                return 0;

            double levels;

            if (_factor == 1)
                levels = Math.Floor(currency / _startingCost);
            else
                levels = Math.Floor(Math.Log(currency * (_factor - 1) / (_startingCost * Math.Pow(_factor, level)) + 1, _factor));

            if (double.IsNaN(levels) || levels < 0)
                levels = 0;

            levels = Math.Min(levels, uint.MaxValue);

            // Corrects rounding at the edges, so the result is exactly the largest affordable count.
            if (levels < uint.MaxValue && GeneratorCostEquation.GetCost(_startingCost, _factor, level, levels + 1) <= currency)
                levels++;

            for (int i = 0; i < 2 && levels > 0 && GeneratorCostEquation.GetCost(_startingCost, _factor, level, levels) > currency; i++)
                levels--;

            return levels;
        }
    }
}
