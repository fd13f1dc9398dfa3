/*
 * Tap-event panel whose reward is hard currency. It shows the event's total reward next to a
 * currency sprite and spawns a pooled floating currency text at that label for each rewarding tap.
 * The per-tap text is formatted once and reused until the event values are cleared.
 */
using UnityEngine;
using TMPro;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class HardCurrencyTapEventPanel : TapEventPanel
    {
        #region Variables
        [SerializeField] private TMP_Text _totalTapsValueText = default;
        [SerializeField] private Vector3 _hardCurrencyOffset = default;
        private string _tapValueText;
        #endregion

        #region Methods
        protected override void SetTapEventValues()
        {
            base.SetTapEventValues();

            _totalTapsValueText.text = string.Format("<sprite name=\"HardCurrency\"> {0}", _tapEvent.TapsReward.FormatWithSuffix());
        }

        protected override void ClearTapEventValues()
        {
            base.ClearTapEventValues();
            _totalTapsValueText.text = string.Empty;

            // Cleared so the next event formats its own tap text instead of reusing the previous
            // event's.
            _tapValueText = string.Empty;
        }

        protected override void TapEffects(double tapValue)
        {
            base.TapEffects(tapValue);
            // Taps worth zero or less spawn no effect.
            if (tapValue > 0)
            {
                // Formatted only on the first rewarding tap; later taps reuse that text even if
                // their tapValue differs.
                if (string.IsNullOrEmpty(_tapValueText))
                {
                    _tapValueText = string.Format("<sprite name=HardCurrency>{0}", tapValue.FormatWithSuffix());
                }
                Singleton<ObjectPoolsManager>.Instance.CurrencyTextEffectPool.Activate(_tapValueText, _totalTapsValueText.transform, _hardCurrencyOffset);
            }
        }
        #endregion
    }
}
