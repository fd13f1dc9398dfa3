/*
 * Shows the result panel after a tap event ends and lets the player either collect the reward or
 * watch a rewarded ad for a multiplied one. EndTapEventView creates the screen, passes itself
 * through Setup, and then calls Show(TapEvent). That call fills the texts and slides the panel,
 * the character and the video button in. Hide plays a currency burst and closes after a delay. The
 * ad path subscribes to the ads controller's events in stages and closes with a reward burst only
 * when the ad reports a reward. Close has the view drop the screen from the view manager first and
 * destroy it once the exit tween finishes.
 */
using com.RalleVel.GameFramework;
using DG.Tweening;
using I2.Loc;
using MEC;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class EndTapEventScreen : ScreenBehaviour
    {
        [SerializeField]
        private Image _overlayImage;

        [SerializeField]
        private EventTrigger _hideTrigger;

        [SerializeField]
        private Image _characterImage;
        [SerializeField]
        private RectTransform _tapEventEndPanel;

        [SerializeField]
        private TMP_Text _rewardTitleText;

        [SerializeField]
        private TMP_Text _rewardText;

        [SerializeField]
        private Button _watchVideoButton;

        [SerializeField]
        private TMP_Text _watchVideoButtonText;

        [SerializeField]
        private Warning _videoNotAvailableWarning;

        /// <summary>
        /// Owning view, assigned by Setup(EndTapEventView). The ads, economy, camera and tap-event
        /// modules are all reached through it, so Setup must run before Show or WatchVideo.
        /// </summary>
        private EndTapEventView _context;
        public override event Action OnShow;
        public override event Action OnHide;

        /// <summary>
        /// Set by Show and cleared at the start of Close. A second Show returns false, and repeat
        /// Close calls return at once.
        /// </summary>
        private bool _isVisible;


        /// <summary>
        /// Event being summarised; set by Setup(TapEvent) and read for reward type, amount,
        /// character sprite and ad parameters.
        /// </summary>
        protected TapEvent _tapEvent;

        /// <summary>
        /// Detaches all three ad handlers in case the screen is destroyed while an ad request or
        /// playback is still pending.
        /// </summary>
        private void OnDestroy()
        {
            if (_context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
                _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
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
            // Only the two currency types produce a burst; other types show nothing here.
            switch (this._tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    // Viewport point (0.5, 0.5) is the centre of the camera's view, so the reward
                    // burst starts at the middle of the screen.
                    _context.EconomyView.SoftCurrencyExplossion(this._tapEvent.TapsReward, _context.CameraDrag.Camera.ViewportToWorldPoint(new Vector3(500f / 1000f, 500f / 1000f)));
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _context.EconomyView.HardCurrencyExplossion(this._tapEvent.TapsReward, _context.CameraDrag.Camera.ViewportToWorldPoint(new Vector3(500f / 1000f, 500f / 1000f)));
                    break;
            }
        }

        private void SetWatchVideoButton()
        {
            _watchVideoButton.Enabled = _context.AdsModule.Controller.IsRewardedAdReady;
        }

        /// <summary>
        /// Checks _isVisible and clears it immediately, so overlapping calls run the exit tween
        /// once. HideStart runs before the tween, so the view manager stops listing the screen
        /// while it animates out.
        /// </summary>
        protected void Close(bool rewarded)
        {
            if (!_isVisible)
            {
                return;
            }
            _isVisible = false;
            _context.HideStart();
            _hideTrigger.gameObject.SetActive(false);
            // The overlay, button and panel tween together for 0.2 s while the character drops
            // over 0.3 s, so OnComplete fires after the longest, 0.3 s.
            DOTween.Sequence()
                .Append(_overlayImage.DOFade(0f, 0.2f))
                .Join(_watchVideoButton.RectTransform.DOAnchorPos(new Vector2(1570f, 390f), 0.2f))
                .Join(_tapEventEndPanel.DOAnchorPos(new Vector2(1380f, 330f), 0.2f))
                .Join(_characterImage.rectTransform.DOAnchorPosY(-1230f, 0.3f))
                .OnComplete(delegate
                {
                    _overlayImage.gameObject.SetActive(false);
                    _watchVideoButton.gameObject.SetActive(false);
                    _tapEventEndPanel.gameObject.SetActive(false);
                    _characterImage.gameObject.SetActive(false);
                    // A rewarded close from the ad path plays its burst from screen centre. Hide
                    // has already played its own burst, so Close(false) skips it.
                    if (rewarded)
                    {
                        ShowReward();
                    }

                    // Clearing and notifying TapEventsView happen before HideEnd, because HideEnd
                    // destroys this object and nulls the view's reference to it; OnHide is raised
                    // last.
                    ClearTapEventValues();
                    _context.TapEventsView.TapEventHide();
                    _context.HideEnd();
                    if (OnHide != null)
                    {
                        OnHide();
                    }
                });
        }

        /// <summary>
        /// A failed request leaves the screen open and removes both first-stage handlers, so a
        /// later WatchVideo starts from a clean subscription state.
        /// </summary>
        protected void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
        }

        /// <summary>
        /// Once the ad starts, the start and fail handlers are swapped for the close handler, so
        /// only the outcome of this ad is handled.
        /// </summary>
        protected void AdsLocator_OnRewardedAdStart()
        {
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            _context.AdsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        /// <summary>
        /// Unsubscribes on any close. Only a rewarded close applies the video reward and closes the
        /// screen, so an unrewarded close leaves it open.
        /// </summary>
        protected void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
            if (rewarded)
            {
                _tapEvent.ApplyVideoReward();
                Close(true);
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SetWatchVideoButton();
        }

        /// <summary>
        /// Must be called after instantiation; EndTapEventView does this when it lazily creates the
        /// screen.
        /// </summary>
        public void Setup(EndTapEventView context)
        {
            _context = context;
        }

        /// <summary>
        /// Fills the title and, for the two currency types, a coloured reward line with the amount
        /// formatted by BigNumbersHelper. Other types leave the reward text as last cleared.
        /// </summary>
        protected void Setup(TapEvent tapEvent)
        {
            _tapEvent = tapEvent;
            _rewardTitleText.text = _tapEvent.Model.RewardTitle;
            switch (_tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    _rewardText.text = $"<color=#F7DA00><sprite name=\"SoftCurrency\"> {BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward, false)}</color>";
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _rewardText.text = $"<color=#D34161><sprite name=\"HardCurrency\"> {BigNumbersHelper.FormatWithSuffix(_tapEvent.TapsReward, false)}</color>";
                    break;
            }
        }

        public bool Show(TapEvent tapEvent)
        {
            Setup(tapEvent);
            return Show();
        }

        /// <summary>
        /// Returns false without side effects when already visible, which lets EndTapEventView skip
        /// registering the screen twice. Relies on _tapEvent having been set by Setup(TapEvent).
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                Singleton<GameAudioController>.Instance.PlayGameMusic(true);
                // The multiplier shown on the button comes from the module's current event rather
                // than from _tapEvent.
                _watchVideoButtonText.text = string.Format(ScriptLocalization.Get("AdReward.MultiplierInfo"), _context.TapEventsModule.Controller.CurrentEvent.Model.VideoRewardMultiplier);
                // Every element is reset to its start pose before tweening in: the panel to the
                // left, the character below and the button scaled to zero. Each Show therefore
                // starts from the same layout.
                _tapEventEndPanel.anchoredPosition = new Vector2(-1380f, 200f);
                _characterImage.sprite = _tapEvent.Model.CharacterSprite;
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1230f);
                _watchVideoButton.RectTransform.anchoredPosition = new Vector2(190f, 325f);
                _watchVideoButton.RectTransform.localScale = Vector3.zero;
                _overlayImage.gameObject.SetActive(true);
                _tapEventEndPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);
                _tapEventEndPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3f).SetEase(Ease.OutBack);
                // The video button scales in and _hideTrigger is activated only after the
                // character tween finishes, so neither is usable during the intro.
                _characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate
                {
                    _watchVideoButton.gameObject.SetActive(true);
                    _watchVideoButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                    _hideTrigger.gameObject.SetActive(true);
                });
                if (OnShow != null)
                {
                    OnShow();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does not clear _isVisible itself. It deactivates _hideTrigger, bursts the base reward
        /// from the video button text, then calls Close(false) after 0.5 s. Binding the delay to
        /// the panel's GameObject lets MEC drop the callback if that object is destroyed first.
        /// </summary>
        public override void Hide()
        {
            if (!_isVisible)
            {
                return;
            }
            _hideTrigger.gameObject.SetActive(false);
            Singleton<GameAudioController>.Instance.PlayCloseButtonSound();
            switch (this._tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    _context.EconomyView.SoftCurrencyExplossion(this._tapEvent.TapsReward, _watchVideoButtonText.transform.position);
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    _context.EconomyView.HardCurrencyExplossion(this._tapEvent.TapsReward, _watchVideoButtonText.transform.position);
                    break;
            }
            Timing.CallDelayed(0.5f, delegate
            {
                Close(false);
            }, _tapEventEndPanel.gameObject);
        }

        /// <summary>
        /// Registers the first-stage handlers before requesting the ad so its start or failure is
        /// caught, and shows the request view meanwhile.
        /// </summary>
        public void WatchVideo()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            _context.AdsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
            _context.RequestAdView.Show();
            GameFramework.Ads.AdReward adReward = null;
            switch (_tapEvent.Model.Type)
            {
                case TapEventModel.ETapEventType.SoftCurrencyIncome:
                    adReward = new GameFramework.Ads.AdReward(GameFramework.Ads.AdReward.ECategory.VirtualCurrency, "GRIND", "COIN", 0L);
                    break;
                case TapEventModel.ETapEventType.HardCurrencyChance:
                    // The hard-currency amount is the part above one times the reward. For
                    // example, TapsReward 40 with a multiplier of 3 gives 40 × 2 = 80; the cast
                    // truncates any fraction.
                    adReward = new GameFramework.Ads.AdReward(GameFramework.Ads.AdReward.ECategory.VirtualCurrency, "PREMIUM", "GEM", (long)(_tapEvent.TapsReward * (_tapEvent.Model.VideoRewardMultiplier - 1f)));
                    break;
                default:
                    break;
            }
            // The placement string joins the model key and multiplier; for example, key K with
            // multiplier 2 gives tapEvent_K_x2.
            _context.AdsModule.Controller.ShowRewardedAd($"tapEvent_{_tapEvent.Model.Key}_x{_tapEvent.Model.VideoRewardMultiplier}", adReward);
        }

        public void VideoNotAvailable()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
            _videoNotAvailableWarning.Show();
        }
    }
}
