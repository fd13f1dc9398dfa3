/*
 * Serializable mission condition that counts tap event plays, holding the plays-needed equation
 * and an optional tap event index. GetController picks the controller: an index below zero,
 * including the default -1, yields one that counts plays of any tap event, while zero or above
 * yields one that counts only the event at that index.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    public class TapEventPlayCondition : ICondition
    {
        [SerializeField]
        private IEquation _playsNeededEquation;

        [SerializeField]
        [HorizontalGroup("TapEventsList")]
        [ValueDropdown("TapEventsList")]
        private int _tapEventIndex = -1;

        public IEquation PlaysNeededEquation
        {
            get
            {
                return _playsNeededEquation;
            }
        }

        public int TapEventIndex
        {
            get
            {
                return _tapEventIndex;
            }
        }

        public IConditionController GetController(ModulesManager gameManager)
        {
            if (_tapEventIndex < 0)
            {
                return new AllTapEventsPlayConditionController(this, gameManager);
            }

            return new TapEventPlayConditionController(this, gameManager);
        }

        /// <summary>
        /// Overload for restoring saved state: the given target and progress go straight to the
        /// controller instead of recomputing the equation.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            if (_tapEventIndex < 0)
            {
                return new AllTapEventsPlayConditionController(this, gameManager, completeValue, progress);
            }

            return new TapEventPlayConditionController(this, gameManager, completeValue, progress);
        }
    }
}
