/*
 * A modal that presents a dynamic interactive element's reward and offers a rewarded ad, then
 * animates out and reports through onEnd whether the ad paid out. The owning
 * DynamicInteractiveElementRewardView must call Setup(context) first, because ads, the ad request
 * view and the HideStart/HideEnd steps all go through _context, and Setup(element, onEnd) must
 * come before Show(). Ad progress is tracked by handlers that swap themselves: WatchVideo attaches
 * start and failure listeners, and a start replaces them with the close listener. A rewarded close
 * ends the screen, while an unrewarded one only refreshes the button.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using DG.Tweening;
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElementRewardScreen : ScreenBehaviour
    {
        [SerializeField]
        private Image _overlayImage = default;

        [SerializeField]
        private RectTransform _rewardPanel = default;

        [SerializeField]
        private Image _characterImage = default;

        [SerializeField]
        private TMP_Text _titleText = default;

        [SerializeField]
        private TMP_Text _rewardText = default;

        [SerializeField]
        private Button _watchVideoButton = default;

        [SerializeField]
        private TMP_Text _watchVideoButtonText = default;

        [SerializeField]
        private Warning _videoNotAvailableWarning = default;

        [SerializeField]
        private Color _softCurrencyTextColor = default;

        [SerializeField]
        private Color _hardCurrencyTextColor = default;

        /// <summary>
        /// The owning view, which gives access to the ads module and request view and handles
        /// ViewManager removal and destruction on close.
        /// </summary>
        private DynamicInteractiveElementRewardView _context;

        /// <summary>
        /// Guards Show and Close, so a second call while already shown or already hidden does
        /// nothing.
        /// </summary>
        private bool _isVisible;

        private DynamicInteractiveElement _dynamicInteractiveElement;

        /// <summary>
        /// Invoked directly after the hide animation, so Setup must set it before any close.
        /// </summary>
        Action<bool> _onEnd;

        #region UI EVENTS
        public override event Action OnShow;

        public override event Action OnHide;

        private void OnDestroy()
        {
            // All three handlers are detached because the screen can be destroyed at any step of
            // the ad flow.
            if(_context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
                _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
            }
        }

        private void Close(bool rewarded)
        {
            if(_isVisible)
            {
                _isVisible = false;
                // Removal from ViewManager happens as the hide starts, before the 0.3 s animation
                // finishes.
                _context.HideStart();

                DOTween.Sequence()
                .Append(_overlayImage.DOFade(0f,0.2f))
                .Join(_watchVideoButton.RectTransform.DOAnchorPos(new Vector2(1570,390),0.2f))
                .Join(_rewardPanel.DOAnchorPos(new Vector2(1380,330),0.2f))
                .Join(_characterImage.rectTransform.DOAnchorPosY(-1060,0.3f))
                .OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);
                    _watchVideoButton.gameObject.SetActive(false);
                    _rewardPanel.gameObject.SetActive(false);
                    _characterImage.gameObject.SetActive(false);
                    // HideEnd destroys this GameObject, but Unity defers Destroy to the end of the
                    // frame, so OnHide and _onEnd below still run.
                    _context.HideEnd();

                    OnHide?.Invoke();

                    _onEnd(rewarded);
                });
            }
        }
        #endregion UI EVENTS

        #region ADS LOCATOR EVENTS

        private void SetWatchVideoButton()
        {
            _watchVideoButton.Enabled = _context.AdsModule.Controller.IsRewardedAdReady;
        }

        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            // A failed request drops both pending listeners; the close listener was never
            // attached, so the screen stays open for another try.
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
        }

        private void AdsLocator_OnRewardedAdStart()
        {
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            // Close is only watched once the ad has actually started.
            _context.AdsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            if (rewarded)
            {
                Close(true);
            }
            else
            {
                // An unrewarded close keeps the screen open and re-reads ad readiness for the
                // button.
                SetWatchVideoButton();
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SetWatchVideoButton();
        }

        #endregion ADS LOCATOR EVENTS

        public void Setup(DynamicInteractiveElementRewardView context)
        {
            _context = context;
        }

        public void Setup(DynamicInteractiveElement dynamicInteractiveElement, Action<bool> onEnd)
        {
            _dynamicInteractiveElement = dynamicInteractiveElement;
            _onEnd = onEnd;

            // The localized title template takes the element's name as its {0} argument.
            _titleText.text = string.Format(ScriptLocalization.Get("DynamicInteractiveElement.Reward.Title"), _dynamicInteractiveElement.Name);

            switch (_dynamicInteractiveElement.Model.RewardType)
            {
                case DynamicInteractiveElementModel.ERewardType.SoftCurrency:
                    _rewardText.color = _softCurrencyTextColor;
                    _rewardText.text = string.Format("<sprite name=SoftCurrency>{0}", BigNumbersHelper.FormatWithSuffix(_dynamicInteractiveElement.Reward));
                    break;
                case DynamicInteractiveElementModel.ERewardType.HardCurrency:
                    _rewardText.color = _hardCurrencyTextColor;
                    _rewardText.text = string.Format("<sprite name=HardCurrency>{0}", BigNumbersHelper.FormatWithSuffix(_dynamicInteractiveElement.Reward));
                    break;
                // Other reward types leave the reward text and color as they were.
                default:
                    break;
            }
        }

        public bool Show(DynamicInteractiveElement dynamicInteractiveElement, Action<bool> onEnd)
        {
            Setup(dynamicInteractiveElement, onEnd);
            return Show();
        }

        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // The button label shows the ad multiplier through a localized template.
                _watchVideoButtonText.text = string.Format(ScriptLocalization.Get("AdReward.MultiplierInfo"), _dynamicInteractiveElement.Model.AdMultiplierValue);

                // Every element is reset to its off-screen start on each show, because Close
                // leaves them elsewhere: the panel left at x -1380, the character below at y -1060
                // and the button shrunk to zero.
                _overlayImage.color = new Color(0, 0, 0, 0);
                _rewardPanel.anchoredPosition = new Vector2(-1380, 200);
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060);
                _watchVideoButton.RectTransform.anchoredPosition = new Vector2(190, 325);
                _watchVideoButton.RectTransform.localScale = Vector3.zero;

                _overlayImage.gameObject.SetActive(true);
                _rewardPanel.gameObject.SetActive(true);
                _characterImage.gameObject.SetActive(true);
                _watchVideoButton.gameObject.SetActive(true);

                // Overlay, panel and character animate together for 0.3 s, then the button scales
                // in over 0.2 s, about 0.5 s in all; OnShow fires at once, not when this ends.
                DOTween.Sequence()
                    .Append(_overlayImage.DOFade(0.8f, 0.2f))
                    .Join(_rewardPanel.DOAnchorPos(new Vector2(0,265), 0.3f).SetEase(Ease.OutBack))
                    .Join(_characterImage.rectTransform.DOAnchorPosY(-30, 0.3f).SetEase(Ease.OutBack))
                    .Append(_watchVideoButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack));

                OnShow?.Invoke();
                return true;
            }

            return false;
        }

        public override void Hide()
        {
            // Hiding without a reward reports false to onEnd.
            Close(false);
        }

        #region BUTTON EVENTS
        public void WatchVideo()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            // Listeners are attached before the ad request, so they are in place whenever the
            // controller raises them.
            _context.AdsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
            _context.RequestAdView.Show();

            AdReward adReward = null;
            switch (_dynamicInteractiveElement.Model.RewardType)
            {
                case DynamicInteractiveElementModel.ERewardType.SoftCurrency:
                    adReward = new AdReward(AdReward.ECategory.VirtualCurrency, "GRIND", "COIN");
                    break;
                case DynamicInteractiveElementModel.ERewardType.HardCurrency:
                    // Hard currency passes only the extra that the ad adds, so a reward of 10 with
                    // multiplier 3 gives (long)(10 * 2) = 20.
                    adReward = new AdReward(AdReward.ECategory.VirtualCurrency, "PREMIUM", "GEM", (long)(_dynamicInteractiveElement.Reward * (_dynamicInteractiveElement.Model.AdMultiplierValue - 1)));
                    break;
                default:
                    break;
            }

            // The placement name joins reward type and multiplier, as in
            // flyingMonster_HardCurrency_x3, and other reward types pass a null adReward.
            _context.AdsModule.Controller.ShowRewardedAd($"flyingMonster_{_dynamicInteractiveElement.Model.RewardType.ToString()}_x{_dynamicInteractiveElement.Model.AdMultiplierValue}", adReward);
        }

        public void VideoNotAvailable()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
            _videoNotAvailableWarning.Show();
        }
        #endregion BUTTON EVENTS
    }
}
