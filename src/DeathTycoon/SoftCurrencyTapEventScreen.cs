/*
 * Soft-currency version of the tap-event play screen. It adds a coloured running total of the
 * reward to the base texts and floats the tap's amount over that total on taps.
 */
using com.RalleVel.GameFramework;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class SoftCurrencyTapEventScreen : PlayTapEventScreen
    {
        [SerializeField]
        private TMP_Text _totalTapsValueText;

        [SerializeField]
        private Vector3 _softCurrencyOffset;

        private string _tapValueText;
        protected override void SetTapEventValues()
        {
            base.SetTapEventValues();

            _totalTapsValueText.text = $"<color=#F7DA00><sprite name=\"SoftCurrency\"> {BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward, false)}</color>";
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
            // There is no value check here, so a popup spawns on every call, including zero-value
            // taps, and outside the base 0.1 s throttle. Its label is built from the first tap's
            // value and reused until ClearTapEventValues empties it.
            if (string.IsNullOrEmpty(_tapValueText))
            {
                _tapValueText = $"<sprite name=SoftCurrency>{BigNumbersHelper.FormatWithSuffix(tapValue, false)}";
            }
            Singleton<ObjectPoolsManager>.Instance.CurrencyTextEffectPool.Activate(_tapValueText, _totalTapsValueText.transform, _softCurrencyOffset);
        }
    }
}
