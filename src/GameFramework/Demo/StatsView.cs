/*
 * Shows a running total of Power divided by Rate across all generators, the reset multiplier and
 * the last offline reward. Initialize computes the first total, sets the reset button text and
 * subscribes to each generator's level change, each generator multiplier, global level power
 * multipliers, meta progression and offline rewards. The generator-related events all lead to
 * SetGeneratorsLevelValues, which recomputes the total from scratch. OnDestroy removes the same
 * subscriptions, each guarded by HasInstance because those singletons may already be gone at
 * teardown.
 */
using TMPro;
using UnityEngine;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Views;
using com.RalleVel.GameFramework.Offline;

namespace com.RalleVel.GameFramework.Demo
{
    public class StatsView : Singleton<StatsView>
    {
        [SerializeField] private TMP_Text _dpsTotalText;
        [SerializeField] private TMP_Text _dptText;
        [SerializeField] private TMP_Text _lastOfflineRewardText;
        [SerializeField] private TMP_Text _resetButtonText;

        private void OnDestroy()
        {
            // Generator and multiplier lists are walked with one index, matching how Initialize
            // paired them.
            if (Singleton<GeneratorsController>.HasInstance)
            {
                for (int i = 0; i < Singleton<GeneratorsController>.Instance.Generators.Length; i++)
                {
                    Singleton<GeneratorsController>.Instance.Generators[i].OnLevelChange -= Generator_OnLevelChange;
                    if (Singleton<MetaProgression>.HasInstance)
                    {
                        Singleton<MetaProgression>.Instance.GeneratorsMultipliers[i].OnSomeValueChange -= GeneratorMultiplier_OnSomeValueChange;
                    }
                }
            }

            if (Singleton<GeneratorsProgression>.HasInstance)
            {
                Singleton<GeneratorsProgression>.Instance.OnGlobalLevelPowerMultipliersChange -= GeneratorsProgression_OnGlobalMultipliersChange;
            }

            if (Singleton<MetaProgression>.HasInstance)
            {
                Singleton<MetaProgression>.Instance.OnSomeValueChange -= MetaProgression_OnSomeValueChange;
            }

            if (Singleton<OfflineController>.HasInstance)
            {
                Singleton<OfflineController>.Instance.OnOfflineRewardEarn -= OfflineController_OnOfflineRewardEarn;
            }
        }

        /// <summary>
        /// Needs GeneratorsController, MetaProgression, GeneratorsProgression, OfflineController
        /// and the reset singletons to exist. GeneratorsMultipliers must have at least as many
        /// entries as Generators, since it is indexed by the same i.
        /// </summary>
        public void Initialize()
        {
            double totalDps = 0;
            for (int i = 0; i < Singleton<GeneratorsController>.Instance.Generators.Length; i++)
            {
                // Each generator adds Power / Rate: Power 10 with Rate 2 adds 5, so two such
                // generators show 10.
                totalDps += Singleton<GeneratorsController>.Instance.Generators[i].Power / Singleton<GeneratorsController>.Instance.Generators[i].Rate;

                Singleton<GeneratorsController>.Instance.Generators[i].OnLevelChange += Generator_OnLevelChange;
                Singleton<MetaProgression>.Instance.GeneratorsMultipliers[i].OnSomeValueChange += GeneratorMultiplier_OnSomeValueChange;
            }

            _dpsTotalText.text = string.Format("<b>Oro / s. (total aliados):</b> {0}", BigNumbersHelper.FormatWithSuffix(totalDps, showDecimals: false));

            // ResetProgression is initialized before ResetMultiplier is read for the button text.
            Singleton<Reset.ResetProgression>.Instance.Initialize();
            _resetButtonText.text = string.Format("<b>RESET</b><br>x{0}", Singleton<Reset.ResetController>.Instance.ResetMultiplier);

            // These subscriptions come after the first text is written, so the handlers only cover
            // later changes.
            Singleton<GeneratorsProgression>.Instance.OnGlobalLevelPowerMultipliersChange += GeneratorsProgression_OnGlobalMultipliersChange;
            Singleton<MetaProgression>.Instance.OnSomeValueChange += MetaProgression_OnSomeValueChange;

            Singleton<OfflineController>.Instance.OnOfflineRewardEarn += OfflineController_OnOfflineRewardEarn;
        }

        private void ExperienceController_OnExperienceChange()
        {
            _resetButtonText.text = string.Format("RESET<br><size=35>Income x{0}</size>", Singleton<Reset.ResetController>.Instance.ResetMultiplier.ToString("0.00"));
        }

        private void OfflineController_OnOfflineRewardEarn(double timeOffline, double reward)
        {
            // Argument {0} is the formatted reward and {1} the offline reward multiplier;
            // timeOffline does not affect the text.
            _lastOfflineRewardText.text = string.Format("<b>Last offline reward (x{1}):</b> {0}", BigNumbersHelper.FormatWithSuffix(reward, showDecimals: false), Singleton<OfflineController>.Instance.OfflineRewardMultiplicator);
        }

        private void MetaProgression_OnSomeValueChange()
        {
            SetGeneratorsLevelValues();
        }

        private void GeneratorMultiplier_OnSomeValueChange()
        {
            SetGeneratorsLevelValues();
        }

        private void TapController_OnLevelChange()
        {

        }

        /// <summary>
        /// The level change amount is ignored; every handler below recomputes the whole total.
        /// </summary>
        private void Generator_OnLevelChange(uint change)
        {
            SetGeneratorsLevelValues();
        }

        private void GeneratorsProgression_OnGlobalMultipliersChange(float multiplier)
        {
            SetGeneratorsLevelValues();
        }

        /// <summary>
        /// Repeats the sum from Initialize without subscribing again, so calling it any number of
        /// times only rewrites the text.
        /// </summary>
        public void SetGeneratorsLevelValues()
        {
            double totalDps = 0;
            for (int i = 0; i < Singleton<GeneratorsController>.Instance.Generators.Length; i++)
            {
                totalDps += Singleton<GeneratorsController>.Instance.Generators[i].Power / Singleton<GeneratorsController>.Instance.Generators[i].Rate;
            }

            _dpsTotalText.text = string.Format("<b>Oro / s. (total aliados):</b> {0}", BigNumbersHelper.FormatWithSuffix(totalDps, showDecimals:false));
        }


    }
}
