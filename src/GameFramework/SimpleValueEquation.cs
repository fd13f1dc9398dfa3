/*
 * Gives a constant equation: every Calc returns the value set by the constructor or the serialized
 * field, and the parameterless constructor leaves it at 0.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class SimpleValueEquation : IEquation
    {
        [SerializeField] private double _value;

        public SimpleValueEquation()
        {
        }

        public SimpleValueEquation(double value)
        {
            _value = value;
        }

        /// <summary>
        /// The stored value, whatever the arguments.
        /// </summary>
        public double Calc(params double[] vars)
        {
            return _value;
        }
    }
}
