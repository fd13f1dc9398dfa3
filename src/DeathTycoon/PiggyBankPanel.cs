/*
 * Shows the piggy bank's level, bonus and saved hard currency in the store, and sells the crack
 * product through the in-app purchases controller. Setup must hand over the owning StoreScreen
 * before the lifecycle methods run, because every handler reaches the modules through its Context.
 * OnEnable fills in the level data and listens for currency changes, which redraw only the amount
 * texts and the crack button. Purchase listens for a single purchase result. A success cracks the
 * bank, spawns a currency burst at the pointer and rebuilds the whole panel.
 */
using System;
using DG.Tweening;
using I2.Loc;
using com.RalleVel.GameFramework;
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class PiggyBankPanel : BetterBehaviour
    {
        #region Static Events

        /// <summary>
        /// Raised from Purchase before the purchase request is made, with no arguments.
        /// </summary>
        public static event Action OnInteract = null;

        #endregion



        #region Serialize Fields

        [SerializeField] private TMP_Text _titleText = null;
        [SerializeField] private Image _avatarImage = null;
        [SerializeField] private TMP_Text _baseRewardText = null;
        [SerializeField] private TMP_Text _rewardBonusText = null;
        [SerializeField] private TMP_Text _totalRewardText = null;
        [SerializeField] private RectTransform _infoPanel = null;
        [SerializeField] private Image _nextLevelAvatarImage = null;
        [SerializeField] private TMP_Text _nextLevelBonusText = null;
        [SerializeField] private Button _purchaseButton = null;
        [SerializeField] private TMP_Text _purchaseInfoText = null;
        [SerializeField] private TMP_Text _purchasePriceText = null;

        #endregion



        #region Fields

        /// <summary>
        /// Owning store screen, assigned by Setup; all module access goes through its Context.
        /// </summary>
        private StoreScreen _screen = null;

        #endregion



        #region MonoBehaviour Methods

        /// <summary>
        /// Removes all three handlers this panel may have added, each guarded by a null check on
        /// its module.
        /// </summary>
        private void OnDestroy()
        {
            if (_screen.Context.PiggyBankModule != null)
            {
                _screen.Context.PiggyBankModule.Controller.OnCurrencyChange -= PiggyBankController_OnCurrencyChange;
            }

            if (_screen.Context.InAppPurchasesModule != null)
            {
                _screen.Context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;
                _screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;
            }
        }

        /// <summary>
        /// Only the currency listener is dropped here, so the connection and purchase-result
        /// handlers stay attached while the panel is hidden.
        /// </summary>
        private void OnDisable()
        {
            if (_screen.Context.PiggyBankModule != null)
            {
                _screen.Context.PiggyBankModule.Controller.OnCurrencyChange -= PiggyBankController_OnCurrencyChange;
            }
        }

        /// <summary>
        /// Refreshes everything before subscribing, so the panel is correct even if no currency
        /// change arrives while it is shown.
        /// </summary>
        private void OnEnable()
        {
            SetLevelInfo();
            _screen.Context.PiggyBankModule.Controller.OnCurrencyChange += PiggyBankController_OnCurrencyChange;
        }

        #endregion



        #region Methods

        /// <summary>
        /// A currency change leaves the level data alone, so only the amount texts and the crack
        /// button are redrawn; the change amount itself is not used.
        /// </summary>
        private void PiggyBankController_OnCurrencyChange(double hardCurrencyChange)
        {
            SetStateInfo();
        }

        private void SetLevelInfo()
        {
            _titleText.text = _screen.Context.PiggyBankModule.Controller.CurrentPiggyBankLevelName;
            _avatarImage.sprite = _screen.Context.PiggyBankModule.Controller.CurrentPiggyBankLevel.Avatar;
            // The bonus is shown as the multiplier's excess in whole percent: a multiplier of 1.25
            // gives (1.25 - 1) * 100 = 25.
            _rewardBonusText.text = string.Format(ScriptLocalization.Get("PiggyBank.LevelBonus"),
                Mathf.RoundToInt((_screen.Context.PiggyBankModule.Controller.CurrentMultiplier - 1) * 100));
            _nextLevelAvatarImage.sprite = _screen.Context.PiggyBankModule.Controller.NextPiggyBankLevelAvatar;
            _nextLevelBonusText.text = string.Format(ScriptLocalization.Get("PiggyBank.NextLevelBonus"),
                Mathf.RoundToInt((_screen.Context.PiggyBankModule.Controller.NextPiggyBankLevelRewardMultiplier - 1) * 100));
            // The price is read now; if the store is not connected yet,
            // InAppPurchasesController_OnConnect rewrites it once a connection exists.
            _purchasePriceText.text =
                _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice("PiggyBank.Crack");

            if (!_screen.Context.InAppPurchasesModule.Controller.IsConnected)
            {
                _screen.Context.InAppPurchasesModule.Controller.OnConnect += InAppPurchasesController_OnConnect;
            }

            // Ends by redrawing the amounts, so one call updates both the level part and the state
            // part.
            SetStateInfo();
        }

        private void SetStateInfo()
        {
            // The TextMeshPro sprite tag puts the hard-currency icon before the suffixed amount;
            // the base text shows the stored value, the total text the reward that cracking pays.
            _baseRewardText.text = string.Format("<sprite name=HardCurrency>{0}",
                BigNumbersHelper.FormatWithSuffix(_screen.Context.PiggyBankModule.Controller.CurrencyValue));
            _totalRewardText.text = string.Format("<sprite name=HardCurrency>{0}",
                BigNumbersHelper.FormatWithSuffix(_screen.Context.PiggyBankModule.Controller.CurrencyReward));
            _purchaseInfoText.text = string.Format(ScriptLocalization.Get("PiggyBank.PurchaseInfo"),
                BigNumbersHelper.FormatWithSuffix(_screen.Context.PiggyBankModule.Controller.CurrencyReward));
            // The crack button is enabled only while the controller reports CanCrack.
            _purchaseButton.Enabled = _screen.Context.PiggyBankModule.Controller.CanCrack;
        }

        /// <summary>
        /// Unsubscribes itself on the first connection and fills in the localized price that may
        /// have been unavailable earlier.
        /// </summary>
        private void InAppPurchasesController_OnConnect()
        {
            _screen.Context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;
            _purchasePriceText.text =
                _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice("PiggyBank.Crack");
        }

        /// <summary>
        /// Handles one purchase result and detaches at once, so the next Purchase call registers
        /// again.
        /// </summary>
        private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
        {
            _screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;

            if (result.IsSuccess)
            {
                // Crack returns the amount of hard currency released, which sizes the burst; the
                // burst starts at the world point under the current pointer, converted through the
                // drag camera.
                var hardCurrency = _screen.Context.PiggyBankModule.Controller.Crack();
                _screen.Context.EconomyView.HardCurrencyExplossion(hardCurrency,
                    _screen.Context.CameraDrag.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));
                // Rebuilds the level and state texts after the bank was cracked.
                SetLevelInfo();
            }
            else
            {
                Debug.Log("Error en transacción");
            }
        }



        /// <summary>
        /// Must run before the panel is enabled, since OnEnable dereferences the screen.
        /// </summary>
        public void Setup(StoreScreen screen)
        {
            _screen = screen;
        }
        /// <summary>
        /// Plays the button sound and notifies OnInteract listeners. It then attaches the result
        /// handler before starting the purchase, so the handler is already in place whenever the
        /// result arrives.
        /// </summary>
        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            if (OnInteract != null)
            {
                OnInteract();
            }

            _screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd += InAppPurchaseController_OnInAppPurchaseEnd;
            _screen.Context.InAppPurchasesModule.Controller.PurchaseProduct("PiggyBank.Crack");
        }

        /// <summary>
        /// Only plays the warning sound; it starts no purchase.
        /// </summary>
        public void PurchaseWarning()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
        }

        /// <summary>
        /// ShowInfo and HideInfo toggle the info panel's GameObject and play the switch sound.
        /// </summary>
        public void ShowInfo()
        {
            Singleton<GameAudioController>.Instance.PlaySwitchSound();
            _infoPanel.gameObject.SetActive(true);
        }

        public void HideInfo()
        {
            Singleton<GameAudioController>.Instance.PlaySwitchSound();
            _infoPanel.gameObject.SetActive(false);
        }

        #endregion
    }
}
