/*
 * Pays currency for the time spent away from the game. It runs after all modules load and again
 * each time the app resumes from pause. It takes the away time from the generators persistence; if
 * that exceeds the minimum, it sums each generator's output over the time plus the unfinished
 * cycle. The sum is scaled, added to the collect currency and saved. Setup, then Init, must run to
 * hook the load event.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using UnityEngine;
using Random = UnityEngine.Random;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

namespace com.RalleVel.GameFramework.Generators
{
    public class OfflineGeneratorsController : BetterBehaviour
    {
        /// <summary>
        /// Arguments are the away time in seconds and the reward after scaling.
        /// </summary>
        public event Action<double, double> OnOfflineRewardEarn;

        [SerializeField] private float _offlineRewardMultiplicator = 1F;
        [SerializeField] private float _offlineRewardVideoMultiplicator = 2F;
        /// <summary>
        /// Away time must exceed the minimum. The reward uses at most _maxOfflineTime; 86400 s is
        /// one day.
        /// </summary>
        [SerializeField, SuffixLabel("$MinOfflineDurationDescriptionEditor", false)]
        private float _minOfflineTime = 60F; // In seconds.
        [SerializeField,  SuffixLabel("$MaxOfflineDurationDescriptionEditor", false)] 
        private float _maxOfflineTime = 86400; // In seconds.
        private GeneratorsModule _context;

        public float OfflineRewardMultiplicator => _offlineRewardMultiplicator;
        public float OfflineRewardVideoMultiplicator => _offlineRewardVideoMultiplicator;
        public float MaxOfflineTime => _maxOfflineTime;

        private void OnDestroy()
        {
            // Unhooks in case loading never finished before destruction.
            if (_context != null && _context.ModulesManager != null)
                _context.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
        }

        private void OnApplicationPause(bool pause)
        {
            // Runs only on resume. On pause, the persistence manager saves and resets its load
            // stamp, so this read measures the pause.
            if (!pause && _context != null && _context.ModulesManager.IsLoaded)
                EarnOfflineReward();
        }

        private void EarnOfflineReward()
        {
            var data = _context.Persistence.Data;
            // The value is cached in the manager until the next pause.
            var timeSinceLastSave = _context.Persistence.TimeSinceLastSave;

            if (_context.Controller != null && _context.Controller.Generators != null && data.List != null &&
                timeSinceLastSave > _minOfflineTime)
            {
                double finalOfflineReward = 0;

                for (int i = 0; i < _context.Controller.Generators.Length; i++)
                {
                    var generator = _context.Controller.Generators[i];
                    
                    // Away time is capped at _maxOfflineTime, then the part of the cycle already
                    // elapsed at save (the cycle, Rate or ConstantRate, minus time left) is added.
                    // With rate 10, 4 s left and 100 s away: 100 + 6 = 106 s. data.List must be in
                    // the same order as Generators.
                    finalOfflineReward += generator.GetTimeGeneration(Mathf.Min(timeSinceLastSave, _maxOfflineTime) +
                                                                      ((generator.Rate > _context.Controller.MaxRate ? generator.Rate : _context.Controller.ConstantRate) -
                                                                       data.List[i].NextGenerationTimeLeft));
                }

                // The multiplier applies to the whole sum. A total of zero or less adds nothing
                // and raises no event.
                if (finalOfflineReward > 0)
                {
                    finalOfflineReward *= _offlineRewardMultiplicator;
                    _context.CollectCurrency.Add(finalOfflineReward);
                    OnOfflineRewardEarn?.Invoke(timeSinceLastSave, finalOfflineReward);
                }
                
                // The currency is saved whenever this branch runs, even with a zero reward.
                _context.CollectCurrency.Context.Persistence.SaveAsync();
            }
            
            // The generators are saved on every call, which stamps a new save time for the next
            // away interval.
            _context.Persistence.SaveAsync();
        }

        private void ModulesManager_OnLoadComplete()
        {
            // Unsubscribes first, so one hookup from Init pays at most once.
            _context.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;

            EarnOfflineReward();
        }

        public void Setup(GeneratorsModule context)
        {
            _context = context;
        }

        public void Init()
        {
            _context.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
        }
        
        public void ImproveOfflineRewardMultiplier(float multiplier) 
        {
            // Compounds: each call multiplies the current value, so 1 then ×1.5 then ×2 gives 3.
            _offlineRewardMultiplicator *= multiplier;
        }
    }
}
