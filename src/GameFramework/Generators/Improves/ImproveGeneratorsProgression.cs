/*
 * Holds the fixed-size window of improvements offered for sale and applies improvements to
 * generators. The window is built from saved global indexes, or from 0 upward on a fresh start.
 * Buying an entry removes it, shifts the later entries down and appends the index after the last
 * one. OnImprovementApplied then fires with the bought entry and the new entry, which the mission
 * conditions count.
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
    public class ImproveGeneratorsProgression : SerializedBetterBehaviour
    {
        public event Action<Improve, Improve> OnImprovementApplied;

        [SerializeField] private IEquation _powerMultiplierEquation;
        [SerializeField] private IEquation _purchaseCostEquation;

        private ImproveGeneratorsModule _context;
        private Improve[] _currentImprovements;
        /// <summary>
        /// Size of the offered window, and the number of saved indexes expected on load.
        /// </summary>
        [SerializeField] uint _improvementsListSize = 11;

        public Improve[] CurrentImprovements => _currentImprovements;
        public uint ImprovementsListSize => _improvementsListSize;
        public IEquation PowerMultiplierEquation => _powerMultiplierEquation;
        public IEquation PurchaseCostEquation => _purchaseCostEquation;
        
        private void SetImprovements()
        {
            var saveData = _context.Persistence.Data;
            
            _currentImprovements = new Improve[_improvementsListSize];

            // No saved list means a fresh start with indexes 0 to size-1. A saved list is read by
            // position, so it must hold at least _improvementsListSize entries.
            if (saveData.CurrentGlobalIndexes == null)
            {
                for (int i = 0; i < _currentImprovements.Length; i++)
                {
                    _currentImprovements[i] = new Improve(_context, i);
                }
            }
            else
            {
                for (int i = 0; i < _currentImprovements.Length; i++)
                {
                    _currentImprovements[i] = new Improve(_context, saveData.CurrentGlobalIndexes[i]);
                }
            }
        }

        public void Setup(ImproveGeneratorsModule context)
        {
            _context = context;
            SetImprovements();
        }

        public void Reboot()
        {
            _currentImprovements = null;
        }
        
        /// <summary>
        /// Applies the effect only, with no list change and no event. The controller calls it
        /// directly when replaying bought improvements at startup.
        /// </summary>
        public void ApplyImprovement(Improve improve)
        {
            // Power multiplier.
            if (improve.Target == null)
            {
                // Check if power multiplier is different from 1F. If 1F no need to do anything.
                if (improve.PowerMultipier != 1)
                {
                    // An untargeted entry boosts every generator by the round's multiplier.
                    for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
                    {
                        _context.Generators.Controller.Generators[i].ImprovePowerMultiplier(improve.PowerMultipier);
                    }
                }
            }// Generator power.
            else
            {
                improve.Target.ImprovePowerMultiplier(improve.PowerMultipier);
            }
        }

        /// <summary>
        /// Applies the effect, then removes the entry from the window. For example, with a list of
        /// 4,5,6 (size 3), buying 5 at slot 1 gives 4,6,7.
        /// </summary>
        public void ApplyImprovement(Improve improve, int listIndex)
        {
            ApplyImprovement(improve);
            
            improve.Apply(listIndex);
            
            // The new last index comes from the old last entry, which the shift leaves in place.
            var lastIndex = _currentImprovements.Length - 1;

            for (int i = listIndex; i < lastIndex; i++)
            {
                _currentImprovements[i] = _currentImprovements[i + 1];
            }

            _currentImprovements[lastIndex] = new Improve(_context, _currentImprovements[lastIndex].GlobalIndex + 1);

            OnImprovementApplied?.Invoke(improve, _currentImprovements[lastIndex]);
        }
        
        /// <summary>
        /// Linear search. It returns null and a listIndex of -1 when the index is not offered.
        /// </summary>
        public Improve GetImprovement(int globalIndex, out int listIndex)
        {
            for (int i = 0; i < _currentImprovements.Length; i++)
            {
                if (_currentImprovements[i].GlobalIndex == globalIndex)
                {
                    listIndex = i;
                    return _currentImprovements[i];
                }
            }

            listIndex = -1;
            return null;
        }
    }
}
