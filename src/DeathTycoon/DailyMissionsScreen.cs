/*
 * Shows the daily missions popup. DailyMissionsView creates this screen and calls Setup. Setup
 * binds each MissionPanel to a current mission, sets the chest from the controller's completion
 * and claim flags, and subscribes to the controller's completion and reset events. Show and Hide
 * run DOTween open and close animations. While the screen is open it is registered with
 * UpdateManager, so OnUpdate refreshes the countdown header each frame. Hide calls the view's
 * HideStart first and HideEnd when its tween completes; HideEnd destroys this object, which is why
 * OnDestroy releases every subscription.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Screen for <see cref="DailyMissionsPanel"/>.
    /// </summary>
    public class DailyMissionsScreen : ScreenBehaviour, IUpdatable
    {
        /// <summary>
        /// Faded to 0.8 alpha on show and back to 0 on hide.
        /// </summary>
        [SerializeField]
        private Image _overlayImage;
        [SerializeField]
        private RectTransform _characterPanel;
        [SerializeField]
        private RectTransform _dailyMissionsPanel;
        [SerializeField]
        private RectTransform _contentPanel;
        [SerializeField]
        private TMP_Text _titleText;
        [SerializeField]
        private Button _claimRewardButton;
        [SerializeField]
        private Image _staticChestImage;
        [SerializeField]
        private RectTransform _animatedChestContainer;
        [SerializeField]
        private Button _closeButton;
        /// <summary>
        /// Paired with the controller's CurrentMissions by index. Missions past the last panel are
        /// not shown, and panels past the last mission are never set up.
        /// </summary>
        [SerializeField]
        private MissionPanel[] _missionsPanels;

        private DailyMissionsView _context;
        private UpdateNodeInfo _updateNode;
        /// <summary>
        /// Keeps Show and Hide from running twice. It also tells a missions reset whether the panel
        /// refresh has to wait.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Instantiated from the reward's prefab inside the animated chest container during Setup.
        /// Show starts its idle animation only while a reward is waiting to be claimed.
        /// </summary>
        private CardsPackAnimationController _cardsPackAnimation;

        public DailyMissionsView Context { get { return _context; } }

        public override event System.Action OnShow;
        public override event System.Action OnHide;

        public UpdateNodeInfo UpdateNode
        {
            get
            {
                return _updateNode;
            }

            set
            {
                _updateNode = value;
            }
        }

        #region BetterBehaviours

        /// <summary>
        /// Runs when the view's HideEnd destroys the screen. The HasInstance check covers teardown
        /// after the UpdateManager is already gone. The OpenCardsPacksView unsubscription releases
        /// a deferred reset that was still waiting.
        /// </summary>
        private void OnDestroy()
        {
            // DailyMissionsScreen.
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }

            // DailyMissionsModule
            if (_context.DailyMissionsModule != null)
            {
                _context.DailyMissionsModule.Controller.OnAllMissionsComplete -= DailyMissionsController_OnAllMissionsComplete;
                _context.DailyMissionsModule.Controller.OnDailyMissionsReset -= DailyMissionsController_OnDailyMissionsReset;
            }

            // OpenCardsPacksView.
            if (_context.OpenCardsPacksView != null)
            {
                _context.OpenCardsPacksView.OnHide -= OpenCardsPacksView_OnHide;
            }
        }

        #endregion

        #region Update

        public void OnUpdate()
        {
            SetTime();
        }

        /// <summary>
        /// A negative time left is clamped to 0, so the header shows zero instead of a negative
        /// countdown. The formatted time fills the placeholder in the localized "Missions.Header"
        /// string.
        /// </summary>
        private void SetTime()
        {
            long totalSeconds = System.Math.Max(0, _context.DailyMissionsModule.Controller.GetNextDailyMissionsTimeLeft());
            _titleText.text = string.Format(ScriptLocalization.Get("Missions.Header"), BigNumbersHelper.FormatAsTime(totalSeconds, true, "s", "m", "h", "d"));
        }

        #endregion

        #region Misc

        /// <summary>
        /// Uses the same index pairing as Setup, but calls SetNewMission, which slides each active
        /// panel out and back in with its new mission.
        /// </summary>
        private void ResetMissions()
        {
            for (int i = 0; i < _context.DailyMissionsModule.Controller.CurrentMissions.Length; i++)
            {
                if (i >= _missionsPanels.Length)
                {
                    break;
                }

                _missionsPanels[i].SetNewMission(_context.DailyMissionsModule.Controller.CurrentMissions[i]);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Swaps the static closed chest for the animated one and enables the claim button.
        /// </summary>
        private void DailyMissionsController_OnAllMissionsComplete()
        {
            // Close chest.
            _staticChestImage.ChangeActive(false);
            _animatedChestContainer.ChangeActive(true);

            _claimRewardButton.Enabled = true;
        }

        /// <summary>
        /// If this screen is open while the cards-pack view is showing, the panel refresh waits
        /// until that view hides, so new missions don't slide in underneath it. Otherwise the
        /// panels refresh now. In both cases the chest goes back to the static closed icon and
        /// claiming is disabled. Because _isVisible is checked first, IsVisible is only read when
        /// this screen is open.
        /// </summary>
        private void DailyMissionsController_OnDailyMissionsReset()
        {
            if (_isVisible && _context.OpenCardsPacksView.IsVisible)
            {
                _context.OpenCardsPacksView.OnHide += OpenCardsPacksView_OnHide;
            }
            else
            {
                ResetMissions();
            }

            // Close chest.
            _animatedChestContainer.ChangeActive(false);
            _staticChestImage.sprite = _context.DailyMissionsModule.Controller.Reward.CloseIcon;
            _staticChestImage.ChangeActive(true);

            _claimRewardButton.Enabled = false;
        }

        /// <summary>
        /// A one-shot handler: it removes itself first, so later hides of the cards view don't
        /// reset the panels again.
        /// </summary>
        private void OpenCardsPacksView_OnHide()
        {
            _context.OpenCardsPacksView.OnHide -= OpenCardsPacksView_OnHide;
            ResetMissions();
        }

        #endregion

        /// <summary>
        /// Must run before Show, since Show, SetTime and the event handlers all read _context.
        /// Steps run in order: create the pack animation, bind panels, set the chest state, draw
        /// the time, subscribe to events.
        /// </summary>
        public void Setup(DailyMissionsView context)
        {
            _context = context;
            _cardsPackAnimation = Object.Instantiate<CardsPackAnimationController>(_context.DailyMissionsModule.Controller.Reward.CardsPackPrefab, _animatedChestContainer);
            // Centres the instantiated pack animation in its container.
            _cardsPackAnimation.RectTransform.anchoredPosition = Vector2.zero;

            for (int i = 0; i < _context.DailyMissionsModule.Controller.CurrentMissions.Length; i++)
            {
                if (i >= _missionsPanels.Length)
                {
                    break;
                }

                _missionsPanels[i].Setup(this, _context.DailyMissionsModule.Controller.CurrentMissions[i]);
            }

            // Set chest.
            if (_context.DailyMissionsModule.Controller.AllDailyMissionsCompleted)
            {
                if (_context.DailyMissionsModule.Controller.RewardClaimed)
                {
                    // Open chest.
                    _animatedChestContainer.ChangeActive(false);
                    _staticChestImage.sprite = _context.DailyMissionsModule.Controller.Reward.OpenIcon;
                    _staticChestImage.ChangeActive(true);
                    _claimRewardButton.Enabled = false;
                }
                else
                {
                    // Close chest.
                    _staticChestImage.ChangeActive(false);
                    _animatedChestContainer.ChangeActive(true);
                    _claimRewardButton.Enabled = true;
                }
            }
            else
            {
                // Close chest.
                _animatedChestContainer.ChangeActive(false);
                _staticChestImage.sprite = _context.DailyMissionsModule.Controller.Reward.CloseIcon;
                _staticChestImage.ChangeActive(true);

                _claimRewardButton.Enabled = false;
            }

            // Update time.
            SetTime();

            // Events.
            _context.DailyMissionsModule.Controller.OnAllMissionsComplete += DailyMissionsController_OnAllMissionsComplete;
            _context.DailyMissionsModule.Controller.OnDailyMissionsReset += DailyMissionsController_OnDailyMissionsReset;
        }

        #region Screens

        /// <summary>
        /// Returns true only when the screen goes from hidden to shown. DailyMissionsView.Show uses
        /// that result to decide whether to lock the camera and register with ViewManager.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

                // The content starts flattened (y scale 0) and grows to full size in 0.3s. The
                // chest container starts at zero scale and only grows if a reward is pending.
                _contentPanel.localScale = new Vector3(1, 0, 1);
                _animatedChestContainer.localScale = Vector3.zero;

                // The buttons stay hidden until the content tween completes, then pop from scale 0
                // to 1.
                _claimRewardButton.ChangeActive(false);
                _closeButton.ChangeActive(false);

                _overlayImage.ChangeActive(true);
                _dailyMissionsPanel.ChangeActive(true);

                Singleton<UpdateManager>.Instance.Add(this);

                // Tween.
                _overlayImage.DOFade(0.8f, 0.2f);
                _contentPanel.DOScale(1, 0.3f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    _claimRewardButton.RectTransform.localScale = Vector3.zero;
                    _closeButton.RectTransform.localScale = Vector3.zero;

                    _claimRewardButton.ChangeActive(true);
                    _closeButton.ChangeActive(true);

                    // The character panel is reset to y 0, then slides up to 950.
                    _characterPanel.anchoredPosition = new Vector2(_characterPanel.anchoredPosition.x, 0);
                    _characterPanel.ChangeActive(true);

                    _characterPanel.DOAnchorPosY(950, 0.2f)
                    .SetEase(Ease.OutBack);

                    _claimRewardButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
                    _closeButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack);

                    // Only a pending, unclaimed reward grows the chest to 0.42 scale and starts
                    // its idle animation. Otherwise the container stays at scale zero.
                    if (_context.DailyMissionsModule.Controller.AllDailyMissionsCompleted && !_context.DailyMissionsModule.Controller.RewardClaimed)
                    {
                        _animatedChestContainer.DOScale(0.42f, 0.2f).SetEase(Ease.OutBack);
                        _cardsPackAnimation.StartIdleCloseAnimation();
                    }
                });

                // OnShow is raised right away, before the opening tween finishes.
                if (OnShow != null)
                {
                    OnShow.Invoke();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// HideStart removes the screen from ViewManager at once. The UpdateManager removal and
        /// HideEnd wait for the sequence to complete, so the countdown keeps updating during the
        /// close animation. After HideEnd the object is destroyed.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;

                _context.HideStart();

                Singleton<GameAudioController>.Instance.PlayCloseButtonSound();

                _claimRewardButton.ChangeActive(false);
                _closeButton.ChangeActive(false);

                // Join runs the three tweens in parallel, so the sequence lasts 0.3s, the length
                // of its longest tween.
                DOTween.Sequence()
                .Append(_overlayImage.DOFade(0, 0.3f))
                .Join(_characterPanel.DOAnchorPosY(0, 0.2f))
                .Join(_contentPanel.DOScale(0, 0.3f).SetEase(Ease.InBack))
                .OnComplete(() =>
                {
                    _overlayImage.ChangeActive(false);
                    _characterPanel.ChangeActive(false);
                    _dailyMissionsPanel.ChangeActive(false);

                    if (Singleton<UpdateManager>.HasInstance)
                    {
                        Singleton<UpdateManager>.Instance.Remove(this);
                    }

                    _context.HideEnd();

                    if (OnHide != null)
                    {
                        OnHide();
                    }
                });
            }
        }

        #region Rewards

        /// <summary>
        /// The button is disabled first so the reward can't be claimed twice. The controller
        /// returns the pack and item counts through out parameters. They are wrapped in a one-entry
        /// dictionary because OpenCardsPacksView.Show takes packs keyed by controller. The chest
        /// then switches to the open icon.
        /// </summary>
        public void ClaimReward()
        {
            Singleton<GameAudioController>.Instance.PlayClaimButtonSound();
            _claimRewardButton.Enabled = false;

            _context.DailyMissionsModule.Controller.ClaimReward(out CardsPackController cardsPack, out Dictionary<CardModel, int> itemsRewarded);

            var cardsPacks = new Dictionary<CardsPackController, Dictionary<CardModel, int>>();
            cardsPacks.Add(cardsPack, itemsRewarded);
            _context.OpenCardsPacksView.Show(cardsPacks);

            // Open chest.
            _animatedChestContainer.ChangeActive(false);
            _staticChestImage.sprite = _context.DailyMissionsModule.Controller.Reward.OpenIcon;
            _staticChestImage.ChangeActive(true);
        }

        /// <summary>
        /// Only plays the warning sound; no state changes.
        /// </summary>
        public void ClaimRewardWarning()
        {
            Singleton<GameAudioController>.Instance.PlayWarningSound();
        }

        #endregion

        #endregion
    }
}
