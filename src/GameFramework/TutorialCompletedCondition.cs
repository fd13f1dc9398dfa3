/*
 * Inspector-configured condition that names a tutorial module and holds a completed flag;
 * GetController builds a TutorialCompletedConditionController from this condition and the modules
 * manager.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class TutorialCompletedCondition : ICondition
    {
        [ValueDropdown("ModulesList")]
        [HorizontalGroup("ModulesList")]
        [LabelText("Module")]
        [SerializeField]
        private string _tutorialModuleName;

        [SerializeField]
        private bool _completed;


        public TutorialCompletedCondition()
        {
        }

        public string TutorialModuleName
        {
            get { return _tutorialModuleName; }
        }

        public bool Completed
        {
            get { return _completed; }
        }


        /// <summary>
        /// Each call returns a new controller instance bound to the given modules manager.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager)
        {
            return new TutorialCompletedConditionController(this, gameManager);
        }

        /// <summary>
        /// Progress-based controllers are not supported for this condition; this overload always
        /// throws NotImplementedException.
        /// </summary>
        public IConditionController GetController(ModulesManager context, double completeValue, double progress)
        {
            throw new NotImplementedException("This condition does not use progress");
        }
    }
}
