/*
 * Shows one generator's icon and its power per second on the statistics screen. Init stores the
 * generator and the screen and fills in the text. The text is cleared on disable and rebuilt on
 * enable, so it shows current values whenever the panel reappears.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
    public class GeneratorStatsPanel : BetterBehaviour
    {
        [SerializeField] private Image _generatorIcon = null;
        [SerializeField] private TMP_Text _statisticsText = null;

        private StatisticsScreen _screen = null;
        private Generator _generator = null;

        private void OnEnable()
        {
            // Skips the refresh until Init has supplied a generator.
            if(_generator != null)
            {
                SetGeneratorStats();
            }
        }

        private void OnDisable()
        {
            _statisticsText.text = string.Empty;
        }

        /// <summary>
        /// While a temporary boost is active, the boost multiplier is divided out so the text shows
        /// the unboosted rate; for example, 500 per second with a multiplier of 2 is shown as 250.
        /// </summary>
        private void SetGeneratorStats()
        {
            if (_screen.Context.TemporaryBoostModule.Controller.IsBoostActive)
            {
                _statisticsText.text = string.Format(I2.Loc.ScriptLocalization.Get("Statistics.Generator.Info"), BigNumbersHelper.FormatWithSuffix(_generator.PowerPerSecond / _screen.Context.TemporaryBoostModule.Controller.PowerMultiplier));
            }
            else
            {
                _statisticsText.text = string.Format(I2.Loc.ScriptLocalization.Get("Statistics.Generator.Info"), BigNumbersHelper.FormatWithSuffix(_generator.PowerPerSecond));
            }
        }

        /// <summary>
        /// The screen is needed as well as the generator, because its Context gives access to the
        /// boost controller.
        /// </summary>
        public void Init(Generator generator, StatisticsScreen screen)
        {
            _generator = generator;
            _screen = screen;
            _generatorIcon.sprite = generator.Model.Icon;
            SetGeneratorStats();
        }
    }
}
