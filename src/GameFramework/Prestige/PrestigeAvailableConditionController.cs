/*
 * Reports whether the prestige module's current availability equals the value a
 * PrestigeAvailableCondition asks for. The constructor subscribes to the controller's
 * OnPrestigeAvailable event. Each time that event fires, OnProgress is raised, then OnComplete if
 * the states match. Progress is 1 or 0, worked out from Check on every read. Dispose clears
 * listeners and unsubscribes, and the finalizer calls it too.
 */
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigeAvailableConditionController : IConditionController
    {
        private PrestigeAvailableCondition _condition;
        private PrestigeModule _context;

        public PrestigeAvailableConditionController(PrestigeAvailableCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<PrestigeModule>();
            _condition = condition;

            // The controller raises this event only when availability turns true, so a change back
            // to false raises nothing here.
            _context.Controller.OnPrestigeAvailable += Controller_OnPrestigeAvailable;
        }

        public string Description => null;
        public double CompleteValue => 1.0;

        public double Progress
        {
            get
            {
                if (Check())
                {
                    return 1.0;
                }

                return 0.0;
            }
        }

        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;

        private void Controller_OnPrestigeAvailable()
        {
            OnProgress?.Invoke(this);
            if (Check() && OnComplete != null)
            {
                OnComplete?.Invoke(this);
            }
        }

        ~PrestigeAvailableConditionController()
        {
            Dispose();
        }


        public bool Check()
        {
            // Example: a condition value of false matches while prestige is unavailable, so Check
            // can be true before any event has fired.
            return _context.Controller.PrestigeAvailable == _condition.PrestigeAvailable;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            OnProgress = null;
            OnComplete = null;
            if (_context != null && _context.Controller != null)
                _context.Controller.OnPrestigeAvailable -= Controller_OnPrestigeAvailable;
        }
    }
}
