/*
 * Soft-currency variant of the tap-event panel. On top of the base behaviour, it keeps a yellow
 * total of the event's taps reward with the soft-currency sprite. On each tap, it also spawns a
 * pooled floating currency text next to that total.
 */
using com.RalleVel.GameFramework;
using I2.Loc;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class SoftCurrencyTapEventPanel : TapEventPanel
    {
        #region Serialized Fields
        [SerializeField]
        private TMPro.TMP_Text _totalTapsValueText;
        [SerializeField]
        private Vector3 _softCurrencyOffset;

        #endregion

        #region Fields
        private string _tapValueText;

        #endregion

        #region Methods
        protected override void SetTapEventValues()
        {
            base.SetTapEventValues();

            // This refreshes on every tap, because the base Tap calls SetTapEventValues before
            // TapEffects.
            _totalTapsValueText.text = string.Format("<color=#F7DA00><sprite name=\"SoftCurrency\"> {0}</color>", BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward));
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
            
            // The floating text is built only while empty, so later taps reuse the first tap's
            // formatted value until ClearTapEventValues resets it.
            if (string.IsNullOrEmpty(_tapValueText))
            {
                _tapValueText = string.Format("<sprite name=SoftCurrency>{0}", BigNumbersHelper.FormatWithSuffix(tapValue));
            }
            ObjectPoolsManager.Instance.CurrencyTextEffectPool.Activate(_tapValueText, _totalTapsValueText.transform, _softCurrencyOffset);
        }
        #endregion
    }

}
