/*
 * Looks up the multiplier for a level in an inspector-serializable dictionary and returns 1 for
 * any level without an entry.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class MultiplierDictionaryEquation : IEquation
    {
        [System.Serializable]
        public class LevelMultiplierPair : SerializableKeyValuePair<int, float> { }

        [System.Serializable]
        public class LevelMultiplierDictionary : SerializableDictionary<int, float, LevelMultiplierPair> { }

        private LevelMultiplierDictionary _levelMultipliers;

        public MultiplierDictionaryEquation(LevelMultiplierDictionary levelMultipliers)
        {
            _levelMultipliers = levelMultipliers;
        }

        public double Calc(params double[] vars)
        {
            // The level is truncated toward zero, so 2.9 looks up key 2.
            int level = (int)vars[0];
            if (!_levelMultipliers.ContainsKey(level))
                return 1f;
            return _levelMultipliers[level];
        }
    }
}
