/*
 * Computes a generator's income as its level (the first argument, truncated to an unsigned
 * integer) times the base income, rounded down.
 */
using System;

namespace com.RalleVel.GameFramework
{
    public class GeneratorPowerEquation : IEquation
    {
        private double _baseIncome;

        public GeneratorPowerEquation(double baseValue)
        {
            _baseIncome = baseValue;
        }

        public double Calc(params double[] vars)
        {
            uint level = (uint)vars[0];
            return Math.Floor(level * _baseIncome);
        }
    }
}
