using System;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class ListEquation : IEquation
    {
        [SerializeField] private double[] _list = new double[0];

        public double[] List { get { return _list; } }

        public ListEquation()
        {
        }

        public ListEquation(double[] list)
        {
            _list = list;
        }

        /// <summary>
        /// The entry at index vars[0], clamped to the list, so an index past the end gives the last
        /// entry. An empty list gives 0.
        /// </summary>
        public double Calc(params double[] vars)
        {
            if (_list == null || _list.Length == 0)
                return 0;

            int index = (int)Math.Max(0, Math.Min(vars[0], _list.Length - 1));
            return _list[index];
        }
    }
}
