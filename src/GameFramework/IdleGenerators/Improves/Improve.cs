/*
 * Describes one improvement entirely from its global index. The index is split into a level and a
 * local slot using the generator count plus one. A slot below the count targets that generator;
 * the extra last slot has no target. The power multiplier comes from the level, and the cost comes
 * from the global index. Apply only raises OnImprovementApplied with the improvement's position in
 * the list.
 */
using System;

using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators.Improves
{
    [Serializable]
    public class Improve
    {
        public event Action<int> OnImprovementApplied;

        public int GlobalIndex { get { return _globalIndex; } }
        public int Level { get { return _level; } }
        public int LocalIndex { get { return _localIndex; } }
        public float PowerMultipier { get { return _powerMultipier; } }
        public double PurchaseCost { get { return _purchaseCost; } }
        public Generator Target { get { return _target; } }

        private int _globalIndex;
        private int _level;
        private int _localIndex;
        private float _powerMultipier;
        private double _purchaseCost;
        private Generator _target;

        public Improve(int globalIndex)
        {
            _globalIndex = globalIndex;
            int totalCount = GeneratorsController.Instance.Generators.Length + 1;
            // Example: with 4 generators, totalCount is 5. Global index 12 gives level 2 and local
            // index 2, targeting Generators[2]. Global index 14 gives local index 4 and a null
            // target.
            _level = Mathf.FloorToInt(_globalIndex / totalCount);
            _localIndex = _globalIndex % (totalCount);
            _powerMultipier = (float)ImproveGeneratorsProgression.Instance.PowerMultiplierEquation.Calc(_level);
            _purchaseCost = ImproveGeneratorsProgression.Instance.PurchaseCostEquation.Calc(globalIndex);
            _target = _localIndex < GeneratorsController.Instance.Generators.Length ? GeneratorsController.Instance.Generators[_localIndex] : null;
        }
        public void Apply(int listIndex)
        {
            if (OnImprovementApplied != null)
            {
                OnImprovementApplied.Invoke(listIndex);
            }
        }
    }
}
