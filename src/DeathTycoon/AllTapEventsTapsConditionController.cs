/*
 * Tracks the total number of taps made inside tap events of any kind and completes once that total
 * reaches a target from the condition's taps-needed equation. Each TapEvent.OnEventEnd adds that
 * event's TapsCounter to progress, raises OnProgress and calls Check. OnComplete fires once, until
 * Reset clears the flag and recomputes the target.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class AllTapEventsTapsConditionController : IConditionController
    {
        private TapEventTapsCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public AllTapEventsTapsConditionController(TapEventTapsCondition condition, ModulesManager gameManager)
        {
            _condition = condition;
            _completeValue = _condition.TapsNeededEquation.Calc();

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }


        public AllTapEventsTapsConditionController(TapEventTapsCondition condition, ModulesManager gameManager, double completeValue, double progress)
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
                return string.Format(ScriptLocalization.Get("Mission.TapsInTapEvents.Description.All"), _completeValue);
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

        ~AllTapEventsTapsConditionController()
        {
            Dispose();
        }

        private void TapEvent_OnEventEnd(TapEvent tapEvent)
        {
            // Adds the whole event's tap count at once, so progress can overshoot the target. With
            // a target of 30, events of 12 and 20 taps give 12 and then 32, and completion fires
            // on the second.
            _progress += tapEvent.TapsCounter;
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

        /// <summary>
        /// Recomputes the target from the equation, so a reset mission may need a different count
        /// than before, and drops all progress.
        /// </summary>
        public void Reset()
        {
            _completed = false;
            _completeValue = _condition.TapsNeededEquation.Calc();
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
