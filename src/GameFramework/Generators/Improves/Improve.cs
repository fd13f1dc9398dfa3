/*
 * One purchasable improvement, identified by its position in an endless global sequence. The
 * sequence repeats in rounds of generator count plus one. In each round the first slots target one
 * generator each, and the last slot has no target and boosts all generators. The constructor
 * derives the round, slot, multiplier, cost and target from the index; Apply only raises an event.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    [Serializable]
    public class Improve
    {
        public event Action<int> OnImprovementApplied;

        private int _globalIndex;
        private int _level;
        private int _localIndex;
        private float _powerMultipier;
        private double _purchaseCost;
        private Generator _target;

        public Improve(ImproveGeneratorsModule context, int globalIndex)
        {
            _globalIndex = globalIndex;

            // With 3 generators there are 4 improvements per round. Index 9 is round 2, slot 1,
            // and targets generator 1. Index 7 is round 1, slot 3, and has no target. The integer
            // division already floors.
            var improvementsPerLevel = context.Generators.Controller.Generators.Length + 1;

            // LEVEL: Which rotation of the global list improve is.
            _level = Mathf.FloorToInt(_globalIndex / improvementsPerLevel);

            // LOCAL INDEX: A value from 0 to the length of the generators, also representing all multipliers (-1) to the generators.
            _localIndex = _globalIndex % improvementsPerLevel;
            
            // The multiplier depends only on the round, so all slots in a round share it. The cost
            // depends on the global index.
            _powerMultipier = (float)context.Progression.PowerMultiplierEquation.Calc(_level);
            _purchaseCost = context.Progression.PurchaseCostEquation.Calc(globalIndex);
            _target = _localIndex < context.Generators.Controller.Generators.Length ? context.Generators.Controller.Generators[_localIndex] : null;
        }

        public int GlobalIndex => _globalIndex;
        public int Level => _level;
        public int LocalIndex => _localIndex;
        public float PowerMultipier => _powerMultipier;
        public double PurchaseCost => _purchaseCost;
        public Generator Target => _target;

        /// <summary>
        /// Raised before the progression shifts its list, and passes the slot the improvement
        /// occupied.
        /// </summary>
        public void Apply(int listIndex)
        {
            OnImprovementApplied?.Invoke(listIndex);
        }
    }
}
