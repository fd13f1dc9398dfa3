/*
 * Counts element reward collections toward a target. Every OnTakeReward raised by any element adds
 * one to progress, raises OnProgress and checks for completion. The target comes from the equation
 * on fresh construction and on Reset, or from the saved value. Counting continues until Dispose
 * removes the static subscription.
 */
using System;
using com.RalleVel.GameFramework;
using I2.Loc;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElementTakeRewardConditionController : IConditionController
    {
        private DynamicInteractiveElementTakeRewardCondition _condition;
        private bool _completed = false;
        private double _completeValue;
        private double _progress;

        /// <summary>
        /// Fills the localized text with the target count.
        /// </summary>
        public string Description => string.Format(ScriptLocalization.Get("Mission.DynamicInteractiveElementTouch.Description"), _completeValue);
        public double CompleteValue => _completeValue;
        public double Progress => _progress;

        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;

        public DynamicInteractiveElementTakeRewardConditionController(DynamicInteractiveElementTakeRewardCondition condition, 
                                                       ModulesManager gameManager)
        {
            _condition = condition;
            // The equation is evaluated once here and again only on Reset.
            _completeValue = _condition.TouchesNeededEquation.Calc();
            DynamicInteractiveElement.OnTakeReward += DynamicInteractiveElement_OnTakeReward;
        }

        public DynamicInteractiveElementTakeRewardConditionController(DynamicInteractiveElementTakeRewardCondition condition,
                                                       ModulesManager gameManager, double completeValue, double progress)
        {
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;
            DynamicInteractiveElement.OnTakeReward += DynamicInteractiveElement_OnTakeReward;
        }

        ~DynamicInteractiveElementTakeRewardConditionController()
        {
            Dispose();
        }

        /// <summary>
        /// The element argument is ignored, so every collection counts; with a target of 3, the
        /// third completes.
        /// </summary>
        private void DynamicInteractiveElement_OnTakeReward(DynamicInteractiveElement DynamicInteractiveElement)
        {
            // Progress keeps rising after completion, but Check returns early then.
            _progress++;
            OnProgress?.Invoke(this);
            Check();
        }

        public bool Check()
        {
            // Latches, so OnComplete fires at most once until Reset.
            if (_completed) return true;
            if (_progress >= _completeValue)
            {
                _completed = true;
                OnComplete?.Invoke(this);
            }

            return _completed;
        }

        public void Reset()
        {
            _completed = false;
            // Recomputes the target; it does not subscribe again, so after Dispose nothing is
            // counted.
            _completeValue = _condition.TouchesNeededEquation.Calc();
            _progress = 0;
        }

        /// <summary>
        /// Clears all listeners and detaches from the static event; counting stops until a new
        /// controller is made.
        /// </summary>
        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;
            DynamicInteractiveElement.OnTakeReward -= DynamicInteractiveElement_OnTakeReward;
        }
    }
}
