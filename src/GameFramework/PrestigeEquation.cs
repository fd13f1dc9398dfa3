/*
 * Returns base multiplier × sqrt(first argument / divisor), reading only vars[0]; base 2, divisor
 * 100 and input 400 give 4.
 */
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class PrestigeEquation : IEquation
    {
        [SerializeField] private float _baseMultiplier;
        [SerializeField] private float _divisorValue;

        public PrestigeEquation()
        {
        }

        public double Calc(params double[] vars)
        {
            return _baseMultiplier * Math.Sqrt(vars[0] / _divisorValue);
        }
    }
}
