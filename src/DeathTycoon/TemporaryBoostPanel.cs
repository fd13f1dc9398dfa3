/*
 * Store panel offering one temporary boost for purchase with the currency configured on the
 * temporary boost module. Setup fills the title, cost, icon and duration text and ties the
 * purchase button to the store's Enabled flag through OnEnableChange. Purchase opens the shared
 * confirm dialog and attaches confirm and hide handlers for that one dialog session. Confirming
 * either adds the boost duration and charges the cost or, when funds are short, opens the
 * no-currency view with the missing amount.
 */
using System;
using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class TemporaryBoostPanel : BetterBehaviour
    {
        /// <summary>
        /// Serialized, so when it is assigned in the inspector, OnEnable can sync the button and
        /// subscribe before Setup runs.
        /// </summary>
        [SerializeField]
        private StoreScreen _screen;

        [SerializeField]
        private Localize _titleTextLocalize;

        [SerializeField]
        private Button _purchaseButton;

        [SerializeField]
        private TMP_Text _purchaseCostText;

        [SerializeField]
        private Image _iconImage;

        [SerializeField]
        private TMP_Text _infoText;

        private TemporaryBoost _temporaryBoost;

        /// <summary>
        /// Raised with the chosen boost whenever the purchase button is pressed, before the confirm
        /// dialog opens.
        /// </summary>
        public static event Action<TemporaryBoost> OnInteract;

        private void OnDestroy()
        {
            // Removes this panel's handlers from the store and from the shared confirm dialog, so
            // a panel destroyed while its dialog is open gets no callbacks.
            if (_screen != null)
            {
                _screen.Context.OnEnableChange -= StoreView_OnEnableChange;
            }

            if (_screen != null && _screen.Context.ConfirmPurchaseView != null)
            {
                _screen.Context.ConfirmPurchaseView.OnHide -= ConfirmPurchaseView_OnHide;
                _screen.Context.ConfirmPurchaseView.OnConfirm -= ConfirmPurchaseView_OnConfirm;
            }
        }

        private void OnDisable()
        {
            if (_screen != null)
            {
                _screen.Context.OnEnableChange -= StoreView_OnEnableChange;
            }
        }

        private void OnEnable()
        {
            if (_screen != null)
            {
                _purchaseButton.Enabled = _screen.Context.Enabled;
                _screen.Context.OnEnableChange += StoreView_OnEnableChange;
            }
        }

        private void StoreView_OnEnableChange()
        {
            _purchaseButton.Enabled = _screen.Context.Enabled;
        }

        private void ConfirmPurchaseView_OnConfirm()
        {
            var hardCurrencyView = _screen.Context.EconomyView.GetCurrencyView(_screen.Context.TemporaryBoostModule.PurchaseCurrency);

            // Affordability is checked against the currency view rather than the module's currency
            // value directly.
            if (hardCurrencyView.CanSpend(_temporaryBoost.PurchaseCost))
            {
                Singleton<GameAudioController>.Instance.PlayTimeBoostMultiplierSound();
                // Adds the boost's duration through the module's controller, then takes the cost
                // from both the module currency and its view so the displayed amount stays in
                // step.
                _screen.Context.TemporaryBoostModule.Controller.AddActiveBoost(_temporaryBoost.Duration);

                _screen.Context.TemporaryBoostModule.PurchaseCurrency.Substract(_temporaryBoost.PurchaseCost);
                hardCurrencyView.Substract(_temporaryBoost.PurchaseCost);
                _screen.Context.ConfirmPurchaseView.Hide();

                _screen.TemporaryBoostPurchase(_temporaryBoost);
            }
            else
            {
                // Shows the shortfall: with a cost of 50 and a balance of 20, the view is asked
                // for 30 more.
                _screen.Context.NoHardCurrencyView.Show(_temporaryBoost.PurchaseCost - _screen.Context.TemporaryBoostModule.PurchaseCurrency.Value);
            }
        }

        private void ConfirmPurchaseView_OnHide()
        {
            // Handlers are attached anew on every Purchase and removed when the dialog hides, so
            // each dialog session reports only to the panel that opened it.
            _screen.Context.ConfirmPurchaseView.OnHide -= ConfirmPurchaseView_OnHide;
            _screen.Context.ConfirmPurchaseView.OnConfirm -= ConfirmPurchaseView_OnConfirm;
        }

        public void Setup(StoreScreen screen, TemporaryBoost timePowerUp)
        {
            _screen = screen;
            _temporaryBoost = timePowerUp;

            _titleTextLocalize.SetTerm(_temporaryBoost.Term);
            _purchaseCostText.text = "<sprite name=HardCurrency>" + _temporaryBoost.PurchaseCost;
            _iconImage.sprite = _temporaryBoost.Icon;
            _infoText.text = "<sprite name=Time>" + BigNumbersHelper.FormatAsTime(_temporaryBoost.Duration, false, StoreView.SecondsString, StoreView.MinutesString, StoreView.HoursString, StoreView.DaysString);
            _purchaseButton.Enabled = _screen.Context.Enabled;
            _screen.Context.OnEnableChange += StoreView_OnEnableChange;
        }

        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            OnInteract?.Invoke(_temporaryBoost);

            // Attached just before the shared dialog is shown; ConfirmPurchaseView_OnHide removes
            // them again.
            _screen.Context.ConfirmPurchaseView.OnConfirm += ConfirmPurchaseView_OnConfirm;
            _screen.Context.ConfirmPurchaseView.OnHide += ConfirmPurchaseView_OnHide;

            // The description's second argument is an extra note only while a boost is already
            // active; otherwise it is an empty string.
            _screen.Context.ConfirmPurchaseView.Show(
                string.Format(ScriptLocalization.Get("Store.PowerUps.PurchaseTitle"), _temporaryBoost.Name),
                _temporaryBoost.Icon,
                string.Format(ScriptLocalization.Get("Store.PowerUps.PurchaseDescription"), BigNumbersHelper.FormatAsTime(_temporaryBoost.Duration, false, StoreView.SecondsString, StoreView.MinutesString, StoreView.HoursString, StoreView.DaysString), _screen.Context.TemporaryBoostModule.Controller.IsBoostActive ? ScriptLocalization.Get("Store.PowerUps.PurchaseDescription.AddInfo") : string.Empty),
                "<sprite name=HardCurrency>" + _temporaryBoost.PurchaseCost);
        }
    }
}
