/*
 * Inspector-configured condition that names a module and produces a controller reporting whether
 * that module has finished initializing.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework
{
    public class ModuleInitializedCondition : ICondition
    {
        [ValueDropdown("ModulesList")]
        [LabelText("Module")]
        [HorizontalGroup("ModulesList")]
        [SerializeField]
        private string _moduleName;

        public string ModuleName
        {
            get { return _moduleName; }
        }


        public ModuleInitializedCondition()
        {
        }

        /// <summary>
        /// Each call creates a separate controller, which stays subscribed to the module's
        /// OnInitialize until the module initializes or the controller is disposed.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager)
        {
            return new ModuleInitializedConditionController(this, gameManager);
        }

        /// <summary>
        /// The progress-based overload is not supported and always throws.
        /// </summary>
        public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
        {
            throw new NotImplementedException("This condition does not use progress");
        }
    }
}
