/*
 * Computes base × √(input ÷ divisor); for example, base 2, divisor 100 and input 400 give 2 × √4 =
 * 4.
 */
using System;

namespace com.RalleVel.GameFramework
{
    public class ResetMultiplierEquation : IEquation
    {
        private float _baseValue;
        private float _divisorValue;

        public ResetMultiplierEquation(float baseValue, float divisorValue) 
        {
            _baseValue = baseValue;
            _divisorValue = divisorValue;
        }

        public double Calc(params double[] vars)
        {
            return _baseValue * Math.Sqrt(vars[0] / _divisorValue);
        }
    }
}
