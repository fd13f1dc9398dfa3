/*
 * Watches one module's initialization as a yes/no condition, reporting Progress 0 or 1 against a
 * CompleteValue of 1. The constructor looks up the module by name and subscribes only if it is not
 * yet initialized. When initialization happens, the handler detaches and raises OnProgress, then
 * OnComplete.
 */
using System;

namespace com.RalleVel.GameFramework
{
    public class ModuleInitializedConditionController: IConditionController
    {
        private ModuleInitializedCondition _condition;
        private Module _module;

        public ModuleInitializedConditionController(ModuleInitializedCondition condition,
            ModulesManager gameManager)
        {
            _condition = condition;
            _module = gameManager.GetModuleByName(_condition.ModuleName);

            if (!_module.IsInitialized)
                _module.OnInitialize += Module_OnInitialize;
        }

        public string Description
        {
            get { return null; }
        }

        public double CompleteValue
        {
            get { return 1; }
        }

        public double Progress
        {
            get { return _module.IsInitialized? 1: 0; }
        }

        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;


        private void Module_OnInitialize()
        {
            // Detaching first means a later OnInitialize from the module no longer reaches this
            // controller, so the notifications fire once.
            _module.OnInitialize -= Module_OnInitialize;
            OnProgress?.Invoke(this);
            OnComplete?.Invoke(this);
        }

        ~ModuleInitializedConditionController()
        {
            Dispose();
        }

        public bool Check()
        {
            return _module.IsInitialized;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;

            // The null check lets Dispose run twice, once explicitly and again from the finalizer,
            // without failing.
            if (_module != null)
            {
                _module.OnInitialize -= Module_OnInitialize;
                _module = null;
            }
        }
    }
}
