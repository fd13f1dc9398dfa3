/*
 * Reports whether the prestige module's count lies in the condition's range and re-checks on every
 * prestige. Progress is 1 or 0, worked out from Check on each read. On every OnPrestige it raises
 * OnProgress and, if in range, OnComplete, so completion can fire on several prestiges in a row.
 * Dispose clears listeners and unsubscribes, and the finalizer calls it.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigesCountRangeConditionController : IConditionController
    {
        private PrestigesCountRangeCondition _condition;
        private PrestigeModule _context;

        public PrestigesCountRangeConditionController(PrestigesCountRangeCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<PrestigeModule>();

            _condition = condition;

            _context.Controller.OnPrestige += Controller_OnPrestige;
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

        private void Controller_OnPrestige()
        {
            OnProgress?.Invoke(this);
            if (Check() && OnComplete != null)
            {
                OnComplete?.Invoke(this);
            }
        }

        ~PrestigesCountRangeConditionController()
        {
            Dispose();
        }


        public bool Check()
        {
            // Example: min 2 and max 4 pass counts 2, 3 and 4; min 2 and max 1 has max below min,
            // so every count from 2 up passes. The count of -1 before any prestige fails any
            // non-negative minimum.
            return _context.Controller.PrestigesCount >= _condition.MinPrestiges &&
                   (_context.Controller.PrestigesCount <= _condition.MaxPrestiges ||
                    _condition.MaxPrestiges < _condition.MinPrestiges);
        }

        public void Reset()
        {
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
