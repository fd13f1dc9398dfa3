/*
 * Slides in a notice each time the piggy bank controller reports a hard-currency gain, showing the
 * bank level's icon and a total that counts up one queued gain at a time. Gains are queued, and
 * while the panel is visible UpdateManager drives OnUpdate, which applies one gain at a time, at
 * least 0.15 seconds apart, with a pulse of the text and a pooled floating effect. Each finished
 * effect waits one second, and the panel hides itself once no effects remain and the queue is
 * empty. Showing is deferred while the player is on the boxing_bag or drum screen.
 */
using System;
using System.Collections.Generic;
using com.RalleVel.GameFramework;
using DG.Tweening;
using I2.Loc;
using MEC;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Component to control the piggy bank important notice panel.
    /// </summary>
    public class PiggyBankNoticePanel : BetterBehaviour, IUpdatable
    {
        #region IUpdatable
        public UpdateNodeInfo UpdateNode { get; set; }
        #endregion

        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice; 

        #endregion

        #region Serialized Fields
        [SerializeField, BoxGroup("Modules Dependencies")]
        private PiggyBankModule _piggyBankModule = default;

        [SerializeField, BoxGroup("Views Dependencies")]
        private MenuView _menuView = default;

        [SerializeField, BoxGroup("Views Dependencies")]
        private StoreView _storeView = default;

        [SerializeField, BoxGroup("UI")]
        private RectTransform _noticePanel = default;

        [SerializeField, BoxGroup("UI")]
        private RectTransform _noticeMessagePanel = default;

        [SerializeField, BoxGroup("UI")]
        private Image _iconImage = default;

        [SerializeField, BoxGroup("UI")]
        private TMP_Text _messageText = default;
        #endregion

        #region Private Fields
        private bool _isVisible = false;

        private Tweener _panelTweener = null;

        /// <summary>
        /// Earliest Time.time at which OnUpdate may apply the next queued gain; starting at 0 lets
        /// the first gain apply on the first update.
        /// </summary>
        private float _nextEffectTime = 0f;
        /// <summary>
        /// Total shown in the message: reset to the balance before the first queued gain, then
        /// raised by each gain as it is applied.
        /// </summary>
        private double _hardCurrency = 0d;

        /// <summary>
        /// Floating effects that have not yet finished their one-second wait; the panel auto-hides
        /// only when this list and the queue are both empty.
        /// </summary>
        private List<CurrencyTextEffect> _currencyActiveEffects = new List<CurrencyTextEffect>();
        /// <summary>
        /// Gains not yet added to the displayed total, oldest first.
        /// </summary>
        private List<double> _hardCurrencyChangesQueue = new List<double>();
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // Removal from updates is skipped when no UpdateManager instance exists.
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
            if (_piggyBankModule != null)
            {
                _piggyBankModule.Controller.OnCurrencyChange -= PiggyBankController_OnCurrencyChange;
            }
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }
        private void Start()
        {
            _piggyBankModule.Controller.OnCurrencyChange += PiggyBankController_OnCurrencyChange;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Update logic.
        /// </summary>
        public void OnUpdate()
        {
            // Runs only while registered, from the end of the slide-in until Hide; once Time.time
            // passes _nextEffectTime one gain is applied, so after a gain at 5.00 s the next comes
            // on the first frame past 5.15 s.
            if (Time.time > _nextEffectTime)
            {
                ShowNextHardCurrencyChange();
            }
        }
        /// <summary>
        /// Shows notice panel.
        /// </summary>
        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // The icon follows the bank's current level at show time, and the text starts at
                // the base total before any queued gain is applied.
                _iconImage.sprite = _piggyBankModule.Controller.CurrentPiggyBankLevel.NoticeIcon;
                _messageText.text = string.Format("<sprite name=HardCurrency>{0}", BigNumbersHelper.FormatWithSuffix(_hardCurrency, false));
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                _noticePanel.gameObject.SetActive(true);
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(32f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                // Registering only after the slide-in delays the count-up until
                                // the panel is in place; this panel has no fixed two-second timer.
                                Singleton<UpdateManager>.Instance.Add(this);
                            });
            }
        }
        /// <summary>
        /// Hides notice panel.
        /// </summary>
        public void Hide()
        {
            // Unregisters even when already hidden, so queued gains stop being applied.
            Singleton<UpdateManager>.Instance.Remove(this);
            if (_isVisible)
            {
                _isVisible = false;
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                // Slides out to X 342; the icon and text are cleared only after the slide ends.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                _noticePanel.gameObject.SetActive(false);
                                _iconImage.sprite = null;
                                _messageText.text = null;
                            });
            }
        }

        /// <summary>
        /// Goes to the piggy bank screen.
        /// </summary>
        public void GoToPiggyBank()
        {
            // Ignored once hiding has begun; otherwise reports true and switches the menu to the
            // store before showing the store view.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(true);
                }
                ViewManager.HideAll();
                _menuView.SwitchStoreView();
                _storeView.Show(true);
                Hide();
            }
        }
        #endregion

        #region Private Methods
        private void ShowNextHardCurrencyChange()
        {
            if (_hardCurrencyChangesQueue.Count > 0)
            {
                // Applies the oldest gain: with a base of 100 and queued gains 20 and 30, the text
                // shows 120, then 150 on a later frame.
                var currencyChange = _hardCurrencyChangesQueue[0];
                _hardCurrencyChangesQueue.RemoveAt(0);
                _hardCurrency += currencyChange;
                _messageText.text = string.Format("<sprite name=HardCurrency>{0}", BigNumbersHelper.FormatWithSuffix(_hardCurrency, false));
                // Pulses the text to scale 1.1 over 0.06 seconds and back, as two yoyo loops.
                _messageText.transform.DOScale(1.1f, 0.06f).SetLoops(2, LoopType.Yoyo);
                // Spawns a pooled floating text for this single gain, given the message panel and
                // an offset of (-155, -200), with HardCurrencyEffectEnd as its end callback.
                _currencyActiveEffects.Add(Singleton<ObjectPoolsManager>.Instance.CurrencyTextEffectPool.Activate(
                string.Format("<sprite name=HardCurrency>{0}", BigNumbersHelper.FormatWithSuffix(currencyChange, false)),
                _noticeMessagePanel,
                new Vector3(-155f, -200f, 0f),
                HardCurrencyEffectEnd));
                // Spaces the next gain at least 0.15 seconds after this one.
                _nextEffectTime = Time.time + 0.15f;
            }

        }
        private void HardCurrencyEffectEnd(CurrencyTextEffect currencyEffect)
        {
            // After one second the finished effect is dropped; the panel hides only when every
            // effect is done and no gain is still queued. The delayed call is tied to the notice
            // panel's GameObject.
            Timing.CallDelayed(1f, () =>
            {
                _currencyActiveEffects.Remove(currencyEffect);
                if (_currencyActiveEffects.Count == 0 && _hardCurrencyChangesQueue.Count == 0)
                {
                    AutoHide();
                }
            }, _noticePanel.gameObject);
        }
        private void AutoHide()
        {
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(false);
                }
                Hide();
            }
        }
        private void PiggyBankController_OnCurrencyChange(double currencyChange)
        {
            // When nothing is queued, the base resets to the balance before this gain. For example,
            // a balance of 150 after a gain of 50 gives a base of 100, so the panel counts up 100 → 150.
            if (_hardCurrencyChangesQueue.Count == 0)
            {
                _hardCurrency = _piggyBankModule.Controller.CurrencyValue - currencyChange;
            }
            // Every gain is queued, even while the panel is already visible; OnUpdate picks them
            // up in order.
            _hardCurrencyChangesQueue.Add(currencyChange);
            // On the boxing_bag and drum screens showing waits for a screen change; the gain stays
            // queued meanwhile.
            if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
            }
            else
            {
                Show();
            }
        }
        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            // Waits through moves between boxing_bag and drum; the first change elsewhere
            // unsubscribes and shows the panel.
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Show();
            }
        }
        #endregion
    }
}
