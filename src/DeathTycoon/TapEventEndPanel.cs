/*
 * Result dialog shown when a tap event ends. Setup writes the reward title and amount, coloured
 * per currency type, and ties the watch-video button to the ads controller's rewarded-ad
 * readiness. Hide dismisses the dialog: it bursts the base reward from the button text and closes
 * half a second later. WatchVideo instead chains one-shot handlers: ad start attaches the close
 * handler, and a rewarded close applies the video reward and closes with a centre-screen burst.
 * Both paths end in TapEventsView.TapEventHide and OnHide once the character tween finishes.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using System;
using DG.Tweening;
using I2.Loc;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventEndPanel : ScreenBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private Image _overlayImage = null;
        [SerializeField]
        private EventTrigger _hideTrigger = null;

        [Space]
        [SerializeField]
        private Image _characterImage = null;

        [Space]
        [SerializeField]
        private RectTransform _tapEventEndPanel = null;
        [SerializeField]
        private TMP_Text _rewardTitleText = null;
        [SerializeField]
        private TMP_Text _rewardText = null;

        [Space]
        [SerializeField]
        private Button _watchVideoButton = null;
        [SerializeField]
        private TMP_Text _watchVideoButtonText = null;
        [SerializeField]
        private Warning _videoNotAvailableWarning = null;

        #endregion

        #region Properties
        public override event System.Action OnShow;
        public override event System.Action OnHide;

        #endregion

        #region Fields
        /// <summary>
        /// Guards Show and Close. Hide does not check it itself, but the Close it schedules does.
        /// </summary>
        private bool _isVisible = false;
        protected TapEvent _tapEvent = null;
        #endregion

        #region Methods
        /// <summary>
        /// The ads module's controller can outlive this panel, so handlers must be removed here or
        /// it would call into a destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            if (FindObjectOfType<AdsModule>() != null)
            {
                FindObjectOfType<AdsModule>().Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
                FindObjectOfType<AdsModule>().Controller.OnRewardedAdIsReadyChange -= AdsLocator_OnRewardedAdIsReadyChange;
                FindObjectOfType<AdsModule>().Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
            }
        }

        protected void ClearTapEventValues()
        {
            _rewardTitleText.text = string.Empty;
            _rewardText.text = string.Empty;
            _watchVideoButtonText.text = string.Empty;
        }

        protected void ShowReward()
        {
            // Only the two currency types get a burst, centred on the world point at the viewport
            // centre. Any other type shows nothing.
            switch (_tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    EconomyViewHelper.SoftCurrencyExplossion(_tapEvent.TapsReward, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f)));
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    EconomyViewHelper.HardCurrencyExplossion(_tapEvent.TapsReward, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0f)));
                    break;
            }
        }

        private void SetWatchVideoButton()
        {
            _watchVideoButton.Interactable = FindObjectOfType<AdsModule>().Controller.IsRewardedAdReady;
        }

        /// <summary>
        /// rewarded selects the centre-screen reward burst. The Hide path passes false because it
        /// already played its own burst from the button.
        /// </summary>
        protected void Close(bool rewarded)
        {
            if (_isVisible)
            {
                _isVisible = false;

                ViewManager.Remove(this);
                _hideTrigger.gameObject.SetActive(false);

                _overlayImage.DOFade(0f, 0.2f).OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);
                });

                _watchVideoButton.RectTransform.DOAnchorPos(new Vector2(1570f, 390f), 0.2f).OnComplete(() =>
                {
                    _watchVideoButton.gameObject.SetActive(false);
                });

                // Character
                _tapEventEndPanel.DOAnchorPos(new Vector2(1380f, 330f), 0.2f).OnComplete(() =>
                {
                    _tapEventEndPanel.gameObject.SetActive(false);
                });

                _characterImage.rectTransform.DOAnchorPosY(-1230f, 0.3f).OnComplete(() =>
                {
                    _characterImage.gameObject.SetActive(false);

                    if (rewarded)
                    {
                        ShowReward();
                    }

                    ClearTapEventValues();
                    FindObjectOfType<TapEventsView>().TapEventHide();

                    if (OnHide != null) OnHide();
                });
            }
        }

        /// <summary>
        /// Removes itself and only then listens for the close, so the close handler is attached
        /// only after an ad requested here has actually started.
        /// </summary>
        protected void AdsLocator_OnRewardedAdStart()
        {
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        /// <summary>
        /// Also one-shot. On an unrewarded close, the panel stays open with the readiness handler
        /// still attached, so the button can re-enable. On a rewarded close, the button is locked
        /// and readiness updates are dropped before Close(true).
        /// </summary>
        protected void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            if (rewarded)
            {
                _tapEvent.ApplyVideoReward();

                _watchVideoButton.Interactable = false;

                FindObjectOfType<AdsModule>().Controller.OnRewardedAdIsReadyChange -= AdsLocator_OnRewardedAdIsReadyChange;

                Close(true);
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SetWatchVideoButton();
        }

        protected void Setup(TapEvent tapEvent)
        {
            _tapEvent = tapEvent;

            _rewardTitleText.text = _tapEvent.Model.RewardTitle;
            // Event types other than these two leave _rewardText unchanged.
            switch (_tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    _rewardText.text = string.Format("<color=#F7DA00><sprite name=\"SoftCurrency\"> {0}</color>", BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward));
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _rewardText.text = string.Format("<color=#D34161><sprite name=\"HardCurrency\"> {0}</color>", BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward));
                    break;
            }

            // Setup requires an AdsModule in the scene; a null from FindObjectOfType would throw
            // here. The handler keeps the button in sync with later readiness changes.
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdIsReadyChange += AdsLocator_OnRewardedAdIsReadyChange;
            SetWatchVideoButton();
        }

        public void Show(TapEvent tapEvent)
        {
            Setup(tapEvent);

            Show();
        }

        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                ViewManager.Add(this);

                GameAudioController.Instance.PlayGameMusic();

                // The multiplier shown comes from TapEventsController.CurrentEvent, not from
                // _tapEvent, and fills {0} of the localized AdReward.MultiplierInfo text.
                _watchVideoButtonText.text = string.Format(ScriptLocalization.Get("AdReward.MultiplierInfo"), FindObjectOfType<TapEventsController>().CurrentEvent.Model.VideoRewardMultiplier);

                // Character Panel
                _tapEventEndPanel.anchoredPosition = new Vector2(-1380f, 200f);

                // Character
                _characterImage.sprite = _tapEvent.Model.CharacterSprite;
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1230f);

                // Confirm Button
                _watchVideoButton.RectTransform.anchoredPosition = new Vector2(190f, 325f);
                // Scaled from zero and popped in only after the character arrives, together with
                // enabling the hide trigger.
                _watchVideoButton.RectTransform.localScale = Vector3.zero;

                _overlayImage.gameObject.SetActive(true);
                _tapEventEndPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);

                _tapEventEndPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3f).SetEase(Ease.OutBack);
                _characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _watchVideoButton.gameObject.SetActive(true);
                    _watchVideoButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);

                    _hideTrigger.gameObject.SetActive(true);
                });

                if (OnShow != null) OnShow();
                return true;
            }
            return false;
        }

        public override void Hide()
        {
            // Locks the button and drops any pending ad-close handler, so a video can no longer be
            // claimed once dismissal has begun.
            _watchVideoButton.Interactable = false;
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            _hideTrigger.gameObject.SetActive(false);
            GameAudioController.Instance.PlayCloseButtonSound();

            // The burst uses the plain TapsReward and starts at the button text's world position.
            switch (_tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    EconomyViewHelper.SoftCurrencyExplossion(_tapEvent.TapsReward, _watchVideoButtonText.transform.position);
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    EconomyViewHelper.HardCurrencyExplossion(_tapEvent.TapsReward, _watchVideoButtonText.transform.position);
                    break;
            }

            // The 0.5 s delay lets the burst start before the slide-out. The delayed call is tied
            // to the panel's GameObject.
            Timing.CallDelayed(0.5f, () =>
            {
                Close(false);
            }, _tapEventEndPanel.gameObject);
        }

        public void WatchVideo()
        {
            GameAudioController.Instance.PlayGenericButtonSound();

            // Attached before the ad is requested, so the start event cannot be missed.
            FindObjectOfType<AdsModule>().Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            FindObjectOfType<RequestAdView>().Show();

            // A collection is forced to free memory for the ad.
            System.GC.Collect();

            // The amount is TapsReward times (multiplier - 1). For example, TapsReward 1000 with
            // multiplier 3 gives (long)(1000 * 2) = 2000. The cast drops any fraction.
            AdReward reward = new AdReward(AdReward.ECategory.VirtualCurrency, "PREMIUM", "GEM", (long)(_tapEvent.TapsReward * (_tapEvent.Model.VideoRewardMultiplier - 1)));

            // The placement name is tapEvent_<Key>_x<multiplier>; for example, Key "a" with
            // multiplier 3 gives tapEvent_a_x3.
            FindObjectOfType<AdsModule>().Controller.ShowRewardedAd("tapEvent_" + _tapEvent.Model.Key + "_x" + _tapEvent.Model.VideoRewardMultiplier, reward);
        }

        public void VideoNotAvailable()
        {
            GameAudioController.Instance.PlayWarningSound();

            _videoNotAvailableWarning.Show();
        }

        #endregion

    }
}
