/*
 * Store panel offering one time jump for the time jumps module's purchase currency. Setup fills
 * the texts and links the purchase button to the store's Enabled flag. SetLevelValues recomputes
 * the previewed soft currency reward from the module and is public, so callers can refresh it.
 * Purchase opens the shared confirm dialog with handlers that stay attached until it hides.
 * Confirming either calls TakeReward and charges the cost or shows the no-currency view with the
 * missing amount.
 */
using System;
using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    public class TimeJumpPanel : BetterBehaviour
    {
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

        /// <summary>
        /// Not serialized, so it stays null until Setup; the lifecycle methods check it before
        /// touching the store.
        /// </summary>
        private StoreScreen _screen;

        private TimeJump _timeJump;

        public static event Action<TimeJump> OnInteract;

        /// <summary>
        /// Detaches from the store and the shared dialog in case the panel is destroyed while its
        /// dialog is still open.
        /// </summary>
        private void OnDestroy()
        {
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

        private void ConfirmPurchaseView_OnConfirm()
        {
            var hardCurrencyView = _screen.Context.EconomyView.GetCurrencyView(_screen.Context.TimeJumpsModule.PurchaseCurrency);

            if (hardCurrencyView.CanSpend(_timeJump.PurchaseCost))
            {
                // TakeReward is called with the module, and its returned amount drives a soft
                // currency burst at the world point under the current touch position; the economy
                // is saved asynchronously in between.
                double reward = _timeJump.TakeReward(_screen.Context.TimeJumpsModule);
                _screen.Context.EconomyView.EconomyModule.Persistence.SaveAsync();
                _screen.Context.EconomyView.SoftCurrencyExplossion(reward, _screen.Context.CameraDrag.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));

                // The cost is subtracted from the module's currency and from its view so the
                // displayed balance matches.
                _screen.Context.TimeJumpsModule.PurchaseCurrency.Substract(_timeJump.PurchaseCost);
                hardCurrencyView.Substract(_timeJump.PurchaseCost);
                _screen.Context.ConfirmPurchaseView.Hide();

                _screen.TimeJumpPurchase(_timeJump);
            }
            else
            {
                // Shortfall example: a cost of 40 against a balance of 25 asks for 15 more.
                _screen.Context.NoHardCurrencyView.Show(_timeJump.PurchaseCost - _screen.Context.TimeJumpsModule.PurchaseCurrency.Value);
            }
        }

        private void StoreView_OnEnableChange()
        {
            _purchaseButton.Enabled = _screen.Context.Enabled;
        }

        private void ConfirmPurchaseView_OnHide()
        {
            // Handlers are removed when the dialog hides, so the next Purchase attaches a fresh
            // pair.
            _screen.Context.ConfirmPurchaseView.OnHide -= ConfirmPurchaseView_OnHide;
            _screen.Context.ConfirmPurchaseView.OnConfirm -= ConfirmPurchaseView_OnConfirm;
        }

        public void Setup(StoreScreen screen, TimeJump timeJump)
        {
            _screen = screen;
            _timeJump = timeJump;

            _titleTextLocalize.SetTerm(_timeJump.Term);
            _purchaseCostText.text = "<sprite name=HardCurrency>" + _timeJump.PurchaseCost;
            _iconImage.sprite = _timeJump.Icon;
            SetLevelValues();
            _purchaseButton.Enabled = _screen.Context.Enabled;
            _screen.Context.OnEnableChange += StoreView_OnEnableChange;
        }

        public void SetLevelValues()
        {
            // The reward preview is computed by the time jump from the module each time this runs.
            _infoText.text = "+<sprite name=SoftCurrency>" + BigNumbersHelper.FormatWithSuffix(_timeJump.GetReward(_screen.Context.TimeJumpsModule), false);
        }

        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            OnInteract?.Invoke(_timeJump);

            _screen.Context.ConfirmPurchaseView.OnConfirm += ConfirmPurchaseView_OnConfirm;
            _screen.Context.ConfirmPurchaseView.OnHide += ConfirmPurchaseView_OnHide;

            _screen.Context.ConfirmPurchaseView.Show(
                string.Format(ScriptLocalization.Get("Store.TimeJumps.PurchaseTitle"), _timeJump.Name),
                _timeJump.Icon,
                string.Format(ScriptLocalization.Get("Store.TimeJumps.PurchaseDescription"), BigNumbersHelper.FormatWithSuffix(_timeJump.GetReward(_screen.Context.TimeJumpsModule), false)),
                "<sprite name=HardCurrency>" + _timeJump.PurchaseCost);
        }
    }
}
