/*
 * Store panel for one time boost. Initialize shows its name term, hard-currency price, icon and
 * duration, and while the panel is enabled the buy button follows the store view's enabled state.
 * Purchase opens the shared confirmation dialog and subscribes to its confirm and hide events.
 * Confirming with enough currency hides the dialog and hands the matching temporary boost to the
 * store screen; otherwise the missing amount is shown. The hide handler drops both subscriptions,
 * so each attempt listens to the dialog only until it closes.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TimeBoostPanel : BetterBehaviour
    {
        #region Events
        /// <summary>
        /// Raised when the buy button is pressed, before the dialog opens, whether or not the
        /// purchase is later confirmed.
        /// </summary>
        public static event Action<TimeBoost> OnInteract = null;
        #endregion

        #region Variables
        [SerializeField] private I2.Loc.Localize _titleTextLocalize = default;
        [SerializeField] private Button _purchaseButton = default;
        [SerializeField] private TMP_Text _purchaseCostText = default;
        [SerializeField] private Image _iconImage = default;
        [SerializeField] private TMP_Text _infoText = default;
        private TimeBoost _timeBoost;
        #endregion

        #region Pre-Registered
        private void OnDestroy()
        {
            // Also drops the dialog handlers in case the panel is destroyed while its confirmation
            // dialog is still open.
            if (Singleton<StoreView>.HasInstance)
            {
                Singleton<StoreView>.Instance.OnEnableChange -= this.StoreView_OnEnableChange;
            }
            if (Singleton<ConfirmPurchaseView>.HasInstance)
            {
                Singleton<ConfirmPurchaseView>.Instance.OnHide -= this.ConfirmPurchaseView_OnHide;
                Singleton<ConfirmPurchaseView>.Instance.OnConfirm -= this.ConfirmPurchaseView_OnConfirm;
            }
        }
        #endregion

        #region Event Registre
        #region StoreView
        private void OnDisable()
        {
            if (Singleton<StoreView>.HasInstance)
            {
                Singleton<StoreView>.Instance.OnEnableChange -= this.StoreView_OnEnableChange;
            }
        }

        private void OnEnable()
        {
            // Synced on enable, because changes made while the panel was disabled were not
            // received.
            _purchaseButton.Interactable = Singleton<StoreView>.Instance.Enabled;
            Singleton<StoreView>.Instance.OnEnableChange += this.StoreView_OnEnableChange;
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Looks up the TemporaryBoostModule boost whose key matches this one and hands it to the
        /// store screen; Array.Find gives null when no key matches.
        /// </summary>
        private void ConfirmPurchase()
        {
            // The current store buys the temporary boost with the same key.
            Singleton<StoreView>.Instance.Screen.TemporaryBoostPurchase(Array.Find(FindObjectOfType<TemporaryBoostModule>().StoreManager.TemporaryBoosts, boost => boost.Key == _timeBoost.Key));
        }
        #endregion

        #region Interface Implementation
        #region StoreView
        private void StoreView_OnEnableChange()
        {
            _purchaseButton.Interactable = Singleton<StoreView>.Instance.Enabled;
        }
        #endregion

        #region ConfirmPurchaseView
        private void ConfirmPurchaseView_OnConfirm()
        {
            // The balance is checked on confirm, not when the dialog opens; for example, a cost of
            // 50 with 30 held shows the missing 20 and leaves the dialog open.
            if (FindObjectOfType<com.RalleVel.GameFramework.Economy.EconomyModule>().HardCurrency.Value >= _timeBoost.HardCurrencyCost)
            {
                Singleton<ConfirmPurchaseView>.Instance.Hide();
                this.ConfirmPurchase();
            }
            else
            {
                Singleton<NoHardCurrencyView>.Instance.Show(_timeBoost.HardCurrencyCost - FindObjectOfType<com.RalleVel.GameFramework.Economy.EconomyModule>().HardCurrency.Value);
            }
        }

        private void ConfirmPurchaseView_OnHide()
        {
            // Detaches both handlers so that a later use of the shared dialog by another panel
            // does not reach this one.
            Singleton<ConfirmPurchaseView>.Instance.OnHide -= this.ConfirmPurchaseView_OnHide;
            Singleton<ConfirmPurchaseView>.Instance.OnConfirm -= this.ConfirmPurchaseView_OnConfirm;
        }
        #endregion
        #endregion

        #region Public Methods
        public void Initialize(TimeBoost timePowerUp)
        {
            _timeBoost = timePowerUp;
            _titleTextLocalize.SetTerm(_timeBoost.Term);
            _purchaseCostText.text = string.Format("<sprite name=HardCurrency>{0}", _timeBoost.HardCurrencyCost);
            _iconImage.sprite = _timeBoost.Icon;
            _infoText.text = string.Format("<sprite name=Time>{0}", GameFramework.BigNumbersHelper.FormatAsTime(_timeBoost.Duration, false));
        }

        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            OnInteract?.Invoke(_timeBoost);
            Singleton<ConfirmPurchaseView>.Instance.OnConfirm += this.ConfirmPurchaseView_OnConfirm;
            Singleton<ConfirmPurchaseView>.Instance.OnHide += this.ConfirmPurchaseView_OnHide;
            // The description gets extra info text when a boost is already active.
            Singleton<ConfirmPurchaseView>.Instance.Show(string.Format(I2.Loc.ScriptLocalization.Get("Store.PowerUps.PurchaseTitle"), _timeBoost.Name),
                                                            _timeBoost.Icon,
                                                            string.Format(I2.Loc.ScriptLocalization.Get("Store.PowerUps.PurchaseDescription"), GameFramework.BigNumbersHelper.FormatAsTime(_timeBoost.Duration, true),
                                                                                                                                        Singleton<TimeBoostController>.Instance.IsBoostActive ? I2.Loc.ScriptLocalization.Get("Store.PowerUps.PurchaseDescription.AddInfo") : string.Empty),
                                                            string.Format("<sprite name=HardCurrency>{0}", _timeBoost.HardCurrencyCost));
        }
        #endregion
    }
}
