/*
 * Keeps a TMP text showing the soft currency as a sprite tag followed by the suffix-formatted
 * value, refreshed from the change event of the scene's soft-currency view. It subscribes in
 * OnEnable and Start, and unsubscribes in OnDisable and OnDestroy.
 */
using UnityEngine;
using TMPro;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [RequireComponent(typeof(TMP_Text))]
    public class SoftCurrencyText : BetterBehaviour
    {
        private TMP_Text _softCurrencyText;

        // The soft currency's view on the scene's EconomyView, null while there is none.
        private CurrencyView SoftCurrencyView => FindObjectOfType<EconomyView>() is EconomyView view ? view.GetCurrencyView(view.EconomyModule.SoftCurrency) : null;

        /// <summary>
        /// The text is cached here because Awake runs before OnEnable, which already writes to it.
        /// </summary>
        private void Awake()
        {
            _softCurrencyText = GetComponent<TMP_Text>();
        }

        private void OnDestroy()
        {
            if (SoftCurrencyView != null)
            {
                SoftCurrencyView.OnCurrencyChange -= SoftCurrencyView_OnCurrencyChange;
            }
        }

        /// <summary>
        /// Unsubscribing only when a view exists avoids touching a missing EconomyView.
        /// </summary>
        private void OnDisable()
        {
            if (SoftCurrencyView != null)
            {
                SoftCurrencyView.OnCurrencyChange -= SoftCurrencyView_OnCurrencyChange;
            }
        }

        private void OnEnable()
        {
            if (SoftCurrencyView != null)
            {
                SetSoftCurrencyText();

                SoftCurrencyView.OnCurrencyChange += SoftCurrencyView_OnCurrencyChange;
            }
        }

        /// <summary>
        /// Start skips the null check, so an EconomyView must be in the scene by the time this
        /// runs.
        /// </summary>
        private void Start()
        {
            SetSoftCurrencyText();

            SoftCurrencyView.OnCurrencyChange += SoftCurrencyView_OnCurrencyChange;
        }

        private void SoftCurrencyView_OnCurrencyChange()
        {
            SetSoftCurrencyText();
        }

        /// <summary>
        /// SoftCurrencyView searches the scene on each access, and this method reads it once per
        /// refresh.
        /// </summary>
        private void SetSoftCurrencyText()
        {
            _softCurrencyText.text = $"<sprite name=SoftCurrency>" +
                BigNumbersHelper.FormatWithSuffix(SoftCurrencyView.CurrencyValue);
        }
    }
}
