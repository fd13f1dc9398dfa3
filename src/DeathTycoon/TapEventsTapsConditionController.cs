/*
 * Sums taps made in one specific tap event, identified by the condition's index into the tap
 * events module's list, and completes when the sum reaches the target from the taps-needed
 * equation. Both constructors fetch the TapEventsModule from the ModulesManager and subscribe to
 * the static TapEvent.OnEventEnd. Dispose unsubscribes and clears listeners, and it must be called
 * for counting to stop.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventsTapsConditionController : IConditionController
    {
        private TapEventsModule _context;
        private TapEventTapsCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public TapEventsTapsConditionController(TapEventTapsCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<TapEventsModule>();
            _condition = condition;
            _completeValue = _condition.TapsNeededEquation.Calc();

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }

        /// <summary>
        /// Takes the saved target and progress as given; progress that already meets the target is
        /// only detected on the next matching event or an explicit Check.
        /// </summary>
        public TapEventsTapsConditionController(TapEventTapsCondition condition, ModulesManager gameManager, double completeValue, double progress)
        {
            _context = gameManager.GetModule<TapEventsModule>();
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }

        public string Description
        {
            get
            {
                return string.Format(ScriptLocalization.Get("Mission.TapsInTapEvents.Description"), _completeValue, _context.Controller.TapEvents[_condition.TapEventIndex].Name);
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

        ~TapEventsTapsConditionController()
        {
            Dispose();
        }

        private void TapEvent_OnEventEnd(TapEvent tapEvent)
        {
            // Only ends of the tracked event count. Its whole TapsCounter is added in one step, so
            // with a target of 50 and 40 taps recorded, an event with 15 taps brings progress to
            // 55 and completes the condition.
            if (_context.Controller.TapEvents[_condition.TapEventIndex] == tapEvent.Model)
            {
                _progress += tapEvent.TapsCounter;
                OnProgress?.Invoke(this);
                Check();
            }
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
            // Clears completion and draws a new target from the equation, dropping all progress.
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
