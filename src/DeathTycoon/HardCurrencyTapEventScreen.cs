/*
 * Hard-currency version of the tap-event play screen. It adds a running total of the reward to the
 * base texts and floats the tap's amount over that total on each tap that earns something.
 */
using com.RalleVel.GameFramework;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class HardCurrencyTapEventScreen : PlayTapEventScreen
    {
        [SerializeField]
        private TMP_Text _totalTapsValueText;

        [SerializeField]
        private Vector3 _hardCurrencyOffset;

        private string _tapValueText;
        protected override void SetTapEventValues()
        {
            base.SetTapEventValues();

            _totalTapsValueText.text = $"<sprite name=\"HardCurrency\"> {BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward, false)}";
        }

        protected override void ClearTapEventValues()
        {
            base.ClearTapEventValues();
            _totalTapsValueText.text = string.Empty;
            _tapValueText = string.Empty;
        }

        protected override void TapEffects(double tapValue)
        {
            base.TapEffects(tapValue);

            // Zero-value taps spawn no floating text. The label is built from the first positive
            // tap and reused until ClearTapEventValues empties it, so a first tap worth 1 makes
            // every later popup read 1.
            if (tapValue > 0)
            {
                if (string.IsNullOrEmpty(_tapValueText))
                {
                    _tapValueText = $"<sprite name=HardCurrency>{BigNumbersHelper.FormatWithSuffix(tapValue, false)}";
                }
                Singleton<ObjectPoolsManager>.Instance.CurrencyTextEffectPool.Activate(_tapValueText, _totalTapsValueText.transform, _hardCurrencyOffset);
            }
        }
    }
}
