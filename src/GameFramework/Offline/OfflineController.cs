/*
 * Pays out currency for time spent away. EarnOfflineReward, which IdleGameLoader calls at scene
 * start, restores each generator from its saved data and asks it for its offline generations. It
 * sums generations times power, applies the base multiplier and credits soft currency. Nothing is
 * paid when no more than _minOfflineTime seconds have passed or when generator or saved data is
 * missing. The video multiplier and the maximum offline time are only exposed here.
 */
using System;

using UnityEngine;
using Sirenix.OdinInspector;

using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.GameFramework.Offline
{
    public class OfflineController : Singleton<OfflineController>
    {
        public float OfflineRewardMultiplicator { get { return _offlineRewardBaseMultiplicator; } }
        public float OfflineRewardVideoMultiplicator { get { return _offlineRewardVideoMultiplicator; } }
        public float MaxOfflineTime { get { return _maxOfflineTime; } }

        public event Action<double, double> OnOfflineRewardEarn;

        [SerializeField]
        private float _offlineRewardBaseMultiplicator = 1f;
        [SerializeField]
        private float _offlineRewardVideoMultiplicator = 2f;

        [SerializeField]
        [SuffixLabel("$MinOfflineDurationDescriptionEditor")]
        private float _minOfflineTime = 60f;

        /// <summary>
        /// Defaults to one day, in seconds.
        /// </summary>
        [SerializeField]
        [SuffixLabel("$MaxOfflineDurationDescriptionEditor")]
        private float _maxOfflineTime = (60f * 60f) * 24f;

        public void EarnOfflineReward()
        {
            float timeSinceLastSave = PersistenceManager.Instance.GetTimeSinceLastSave();
            if(GeneratorsController.HasInstance && GeneratorsController.Instance.Generators != null && PersistenceManager.HasInstance && PersistenceManager.Instance.Get<IdleGameSaveData_v1>().Generators.List != null && timeSinceLastSave > _minOfflineTime)
            {
                double generationsGot = 0;
                Generator generator;
                for (int i = 0; i < GeneratorsController.Instance.Generators.Length; i++)
                {
                    generator = GeneratorsController.Instance.Generators[i];

                    // The saved list is read by generator position, matching the order
                    // GeneratorsSaveData.FillData wrote, so it must be at least as long as the
                    // generator array.
                    generator.SetData(PersistenceManager.Instance.Get<IdleGameSaveData_v1>().Generators.List[i]);
                    generator.SetOfflineGenerations();

                    // Example: two generators with 10 and 0 offline generations and powers 5 and 8
                    // sum to 50; a base multiplier of 1.5 then pays 75.
                    generationsGot += (generator.OfflineGenerations * generator.Power);
                }

                // A zero total skips both the credit and the event.
                if (generationsGot > 0)
                {
                    generationsGot *= _offlineRewardBaseMultiplicator;
                    EconomyController.Instance.AddSoftCurrency(generationsGot);

                    if (OnOfflineRewardEarn != null)
                    {
                        // Listeners receive the elapsed seconds and the amount credited.
                        OnOfflineRewardEarn.Invoke(timeSinceLastSave, generationsGot);
                    }
                }
            }
        }
        public void ImproveOfflineRewardMultiplier(float multiplier)
        {
            // The multiplier is multiplied, so repeated calls compound: 1 × 2 × 1.5 gives 3.
            _offlineRewardBaseMultiplicator *= multiplier;
        }
    }
}
