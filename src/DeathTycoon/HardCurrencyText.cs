/*
 * Keeps a TMP text showing the hard currency as a sprite tag followed by the suffix-formatted
 * value, refreshed on each change event from the scene's hard-currency view. It subscribes in
 * OnEnable and Start, and unsubscribes in OnDisable and OnDestroy.
 */
using UnityEngine;
using TMPro;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [RequireComponent(typeof(TMP_Text))]
    public class HardCurrencyText : BetterBehaviour
    {
        private TMP_Text _hardCurrencyText;

        // The hard currency's view on the scene's EconomyView, null while there is none.
        private CurrencyView HardCurrencyView => FindObjectOfType<EconomyView>() is EconomyView view ? view.GetCurrencyView(view.EconomyModule.HardCurrency) : null;

        /// <summary>
        /// The text is cached here because Awake runs before OnEnable, which already writes to it.
        /// </summary>
        protected void Awake()
        {
            _hardCurrencyText = GetComponent<TMP_Text>();
        }

        private void OnDestroy()
        {
            // The null check prevents errors when EconomyView is destroyed first, for
            // example during scene teardown.
            if (HardCurrencyView != null)
            {
                HardCurrencyView.OnCurrencyChange -= HardCurrencyView_OnCurrencyChange;
            }
        }

        private void OnDisable()
        {
            if (HardCurrencyView != null)
            {
                HardCurrencyView.OnCurrencyChange -= HardCurrencyView_OnCurrencyChange;
            }
        }

        private void OnEnable()
        {
            // When no EconomyView exists yet, enabling does nothing, and Start writes the text
            // later.
            if (HardCurrencyView != null)
            {
                SetHardCurrencyText();

                HardCurrencyView.OnCurrencyChange += HardCurrencyView_OnCurrencyChange;
            }
        }

        /// <summary>
        /// Start skips the null check, so an EconomyView must be in the scene by the time this
        /// runs.
        /// </summary>
        private void Start()
        {
            SetHardCurrencyText();

            HardCurrencyView.OnCurrencyChange += HardCurrencyView_OnCurrencyChange;
        }

        private void HardCurrencyView_OnCurrencyChange()
        {
            SetHardCurrencyText();
        }

        /// <summary>
        /// HardCurrencyView searches the scene on each access, and this method reads it once per
        /// refresh.
        /// </summary>
        private void SetHardCurrencyText()
        {
            _hardCurrencyText.text = $"<sprite name=HardCurrency>" + BigNumbersHelper.FormatWithSuffix(
                HardCurrencyView.CurrencyValue);
        }
    }
}
