/*
 * Serializable mission condition that counts taps made inside tap events, holding the taps-needed
 * equation and an optional tap event index. With the default index -1 or any negative value,
 * GetController returns a controller summing taps from every tap event; with zero or above, it
 * returns one summing taps only for the event at that index.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    public class TapEventTapsCondition : ICondition
    {
        [SerializeField]
        private IEquation _tapsNeededEquation;

        [SerializeField]
        [HorizontalGroup("TapEventsList")]
        [ValueDropdown("TapEventsList")]
        private int _tapEventIndex = -1;

        public IEquation TapsNeededEquation
        {
            get
            {
                return _tapsNeededEquation;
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
                return new AllTapEventsTapsConditionController(this, gameManager);
            }

            return new TapEventsTapsConditionController(this, gameManager);
        }

        /// <summary>
        /// Restore overload: it passes the saved target and progress through unchanged rather than
        /// evaluating the equation.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            if (_tapEventIndex < 0)
            {
                return new AllTapEventsTapsConditionController(this, gameManager, completeValue, progress);
            }

            return new TapEventsTapsConditionController(this, gameManager, completeValue, progress);
        }
    }
}
