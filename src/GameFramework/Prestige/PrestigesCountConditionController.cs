/*
 * Counts prestiges since creation or the last Reset toward a target taken from the condition's
 * equation. Each OnPrestige from the controller adds one to progress, raises OnProgress, then
 * checks completion. OnComplete is raised once, when progress first reaches the target, and Check
 * stays true until Reset. The restoring constructor takes a saved target and progress instead of
 * running the equation. Dispose clears listeners and unsubscribes.
 */
using System;
using I2.Loc;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigesCountConditionController : IConditionController
    {
        private PrestigeModule _context;

        private PrestigesCountCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;


        public PrestigesCountConditionController(PrestigesCountCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<PrestigeModule>();

            _condition = condition;
            // The equation is run with no arguments to get the target.
            _completeValue = _condition.PrestigesNeededEquation.Calc();
            _context.Controller.OnPrestige += Controller_OnPrestige;
        }

        public PrestigesCountConditionController(PrestigesCountCondition condition, ModulesManager gameManager,
            double completeValue,
            double progress)
        {
            _context = gameManager.GetModule<PrestigeModule>();
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;
            _context.Controller.OnPrestige += Controller_OnPrestige;
        }

        /// <summary>
        /// The localized template receives the target as its {0} argument.
        /// </summary>
        public string Description => String.Format(ScriptLocalization.Get("Mission.Reset.Description"), _completeValue);

        public double CompleteValue => _completeValue;

        public double Progress => _progress;
        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;

        ~PrestigesCountConditionController()
        {
            Dispose();
        }

        private void Controller_OnPrestige()
        {
            _progress += 1;
            OnProgress?.Invoke(this);
            Check();
        }

        public bool Check()
        {
            // Completion latches, so later checks raise OnComplete again only after Reset.
            if (_completed)
                return true;

            // Example: with a target of 3, the third prestige makes progress 3, which meets 3 and
            // completes.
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
            // The target is re-run from the equation, and counting starts again from zero.
            _completeValue = _condition.PrestigesNeededEquation.Calc();
            _progress = 0;
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;
            if (_context != null && _context.Controller != null)
                _context.Controller.OnPrestige -= Controller_OnPrestige;
        }
    }
}
