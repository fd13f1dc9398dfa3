using System;

namespace com.RalleVel.GameFramework
{
    /// <summary>
    /// Met when the named tutorial module's completion equals the condition's Completed flag.
    /// </summary>
    public class TutorialCompletedConditionController : IConditionController
    {
        private TutorialCompletedCondition _condition;
        private TutorialModule _module;

        public TutorialCompletedConditionController(TutorialCompletedCondition condition,
            ModulesManager gameManager)
        {
            _condition = condition;
            // If the lookup yields null or another kind of module, the next line throws.
            _module = (TutorialModule)gameManager.GetModuleByName(_condition.TutorialModuleName);

            // A tutorial only changes once, from not completed to completed, so it is watched
            // only while that can still happen.
            if (!_module.IsCompleted)
                _module.OnComplete += Module_OnComplete;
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
            get { return Check() ? 1 : 0; }
        }

        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;


        private void Module_OnComplete()
        {
            _module.OnComplete -= Module_OnComplete;
            OnProgress?.Invoke(this);

            if (Check())
                OnComplete?.Invoke(this);
        }

        ~TutorialCompletedConditionController()
        {
            Dispose();
        }

        public bool Check()
        {
            return _module.IsCompleted == _condition.Completed;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;

            if (_module != null)
            {
                _module.OnComplete -= Module_OnComplete;
                _module = null;
            }
        }
    }
}
