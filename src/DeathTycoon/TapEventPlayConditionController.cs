/*
 * Counts plays of one specific tap event, the one at the condition's index in the tap events
 * module's list, and completes when the count reaches the target from the plays-needed equation.
 * The TapEventsModule is fetched from the ModulesManager in both constructors and is used to
 * resolve the index each time an event ends or the description is built. Every TapEvent.OnEventEnd
 * arrives here, but only events whose Model matches the indexed entry add one, raise OnProgress
 * and run Check.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventPlayConditionController : IConditionController
    {
        private TapEventsModule _context;
        private TapEventPlayCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public TapEventPlayConditionController(TapEventPlayCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<TapEventsModule>();
            _condition = condition;
            _completeValue = _condition.PlaysNeededEquation.Calc();

            TapEvent.OnEventEnd += TapEvent_OnEventEnd;
        }

        public TapEventPlayConditionController(TapEventPlayCondition condition, ModulesManager gameManager, double completeValue, double progress)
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
                // The first placeholder gets the target and the second the tracked event's name;
                // the index must be valid in the module's list.
                return string.Format(ScriptLocalization.Get("Mission.PlayTapEvents.Description"), _completeValue, _context.Controller.TapEvents[_condition.TapEventIndex].Name);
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

        ~TapEventPlayConditionController()
        {
            Dispose();
        }

        private void TapEvent_OnEventEnd(TapEvent tapEvent)
        {
            // Events whose model differs from the tracked entry are ignored entirely, so no
            // progress event fires for them.
            if (_context.Controller.TapEvents[_condition.TapEventIndex] == tapEvent.Model)
            {
                _progress++;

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

            // Completes when progress reaches or exceeds the target; later calls return true
            // without firing OnComplete again.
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
