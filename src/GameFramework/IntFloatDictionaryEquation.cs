using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class IntFloatDictionaryEquation : IEquation
    {
        [SerializeField] private Dictionary<int, float> _intFloatDictionary = new Dictionary<int, float>();

        private SortedList<int, float> _sortedEntries;

        public IntFloatDictionaryEquation()
        {
        }

        /// <summary>
        /// The entries in ascending key order, since callers look for the first key above a level.
        /// </summary>
        public SortedList<int, float> IntFloatDictionary
        {
            get
            {
                if (_sortedEntries == null)
                    _sortedEntries = new SortedList<int, float>(_intFloatDictionary);

                return _sortedEntries;
            }
        }

        /// <summary>
        /// The value for level vars[0], or a neutral 1 for a level without an entry.
        /// </summary>
        public double Calc(params double[] vars)
        {
            float value;

            if (_intFloatDictionary.TryGetValue((int)vars[0], out value))
                return value;

            return 1;
        }
    }
}
