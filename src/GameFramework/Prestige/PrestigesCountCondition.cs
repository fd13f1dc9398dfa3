/*
 * Serializable condition asking for a number of prestiges worked out by an equation; it builds a
 * controller either fresh or restored with a saved target and progress.
 */
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Prestige
{
    [Serializable]
    public class PrestigesCountCondition : ICondition
    {
        [SerializeField] private IEquation _prestigesNeededEquation;

        public PrestigesCountCondition()
        {
        }

        public IEquation PrestigesNeededEquation => _prestigesNeededEquation;

        public IConditionController GetController(ModulesManager gameManager)
        {
            return new PrestigesCountConditionController(this, gameManager);
        }

        /// <summary>
        /// Arguments are received as completeValue then progress and passed on in that order.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            return new PrestigesCountConditionController(this, gameManager, completeValue, progress);
        }
    }
}
