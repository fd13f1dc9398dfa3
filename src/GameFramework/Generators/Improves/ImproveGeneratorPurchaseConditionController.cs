/*
 * Mission condition that counts improvements applied to one chosen generator. It listens to the
 * improvements progression from construction on. An improvement counts only when its target's
 * Index equals the condition's GeneratorIndex. Each counted step raises OnProgress, and OnComplete
 * fires once when the goal is reached. The goal comes from the equation for new missions or from
 * saved values when resuming; Reset restarts the count and Dispose detaches.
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
    public class ImproveGeneratorPurchaseConditionController : IConditionController
    {
        public event Action<IConditionController> OnProgress;
        public event Action<IConditionController> OnComplete;

        private ImproveGeneratorsModule _context;
        private ImproveGeneratorPurchaseCondition _condition;
        private bool _completed;
        private double _completeValue;
        private double _progress;

        public ImproveGeneratorPurchaseConditionController(ImproveGeneratorPurchaseCondition condition, ModulesManager gameManager)
        {
            _context = gameManager.GetModule<ImproveGeneratorsModule>();
            _condition = condition;
            _completeValue = _condition.UpgradesNeededEquation.Calc();
            
            _context.Progression.OnImprovementApplied += Progression_OnImprovementApplied;
        }
        
        public ImproveGeneratorPurchaseConditionController(ImproveGeneratorPurchaseCondition condition, ModulesManager gameManager
            , double completeValue, double progress)
        {
            _context = gameManager.GetModule<ImproveGeneratorsModule>();
            _condition = condition;
            _completeValue = completeValue;
            _progress = progress;
            
            _context.Progression.OnImprovementApplied += Progression_OnImprovementApplied;
        }
        
        ~ImproveGeneratorPurchaseConditionController()
        {
            Dispose();
        }

        /// <summary>
        /// Uses GeneratorIndex as a position in the controller's generator array, so it must be a
        /// valid index there. Format argument 0 is the goal and argument 1 is the generator's
        /// localized name.
        /// </summary>
        public string Description => string.Format(ScriptLocalization.Get("Mission.PurchaseImproveGenerator.Description")
            , _completeValue, _context.Generators.Controller.Generators[_condition.GeneratorIndex].Model.Name);

        public double CompleteValue => _completeValue;
        public double Progress => _progress;

        private void Progression_OnImprovementApplied(Improve improveApplied, Improve improveCreated)
        {
            // Round-wide improvements have no target and are skipped, as are improvements for
            // other generators.
            if (improveApplied.Target != null && improveApplied.Target.Index == _condition.GeneratorIndex)
            {
                _progress++;
            
                OnProgress?.Invoke(this);
            
                Check();
            }
        }

        public bool Check()
        {
            // Completion is latched, so OnComplete fires only once until Reset.
            if (_completed)
                return true;

            // For example, with a goal of 3, the third matching improvement completes the mission.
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
            // The goal is recomputed from the equation and progress is cleared.
            _completeValue = _condition.UpgradesNeededEquation.Calc();
            _progress = 0;
        }

        public void Dispose()
        {
            // Listeners are dropped first, so no mission callbacks run afterwards.
            OnProgress = null;
            OnComplete = null;

            if (_context != null && _context.Progression != null)
                _context.Progression.OnImprovementApplied -= Progression_OnImprovementApplied;
        }
    }
}
