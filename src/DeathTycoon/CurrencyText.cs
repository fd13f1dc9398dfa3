/*
 * Keeps a TMP text showing a sprite tag for the currency followed by the CurrencyView's formatted
 * amount, and redraws it whenever the view raises OnCurrencyChange. Disabling removes the handler.
 * The next enable redraws the text and subscribes again, so changes missed in the meantime are
 * shown.
 */
using TMPro;
using UnityEngine;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [RequireComponent(typeof(TMP_Text))]
    public class CurrencyText : BetterBehaviour
    {
        [SerializeField]
        private CurrencyView _currencyView = default;

        private TMP_Text _currencyText = default;

        private string _currencyPrefix;

        private bool _subscribed;

        #region UNITY FUNCTIONS
        protected void Awake()
        {
            _currencyText = GetComponent<TMP_Text>();
        }

        private void OnDestroy()
        {
            if(_currencyView != null)
            {
                _currencyView.OnCurrencyChange -= CurrencyView_OnCurrencyChange;
                // Clearing the flag lets a later OnEnable subscribe again.
                _subscribed = false;
            }
        }

        private void OnDisable()
        {
            if (_currencyView != null)
            {
                _currencyView.OnCurrencyChange -= CurrencyView_OnCurrencyChange;
                _subscribed = false;
            }
        }

        private void OnEnable()
        {
            if (!_subscribed)
            {
                // On the first enable this runs before Start, while _currencyPrefix is still null,
                // so the text shows only the amount until Start redraws it with the sprite tag.
                SetCurrencyText();
                _currencyView.OnCurrencyChange += CurrencyView_OnCurrencyChange;
                _subscribed = true;
            }
        }

        private void Start()
        {
            _currencyPrefix = "<sprite name=" + _currencyView.CurrencyKey + "Currency>";
            SetCurrencyText();
            _currencyView.OnCurrencyChange += CurrencyView_OnCurrencyChange;
            _subscribed = true;
        }
        #endregion UNITY FUNCTIONS

        #region EVENTS
        private void CurrencyView_OnCurrencyChange()
        {
            SetCurrencyText();
        }
        #endregion EVENTS

        #region UI FUNCTIONS
        private void SetCurrencyText()
        {
            _currencyText.text = _currencyPrefix + _currencyView.CurrencyString;
        }
        #endregion UI FUNCTIONS
    }
}
