using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// A piecewise equation: each entry's equation applies from its key up to the next key.
    /// </summary>
    public class MultipleEquation : IEquation
    {
        [SerializeField] private SortedList<int, IEquation> _equations = new SortedList<int, IEquation>();

        public MultipleEquation()
        {
        }

        public MultipleEquation(SortedList<int, IEquation> equations)
        {
            _equations = equations;
        }

        /// <summary>
        /// Uses the entry with the greatest key not above vars[0] (the first entry below all
        /// keys), and passes it vars[0] minus that key, so every segment counts from 0. Empty
        /// gives 0.
        /// </summary>
        public double Calc(params double[] vars)
        {
            if (_equations == null || _equations.Count == 0)
                return 0;

            if (vars.Length == 0)
                return _equations.Values[0].Calc(vars);

            int index = 0;

            for (int i = 1; i < _equations.Count; i++)
            {
                if (_equations.Keys[i] <= vars[0])
                    index = i;
            }

            double[] segmentVars = (double[])vars.Clone();
            segmentVars[0] = vars[0] - _equations.Keys[index];

            return _equations.Values[index].Calc(segmentVars);
        }
    }
}
