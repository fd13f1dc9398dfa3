/*
 * Serializable condition that holds an equation for income per second and a flag for discarding
 * the temporary boost. Both GetController overloads build an IncomePerSecondConditionController
 * for this condition and the given ModulesManager.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class IncomePerSecondCondition : ICondition
    {
        #region Inspector

        [SerializeField]
        IEquation _incomePerSecondEquation;

        [SerializeField]
        bool _discardTemporaryBoost;

        #endregion
        #region Public Properties

        public IEquation IncomePerSecondEquation
        {
            get { return _incomePerSecondEquation; }
        }

        public bool DiscardTemporaryBoost
        {
            get { return _discardTemporaryBoost; }
        }

        #endregion
        #region Public Methods

        public IConditionController GetController(ModulesManager gameManager)
        {
            return new IncomePerSecondConditionController(this, gameManager);
        }

        /// <summary>
        /// Passes completeValue and progress to the new controller as they are, unlike the overload
        /// above.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            return new IncomePerSecondConditionController(this, gameManager, completeValue, progress);
        }
        #endregion
    }
}
