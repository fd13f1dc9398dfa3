/*
 * Drives one store panel for a gem pack. Initialize fills in the title, reward, icon and tag, then
 * shows either a free-claim state or the localized store price. Purchase either grants the
 * currency at once and starts the free pack's cooldown through GemsPacksController, or starts a
 * store purchase and waits for its result. During a cooldown, the controller's time-left events
 * keep the button locked with a countdown label, and its end event unlocks it. Handlers are
 * attached per call and removed by the one-shot handlers themselves or on disable and destroy.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class GemsPackPanel : BetterBehaviour
    {
        #region Events
        /// <summary>
        /// Raised just before a paid purchase starts, carrying the pack being bought; free claims
        /// do not raise it.
        /// </summary>
        public static event Action<GemsPack> OnInteract = null;
        #endregion

        #region Variables
        [SerializeField] private I2.Loc.Localize _titleTextLocalize = default;
        [SerializeField] private Button _purchaseButton = default;
        [SerializeField] private TMP_Text _purchaseButtonText = default;
        [SerializeField] private Image _iconImage = default;
        [SerializeField] private TMP_Text _infoText = default;
        [SerializeField] private RectTransform _tagPanel = default;
        [SerializeField] private TMP_Text _tagText = default;
        [SerializeField] private Image _notifyIcon = default;
        private GemsPack _gemsPack = default;
        /// <summary>
        /// Last displayed time left in tenths of a second, so the label is rebuilt only when the
        /// shown value changes rather than on every tick.
        /// </summary>
        private int _lastTimeLeft10 = 0;
        #endregion

        #region Pre-Registered
        private void OnDestroy()
        {
            // Singletons and modules may already be torn down during scene unload, so each
            // unsubscribe is guarded.
            if (Singleton<GemsPacksController>.HasInstance)
            {
                Singleton<GemsPacksController>.Instance.OnGemsPackCountDownTimeLeftChange -= this.GemsPacksController_OnGemsPackCountDownTimeLeftChange;
                Singleton<GemsPacksController>.Instance.OnGemsPackCountDownEnd -= this.GemsPacksController_OnGemsPackCountDownEnd;
            }
            // Also removes purchase handlers that are still pending, for example when the panel is
            // destroyed before the store connects or before a purchase ends.
            if (FindObjectOfType<InAppPurchasesModule>() != null)
            {
                FindObjectOfType<InAppPurchasesModule>().Controller.OnConnect -= this.InAppPurchasesController_OnConnect;
                FindObjectOfType<InAppPurchasesModule>().Controller.OnInAppPurchaseEnd -= this.InAppPurchaseController_OnInAppPurchaseEnd;
            }
        }
        #endregion

        #region Event Registre
        #region GemsPacksController
        /// <summary>
        /// Only the per-tick time-left handler follows enable state, so a disabled panel skips
        /// countdown label updates.
        /// </summary>
        private void OnDisable()
        {
            if (Singleton<GemsPacksController>.HasInstance)
            {
                Singleton<GemsPacksController>.Instance.OnGemsPackCountDownTimeLeftChange -= this.GemsPacksController_OnGemsPackCountDownTimeLeftChange;
            }
        }

        private void OnEnable()
        {
            // Pairs with the removal in OnDisable, so each enable period holds one subscription.
            Singleton<GemsPacksController>.Instance.OnGemsPackCountDownTimeLeftChange += this.GemsPacksController_OnGemsPackCountDownTimeLeftChange;
        }
        #endregion
        #endregion

        #region Methods
        private void ConfirmPurchase()
        {
            FindObjectOfType<com.RalleVel.GameFramework.Economy.EconomyModule>().HardCurrency.Add(_gemsPack.HardCurrencyReward);
            EconomyViewHelper.HardCurrencyExplossion(_gemsPack.HardCurrencyReward, Camera.main.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));
        }
        #endregion

        #region Interface Implementation
        #region GemsPacksController
        private void GemsPacksController_OnGemsPackCountDownTimeLeftChange(GemsPack gemsPack, float timeLeft)
        {
            // The controller raises this for every pack that is counting down, so each panel
            // filters for its own pack.
            if (gemsPack == _gemsPack)
            {
                _notifyIcon.gameObject.SetActive(false);
                _purchaseButton.Interactable = false;
                // Example: 12.37 left gives 123, and the label is formatted from 12.3; later ticks
                // in the same tenth leave the text alone.
                int timeLeft10 = Mathf.FloorToInt(timeLeft * 10);
                if (timeLeft10 != _lastTimeLeft10)
                {
                    _purchaseButtonText.text = string.Format(I2.Loc.ScriptLocalization.Get("Store.TimeLeft"), GameFramework.BigNumbersHelper.FormatAsTime(timeLeft10 / 10f, true));
                    _lastTimeLeft10 = timeLeft10;
                }
            }
        }

        private void GemsPacksController_OnGemsPackCountDownEnd(GemsPack gemsPack)
        {
            if (gemsPack == _gemsPack)
            {
                // Reset to 0 so that the first non-zero tick of the next cooldown rewrites the
                // label.
                _lastTimeLeft10 = 0;
                _purchaseButton.Interactable = true;
                _notifyIcon.gameObject.SetActive(true);
                _purchaseButtonText.text = I2.Loc.ScriptLocalization.Get("Store.Free");
            }
        }
        #endregion

        #region InAppPurchase Controller
        private void InAppPurchasesController_OnConnect()
        {
            // One-shot: it unsubscribes itself, then replaces the price shown in Initialize with
            // the one available after connecting.
            FindObjectOfType<InAppPurchasesModule>().Controller.OnConnect -= this.InAppPurchasesController_OnConnect;
            _purchaseButtonText.text = FindObjectOfType<InAppPurchasesModule>().Controller.GetProductLocalizedPrice(_gemsPack.ProductId);
        }

        private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
        {
            // One-shot per Purchase call, because Purchase attaches the handler anew each time.
            FindObjectOfType<InAppPurchasesModule>().Controller.OnInAppPurchaseEnd -= this.InAppPurchaseController_OnInAppPurchaseEnd;
            if (result.IsSuccess)
            {
                // The current store delivers the currency pack with the same key.
                Singleton<StoreView>.Instance.Screen.PurchaseCurrencyPack(FindObjectOfType<CurrencyPacksModule>().StoreManager.GetCurrencyPackByKey(_gemsPack.Key), _purchaseButtonText.transform.position);
            }
            else
            {
                Debug.Log("Error en transacci�n");
            }
        }
        #endregion
        #endregion

        #region Public Methods
        public void Initialize(GemsPack GemsPack)
        {
            // Purchase and every handler read _gemsPack, so this must run before them.
            _gemsPack = GemsPack;
            _titleTextLocalize.SetTerm(_gemsPack.Term);
            _infoText.text = string.Format("<sprite name=HardCurrency>{0}", _gemsPack.HardCurrencyReward);
            _iconImage.sprite = _gemsPack.Icon;

            if (_gemsPack.IsFree)
            {
                // For free packs the label is driven by a Localize component added at runtime, so
                // it follows language changes; paid labels hold plain price text.
                I2.Loc.Localize localize = _purchaseButtonText.gameObject.AddComponent<I2.Loc.Localize>();
                localize.SetTerm("Store.Free");
                _notifyIcon.gameObject.SetActive(true);
            }
            else
            {
                // The price is read immediately; if the store is not connected yet, the OnConnect
                // handler rewrites it once connection succeeds.
                _purchaseButtonText.text = FindObjectOfType<InAppPurchasesModule>().Controller.GetProductLocalizedPrice(_gemsPack.ProductId);
                if (!FindObjectOfType<InAppPurchasesModule>().Controller.IsConnected)
                {
                    FindObjectOfType<InAppPurchasesModule>().Controller.OnConnect += this.InAppPurchasesController_OnConnect;
                }
            }

            // Tag
            if (_gemsPack.Tag != GemsPack.ETag.None)
            {
                _tagPanel.gameObject.SetActive(true);
                // The enum name forms the term; for example, BestValue looks up
                // GemsPack.Tag.BestValue.
                _tagText.text = I2.Loc.ScriptLocalization.Get(string.Format("GemsPack.Tag.{0}", _gemsPack.Tag));
            }

            // Kept until OnDestroy, so the end of a cooldown restores the free state even while
            // the panel is disabled.
            Singleton<GemsPacksController>.Instance.OnGemsPackCountDownEnd += this.GemsPacksController_OnGemsPackCountDownEnd;
        }

        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            if (_gemsPack.IsFree)
            {
                // The button and notify icon are locked before the reward is granted; they come
                // back only through the controller's countdown-end event.
                _purchaseButton.Interactable = false;
                _notifyIcon.gameObject.SetActive(false);
                FindObjectOfType<com.RalleVel.GameFramework.Economy.EconomyModule>().HardCurrency.Add(_gemsPack.HardCurrencyReward);
                EconomyViewHelper.HardCurrencyExplossion(_gemsPack.HardCurrencyReward, Camera.main.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition));
                // Starts this pack's cooldown; from the next controller update on, the time-left
                // events drive the label.
                Singleton<GemsPacksController>.Instance.FreeGemsPackClaim(_gemsPack);
            }
            else
            {
                OnInteract?.Invoke(_gemsPack);
                // The result handler is attached before the purchase starts, so a result raised
                // during PurchaseProduct itself still reaches it.
                FindObjectOfType<InAppPurchasesModule>().Controller.OnInAppPurchaseEnd += this.InAppPurchaseController_OnInAppPurchaseEnd;
                FindObjectOfType<InAppPurchasesModule>().Controller.PurchaseProduct(_gemsPack.ProductId);
            }
        }
        #endregion
    }
}
