/*
 * Inspector-configured composite condition holding child conditions and how many of them must
 * pass; its controller counts passing children against that number.
 */
using System;
using com.RalleVel.GameFramework;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class MultipleConditions : ICondition
    {
        [OnValueChanged("ValidateConditionsRequired", false)]
        [SerializeField]
        private ICondition[] _conditions;
        [OnValueChanged("ValidateConditionsRequired", false)]
        [HorizontalGroup("ConditionsRequired")]
        [SerializeField]
        private int _conditionsRequired;


        public MultipleConditions()
        {
        }

        public ICondition[] Conditions
        {
            get { return _conditions; }
        }

        public int ConditionsRequired
        {
            get { return _conditionsRequired; }
        }

        /// <summary>
        /// Each call builds a fresh controller, which in turn creates one controller per child
        /// condition, so disposing it releases all of those.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager)
        {
            return new MultipleConditionsController(this, gameManager);
        }

        /// <summary>
        /// The progress-based overload is not supported and always throws.
        /// </summary>
        public IConditionController GetController(ModulesManager context, double completeValue, double progress)
        {
            throw new NotImplementedException("This condition does not use progress");
        }
    }
}
