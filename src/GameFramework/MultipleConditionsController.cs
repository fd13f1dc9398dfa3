/*
 * Tracks how many child conditions currently pass and completes once that count reaches
 * ConditionsRequired. Each child controller is subscribed to one event at a time: OnComplete while
 * it fails and OnProgress while it passes. When a child changes state, the subscription is swapped
 * and the count moves by one. Dispose clears the listeners and disposes every child.
 */
using System;
using com.RalleVel.GameFramework;

namespace com.RalleVel.GameFramework
{
    public class MultipleConditionsController : IConditionController
    {
        private MultipleConditions _condition;
        private IConditionController[] _conditionControllers;
        private double _progress;

        public MultipleConditionsController(MultipleConditions condition, ModulesManager gameManager)
        {
            _condition = condition;
            _conditionControllers = new IConditionController[_condition.Conditions.Length];

            for (int i = 0; i < _condition.Conditions.Length; i++)
            {
                IConditionController conditionController = _condition.Conditions[i].GetController(gameManager);

                // Children that already pass count immediately and are watched for falling back;
                // failing ones are watched for completion.
                if (conditionController.Check())
                {
                    _progress++;
                    conditionController.OnProgress += ConditionController_OnProgress;
                }
                else
                {
                    conditionController.OnComplete += ConditionController_OnComplete;
                }

                _conditionControllers[i] = conditionController;
            }
        }

        public string Description
        {
            get { return null; }
        }

        public double CompleteValue
        {
            // This is the required count, not the number of children: with 3 children and
            // ConditionsRequired 2, Check turns true at Progress 2.
            get { return _condition.ConditionsRequired; }
        }

        public double Progress
        {
            get { return _progress; }
        }

        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;


        private void ConditionController_OnComplete(IConditionController conditionController)
        {
            conditionController.OnComplete -= ConditionController_OnComplete;
            _progress++;
            OnProgress?.Invoke(this);
            
            // OnComplete is raised on every child completion while the total meets the
            // requirement, not only the first time it is reached.
            if (Check())
                OnComplete?.Invoke(this);

            conditionController.OnProgress += ConditionController_OnProgress;
        }

        private void ConditionController_OnProgress(IConditionController conditionController)
        {
            // A passing child's OnProgress matters only if that child now fails; it then goes back
            // to waiting for OnComplete and the count drops by one.
            if (!conditionController.Check())
            {
                conditionController.OnProgress -= ConditionController_OnProgress;
                conditionController.OnComplete += ConditionController_OnComplete;
                _progress--;
                OnProgress?.Invoke(this);
            }
        }

        ~MultipleConditionsController()
        {
            Dispose();
        }

        public bool Check()
        {
            // With ConditionsRequired 0 this is true before any child passes.
            return _progress >= _condition.ConditionsRequired;
        }

        public void Reset()
        {
            // Recounts from zero after resetting each child; the existing event subscriptions are
            // left as they were.
            _progress = 0;

            for (int i = 0; i < _conditionControllers.Length; i++)
            {
                _conditionControllers[i].Reset();

                if (_conditionControllers[i].Check())
                    _progress++;
            }
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;
            
            if (_conditionControllers != null)
            {
                for (int i = 0; i < _conditionControllers.Length; i++)
                {
                    _conditionControllers[i].Dispose();
                }

                _conditionControllers = null;
            }
        }
    }
}
