/*
 * Counts how many tap events end, across every tap event, and reports completion once that count
 * reaches a target computed from the condition's plays-needed equation. It subscribes to the
 * static TapEvent.OnEventEnd on construction. Each event end adds one to progress, raises
 * OnProgress, then runs Check, which raises OnComplete once until Reset. Dispose must be called to
 * stop counting, because the static event keeps a reference to the handler until it is removed.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class AllTapEventsPlayConditionController : IConditionController
    {
        private TapEventPlayCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public AllTapEventsPlayConditionController(TapEventPlayCondition condition, ModulesManager gameManager)
        {
            _condition = condition;
            _completeValue = _condition.PlaysNeededEquation.Calc();

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }


        /// <summary>
        /// Resume overload: it takes the saved target and progress as given instead of recomputing
        /// the equation, so a restored mission keeps its old target. It does not run Check, so
        /// restored progress that already meets the target only completes on the next event end or
        /// an explicit Check.
        /// </summary>
        public AllTapEventsPlayConditionController(TapEventPlayCondition condition, ModulesManager gameManager, double completeValue, double progress)
        {
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }

        public string Description
        {
            get
            {
                return string.Format(ScriptLocalization.Get("Mission.PlayTapEvents.Description.All"), _completeValue);
            }
        }

        public double CompleteValue
        {
            get
            {
                return _completeValue;
            }
        }

        public double Progress
        {
            get
            {
                return _progress;
            }
        }

        public event Action<IConditionController> OnProgress;

        public event Action<IConditionController> OnComplete;

        ~AllTapEventsPlayConditionController()
        {
            Dispose();
        }

        private void TapEvent_OnEventEnd(TapEvent tapEvent)
        {
            _progress++;

            OnProgress?.Invoke(this);

            Check();
        }

        public bool Check()
        {
            if (_completed)
            {
                return true;
            }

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
            _completeValue = _condition.PlaysNeededEquation.Calc();
            _progress = 0;
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;
            TapEvent.OnEventEnd -= TapEvent_OnEventEnd;
        }
    }
}
