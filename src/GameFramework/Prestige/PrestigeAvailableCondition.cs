/*
 * Serializable condition holding the prestige-available state to match; it builds a controller
 * that compares that state with the live one, and its progress-based overload throws because it
 * has no numeric progress.
 */
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Prestige
{
    [Serializable]
    public class PrestigeAvailableCondition : ICondition
    {
        [SerializeField] private bool _prestigeAvailable;

        public PrestigeAvailableCondition()
        {
        }

        public bool PrestigeAvailable => _prestigeAvailable;

        public IConditionController GetController(ModulesManager gameManager)
        {
            return new PrestigeAvailableConditionController(this, gameManager);
        }

        public IConditionController GetController(ModulesManager gameManager, double progress, double completeValue)
        {
            throw new NotImplementedException("This condition does not use progress");
        }
    }
}
