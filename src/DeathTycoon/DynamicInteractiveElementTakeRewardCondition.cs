/*
 * Serializable data for a mission goal of collecting element rewards. It holds the equation for
 * how many collections are needed and creates a controller, either fresh or restored from a saved
 * target and progress.
 */
using System;
using UnityEngine;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    public class DynamicInteractiveElementTakeRewardCondition : ICondition
    {
        [SerializeField] private IEquation _touchesNeededEquation;

        public IEquation TouchesNeededEquation => _touchesNeededEquation;

        public IConditionController GetController(ModulesManager gameManager)
        {
            return new DynamicInteractiveElementTakeRewardConditionController(this, gameManager);
        }

        /// <summary>
        /// Restores the saved target and progress instead of recomputing the equation.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            return new DynamicInteractiveElementTakeRewardConditionController(this, gameManager, completeValue, progress);
        }
    }
}
