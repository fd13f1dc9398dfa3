/*
 * Mission condition that counts every applied generator improvement, whatever its target. It
 * subscribes to the improvements progression when constructed. Each applied improvement adds one
 * to progress and fires OnProgress; OnComplete fires once, when progress reaches the goal. The
 * goal comes from the condition's equation for a new mission, or from saved values when resuming.
 * Dispose clears listeners and unsubscribes.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    public class AllImproveGeneratorsPurchaseConditionController : IConditionController
    {
        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;

        private ImproveGeneratorsModule _context;
        private ImproveGeneratorPurchaseCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public AllImproveGeneratorsPurchaseConditionController(ImproveGeneratorPurchaseCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<ImproveGeneratorsModule>();
            _condition = condition;
            // New mission: the goal comes from the equation and progress starts at 0.
            _completeValue = _condition.UpgradesNeededEquation.Calc();
            
            _context.Progression.OnImprovementApplied += Progression_OnImprovementApplied;
        }
        
        /// <summary>
        /// Resume path: the goal and progress are restored as given, not recomputed from the
        /// equation.
        /// </summary>
        public AllImproveGeneratorsPurchaseConditionController(ImproveGeneratorPurchaseCondition condition, ModulesManager gameManager
            , double completeValue, double progress)
        {
            _context = gameManager.GetModule<ImproveGeneratorsModule>();
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;
            
            _context.Progression.OnImprovementApplied += Progression_OnImprovementApplied;
        }
        
        ~AllImproveGeneratorsPurchaseConditionController()
        {
            Dispose();
        }

        /// <summary>
        /// Format argument 0 is the goal count.
        /// </summary>
        public string Description => string.Format(ScriptLocalization.Get("Mission.PurchaseImproveGenerator.Description.All")
            , _completeValue);

        public double CompleteValue => _completeValue;
        public double Progress => _progress;

        private void Progression_OnImprovementApplied(Improve improveApplied, Improve improveCreated)
        {
            // Progress keeps rising even after completion; Check then just returns true.
            _progress++;
            
            OnProgress?.Invoke(this);
            
            Check();
        }

        public bool Check()
        {
            // Completion is latched, so OnComplete is not raised again until Reset.
            if (_completed)
                return true;

            // For example, with a goal of 5, the fifth applied improvement makes progress 5 and
            // completes the mission.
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
            // The goal is taken again from the equation and progress is cleared.
            _completeValue = _condition.UpgradesNeededEquation.Calc();
            _progress = 0;
        }

        public void Dispose()
        {
            // Listeners are dropped before unsubscribing, so no more callbacks reach mission code.
            OnProgress = null;
            OnComplete = null;

            if (_context != null)
                _context.Progression.OnImprovementApplied -= Progression_OnImprovementApplied;
        }
    }
}
