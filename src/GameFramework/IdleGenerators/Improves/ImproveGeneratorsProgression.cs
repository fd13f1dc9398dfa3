/*
 * Holds the fixed-size window of offered improvements along with their power and cost equations.
 * PreInitialize must run before Initialize, because the Improve constructor reads these equations.
 * Initialize fills the window from saved indexes, or with indexes 0 to size−1 on a new game.
 * Buying an improvement shifts the later entries left and appends one whose index is one past the
 * previous last entry. Applying an improvement multiplies the power of its target generator, or of
 * every generator when it has no target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators.Improves
{
    public class ImproveGeneratorsProgression : Singleton<ImproveGeneratorsProgression>
    {
        public static event Action<Improve, Improve> OnImprovementApplied;

        public Improve[] CurrentImprovements { get { return _currentImprovements; } }
        public uint ImprovementsListSize { get { return _improvementsListSize; } }
        public IEquation PowerMultiplierEquation { get { return _powerMultiplierEquation; } }
        public IEquation PurchaseCostEquation { get { return _purchaseCostEquation; } }

        [SerializeField]
        private uint _improvementsListSize = 11;

        [Header("Power Multiplier Equation")]
        [SerializeField]
        private float _powerMultiplier;

        [Header("Improvement Purchase Cost Equation")]
        [SerializeField]
        private double[] _upgradeCost;
        [SerializeField]
        private double _baseValueUpgradeCostEquation;
        [SerializeField]
        private float _levelMultiplierUpgradeCostEquation;

        private IEquation _powerMultiplierEquation;
        private IEquation _purchaseCostEquation;
        private Improve[] _currentImprovements;

        private void SetImprovements()
        {
            _currentImprovements = new Improve[_improvementsListSize];

            ImproveGeneratorsSaveData savedData = PersistenceManager.Instance.Get<IdleGameSaveData_v1>().Improvements;
            // No saved indexes means a new game. Otherwise the saved array is read up to
            // _improvementsListSize entries, so it must contain at least that many.
            if (savedData.CurrentGlobalIndexes == null)
            {
                for (int i = 0; i < _currentImprovements.Length; i++)
                {
                    _currentImprovements[i] = new Improve(i);
                }
            }
            else
            {
                for (int i = 0; i < _currentImprovements.Length; i++)
                {
                    _currentImprovements[i] = new Improve(savedData.CurrentGlobalIndexes[i]);
                }
            }
        }

        private void SetEquations()
        {
            SortedList<int, IEquation> truncatedData = new SortedList<int, IEquation>();

            // The keys 0 and _upgradeCost.Length pair each cost equation with a starting index
            // inside MultipleEquation.
            truncatedData.Add(0, new ListEquation(_upgradeCost));
            truncatedData.Add(_upgradeCost.Length, new GeneratorCostEquation(_baseValueUpgradeCostEquation, _levelMultiplierUpgradeCostEquation));

            // Every level gets its power multiplier from this one configured value.
            _powerMultiplierEquation = new SimpleValueEquation(_powerMultiplier);
            _purchaseCostEquation = new MultipleEquation(truncatedData);
        }

        public void PreInitialize()
        {
            SetEquations();
        }

        public void Initialize()
        {
            SetImprovements();
        }

        public void Reset()
        {
            // With the window dropped, ImproveGeneratorsSaveData.FillData saves null, so the next
            // Initialize starts again from index 0.
            _currentImprovements = null;
        }

        public void ApplyImprovement(Improve improve)
        {
            if (improve.Target != null)
            {
                improve.Target.ImprovePowerMultiplier(improve.PowerMultipier);
            }
            else
            {
                // A multiplier of exactly 1 would change nothing, so the loop over all generators
                // is skipped.
                if (improve.PowerMultipier != 1f)
                {
                    for (int i = 0; i < GeneratorsController.Instance.Generators.Length; i++)
                    {
                        GeneratorsController.Instance.Generators[i].ImprovePowerMultiplier(improve.PowerMultipier);
                    }
                }
            }
        }

        public void ApplyImprovement(Improve improve, int listIndex)
        {
            ApplyImprovement(improve);

            improve.Apply(listIndex);

            // Example: with window 3, 5, 6, buying 5 (listIndex 1) shifts it to 3, 6, 6. The last
            // slot is then replaced with 7, giving 3, 6, 7.
            int targetIndex = _currentImprovements.Length - 1;
            for (int i = listIndex; i < targetIndex; i++)
            {
                _currentImprovements[i] = _currentImprovements[i + 1];
            }

            // After the shift, the last slot still holds the old last entry, so the new index is
            // one past it.
            _currentImprovements[targetIndex] = new Improve(_currentImprovements[targetIndex].GlobalIndex + 1);

            if (OnImprovementApplied != null)
            {
                // Listeners receive both the bought improvement and the newly offered one.
                OnImprovementApplied.Invoke(improve, _currentImprovements[targetIndex]);
            }
        }

        public Improve GetImprovement(int globalIndex, out int listIndex)
        {
            for (int i = 0; i < _currentImprovements.Length; i++)
            {
                if(_currentImprovements[i].GlobalIndex == globalIndex)
                {
                    listIndex = i;
                    return _currentImprovements[i];
                }
            }

            // An index that is not currently offered yields null and a list index of -1.
            listIndex = -1;
            return null;
        }
    }
}
