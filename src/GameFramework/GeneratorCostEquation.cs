using System;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// Geometric cost: level n costs startingCost * factor^n.
    /// </summary>
    public class GeneratorCostEquation : IEquation
    {
        [SerializeField] private double _startingCost;
        [SerializeField] private float _factor;

        public GeneratorCostEquation()
        {
        }

        public GeneratorCostEquation(double startingCost, float factor)
        {
            _startingCost = startingCost;
            _factor = factor;
        }

        /// <summary>
        /// Cost of buying vars[1] levels (1 when not given) from level vars[0]. For example,
        /// starting cost 10 and factor 2 give 10 for level 0, 20 for level 1 and 60 for 2 levels
        /// from level 1.
        /// </summary>
        public double Calc(params double[] vars)
        {
            double level = vars[0];
            double levels = vars.Length > 1 ? vars[1] : 1;

            return GetCost(_startingCost, _factor, level, levels);
        }

        public static double GetCost(double startingCost, double factor, double level, double levels)
        {
            if (levels <= 0)
                return 0;

            if (factor == 1)
                return startingCost * levels;

            return startingCost * Math.Pow(factor, level) * (Math.Pow(factor, levels) - 1) / (factor - 1);
        }
    }
}
