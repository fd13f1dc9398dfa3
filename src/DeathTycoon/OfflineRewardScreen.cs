/*
 * Popup for offline earnings. It slides in an overlay, a reward panel and a character, then
 * animates a slider of time away against the maximum offline time while the reward text counts up.
 * After that it offers a rewarded video that multiplies the reward. OfflineRewardView creates it,
 * passes itself through Setup(context) before any other call, registers it with ViewManager, and
 * destroys it when Close reaches HideEnd. Hide plays the plain reward effect at screen centre. A
 * rewarded video adds the extra currency and closes with the larger amount.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;

namespace com.RalleVel.DeathTycoon
{
    public class OfflineRewardScreen : ScreenBehaviour
    {
        #region Variables

#pragma warning disable 0649

        [SerializeField]
        private Image _overlayImage;
        [SerializeField]
        private RectTransform _rewardPanel;
        [SerializeField]
        private Image _characterImage;
        [SerializeField]
        private Slider _offlineTimeSlider;
        [SerializeField]
        private Image _offlineTimeMaxFill;
        [SerializeField]
        private TMP_Text _offlineTimeText;
        [SerializeField]
        private TMP_Text _offlineMaxTimeText;
        [SerializeField]
        private TMP_Text _rewardText;
        [SerializeField]
        private Button _watchVideoButton;
        [SerializeField]
        private TMP_Text _watchVideoButtonText;
        [SerializeField]
        private Warning _videoNotAvailableWarning;
        [SerializeField]
        private EventTrigger _hideTrigger;

        #endregion

        #region Variables

        /// <summary>
        /// Set by Setup(OfflineRewardView) and read by nearly every method, so it must be set
        /// before Show or Setup(time, reward).
        /// </summary>
        private OfflineRewardView _context;

        /// <summary>
        /// This is the amount shown and used for the currency effect; it is multiplied in place
        /// once a video grants its reward.
        /// </summary>
        private double _offlineReward;
        private double _offlineTime;

        /// <summary>
        /// Guards Show, Hide and Close, so repeated calls during an animation do nothing.
        /// </summary>
        private bool _isVisible;

        #endregion

        #region Events & Callbacks

        public override event System.Action OnShow;
        public override event System.Action OnHide;

        private void OnDestroy()
        {
            // Removes all three ad handlers in case the screen is destroyed while an ad request or
            // playback is still pending.
            if (_context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
                _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
            }
        }

        #endregion

        #region Methods

        private void Close(bool rewarded)
        {
            if (_isVisible)
            {
                // Clearing the flag first turns any second Close into a no-op.
                _isVisible = false;
                // The screen leaves ViewManager as the exit animation starts. The hide trigger is
                // disabled so it can't fire again mid-exit.
                _context.HideStart();
                _hideTrigger.gameObject.SetActive(false);

                // All four exit tweens run together. The overlay fades in 0.2 s, the button and
                // panel slide right in 0.2 s, and the character drops to y -1060 in 0.3 s, so
                // completion comes after 0.3 s.
                DOTween.Sequence().Append(_overlayImage.DOFade(0f, 0.2f)).Join(_watchVideoButton.RectTransform.DOAnchorPos(new Vector2(1570f, 370f), 0.2f)).Join(_rewardPanel.DOAnchorPos(new Vector2(1380, 330f), 0.2f)).Join(_characterImage.rectTransform.DOAnchorPosY(-1060f, 0.3f))
                    .OnComplete(() =>
                    {
                        _overlayImage.gameObject.SetActive(false);
                        _watchVideoButton.gameObject.SetActive(false);
                        _rewardPanel.gameObject.SetActive(false);
                        _characterImage.gameObject.SetActive(false);
                        _offlineTimeMaxFill.gameObject.SetActive(false);

                        // Only the video path plays the currency effect here, from the reward
                        // text's position; Hide has already played it for the plain close.
                        if (rewarded)
                            _context.EconomyView.SoftCurrencyExplossion(_offlineReward, _rewardText.transform.position);

                        // HideEnd destroys this screen and unlocks camera dragging. Unity's
                        // Destroy takes effect at the end of the frame, so OnHide still runs on
                        // this instance.
                        _context.HideEnd();

                        OnHide?.Invoke();
                    });
            }
        }

        private void SetWatchVideoButton()
        {
            // The button is enabled only while a rewarded ad is ready.
            _watchVideoButton.Enabled = _context.AdsModule.Controller.IsRewardedAdReady;
        }

        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            // A failed request ends the flow. Both handlers are removed, so a later WatchVideo
            // subscribes again without duplicates.
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
        }

        private void AdsLocator_OnRewardedAdStart()
        {
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            // Once the ad starts, the screen stops listening for start and failure and listens for
            // the close result instead.
            _context.AdsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            if (rewarded)
            {
                // Adds only the extra part of the multiplied reward. With a reward of 100 and a
                // multiplier of 3, 200 is added and saved, and _offlineReward becomes 300 for the
                // closing effect. An unrewarded close leaves the screen open.
                _context.GeneratorsModule.CollectCurrency.Add(_offlineReward * (_context.GeneratorsModule.Offline.OfflineRewardVideoMultiplicator - 1f));
                _context.GeneratorsModule.CollectCurrency.Context.Persistence.SaveAsync();
                _offlineReward *= _context.GeneratorsModule.Offline.OfflineRewardVideoMultiplicator;
                Close(true);
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SetWatchVideoButton();
        }

        public void Setup(OfflineRewardView context)
        {
            _context = context;
        }

        public void Setup(double offlineTime, double offlineReward)
        {
            _offlineTime = offlineTime;
            _offlineReward = offlineReward;
            // Builds the maximum-time label from the configured maximum offline time, using
            // StoreView's unit strings for seconds through days.
            _offlineMaxTimeText.text = string.Format(ScriptLocalization.Get("OfflineReward.Max"), BigNumbersHelper.FormatAsTime(_context.GeneratorsModule.Offline.MaxOfflineTime, false, StoreView.SecondsString, StoreView.MinutesString, StoreView.HoursString, StoreView.DaysString));
        }

        public bool Show(double offlineTime, double offlineReward)
        {
            Setup(offlineTime, offlineReward);

            return Show();
        }

        /// <summary>
        /// Returns false without changes if the screen is already visible. The view uses the result
        /// to decide whether to lock the camera and register the screen.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Places every element at its start state: a transparent overlay, the panel off to
                // the left, the character below, and the button at scale zero.
                _overlayImage.color = new Color(0f, 0f, 0f, 0f);
                _watchVideoButtonText.text = string.Format(ScriptLocalization.Get("AdReward.MultiplierInfo"), _context.GeneratorsModule.Offline.OfflineRewardVideoMultiplicator);
                _rewardPanel.anchoredPosition = new Vector2(-1380, 200f);
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060f);
                _watchVideoButton.RectTransform.anchoredPosition = new Vector2(190f, 325f);
                _watchVideoButton.transform.localScale = Vector3.zero;
                float maxOfflineTime = _context.GeneratorsModule.Offline.MaxOfflineTime;
                // As the slider moves, its value is converted back to time and the reward is
                // scaled to match. With 3600 s offline, a reward of 500 and a maximum of 7200 s, a
                // value of 0.25 gives 1800 s and shows 250.
                _offlineTimeSlider.onValueChanged.AddListener(delegate (float value)
                {
                    float time = _offlineTimeSlider.value * maxOfflineTime;
                    _offlineTimeText.text = BigNumbersHelper.FormatAsTime(time);
                    _rewardText.text = string.Format(ScriptLocalization.Get("OfflineReward.Reward"), BigNumbersHelper.FormatWithSuffix((time / _offlineTime) * _offlineReward));
                });

                _overlayImage.gameObject.SetActive(true);
                _rewardPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);
                _hideTrigger.gameObject.SetActive(false);

                // The overlay fade and the panel and character entrances run together. After them,
                // the slider animates for 1 s to BigNumbersHelper.GetProgress of the offline time
                // against the maximum.
                DOTween.Sequence().Append(_overlayImage.DOFade(0.8f, 0.2f)).Join(_rewardPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3f).SetEase(Ease.OutBack)).Join(_characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack)).Append(_offlineTimeSlider.DOValue(BigNumbersHelper.GetProgress(_offlineTime, maxOfflineTime), 1))
                    .OnComplete(() => 
                    {
                        // The final texts are set from exact values, so the display ends on the
                        // full reward whatever the listener last wrote.
                        _offlineTimeText.text = BigNumbersHelper.FormatAsTime(_offlineTimeSlider.value * maxOfflineTime);

                        // The max marker appears only when the time away reached or passed the
                        // maximum.
                        if (_offlineTime >= maxOfflineTime)
                        {
                            _offlineTimeMaxFill.gameObject.SetActive(true);
                        }

                        _rewardText.text = string.Format(ScriptLocalization.Get("OfflineReward.Reward"), BigNumbersHelper.FormatWithSuffix(_offlineReward));

                        _watchVideoButton.gameObject.SetActive(true);

                        // The hide trigger is enabled only after the button has scaled in, so the
                        // screen can't be dismissed mid-intro.
                        _watchVideoButton.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).OnComplete(() => 
                        {
                            _hideTrigger.gameObject.SetActive(true);
                        });
                    });

                // OnShow fires as soon as the intro starts, not when it ends.
                OnShow?.Invoke();

                return true;
            }
            else
                return false;
        }

        public override void Hide()
        {
            if (_isVisible)
            {
                _hideTrigger.gameObject.SetActive(false);
                // Plays the reward effect at the centre of the main camera's view right away.
                // Close(false) follows 0.5 s later without a second effect, with the delayed call
                // tied to the panel's GameObject.
                _context.EconomyView.SoftCurrencyExplossion(_offlineReward, Camera.main.ViewportToWorldPoint(new Vector3(.5f, .5f, 0f)));

                MEC.Timing.CallDelayed(0.5f, () =>
                {
                    Close(false);
                }, _rewardPanel.gameObject);
            }
        }

        public void WatchVideo()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            // Subscribes before requesting, shows the waiting view, then asks for a rewarded ad
            // tagged with the multiplier, such as offlineReward_x3. The result comes back through
            // the handlers above.
            _context.AdsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
            _context.RequestAdView.Show();
            AdReward reward = new AdReward(AdReward.ECategory.VirtualCurrency, "GRIND", "COIN", 0);
            _context.AdsModule.Controller.ShowRewardedAd(string.Format("offlineReward_x{0}", _context.GeneratorsModule.Offline.OfflineRewardVideoMultiplicator), reward);
        }

        public void VideoNotAvailable()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
            // Only plays a sound and shows the warning; the ad flow is not touched.
            _videoNotAvailableWarning.Show();
        }

        #endregion
    }
}
