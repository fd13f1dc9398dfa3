/*
 * Slides in a notice that a generator expansion reward can be claimed, quoting the power
 * multiplier of that building's current expansion. It listens to ExpandGeneratorController's
 * static reward event only after the side panel first reports expansion rewards unlocked. A
 * qualifying event stores the building and shows the notice at once, or waits until the player
 * leaves the boxing_bag or drum screen. The notice hides itself two seconds after sliding in, or
 * when the player goes to the expansions view for that building.
 */
using System;
using DG.Tweening;
using I2.Loc;
using MEC;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Component to control the expand important notice panel.
    /// </summary>
    public class ExpandGeneratorNoticePanel : BetterBehaviour
    {
        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice;

        #endregion

        #region Serialized Fields
        /// <summary>
        /// Raises OnExpansionRewardsUnlocked, which arms this panel to listen for claimable
        /// rewards.
        /// </summary>
        [SerializeField]
        private SidePanel _sidePanel = default;

        [SerializeField]
        private ExpandGeneratorsView _expansionsView = default;

        [SerializeField]
        private RectTransform _noticePanel = default;

        [SerializeField]
        private RectTransform _noticeMessagePanel = default;

        [SerializeField]
        private TMP_Text _messageText = default;
        #endregion

        #region Private Fields
        /// <summary>
        /// Building the notice describes: Show reads it, GoToBuildingExpansion passes it on, and
        /// the end of the hide slide sets it to null.
        /// </summary>
        private ExpandGeneratorController _building;
        /// <summary>
        /// Building held while the notice waits to leave the boxing_bag or drum screen; a later
        /// qualifying event overwrites it, so the most recent building is the one shown.
        /// </summary>
        private ExpandGeneratorController _pendingBuilding;
        /// <summary>
        /// Set at the start of Show and cleared at the start of Hide, so a repeated Show while
        /// visible only refreshes the text.
        /// </summary>
        private bool _isVisible = false;
        /// <summary>
        /// Slide tween in flight, or null once it completes; kept so a new slide can kill the old
        /// one.
        /// </summary>
        private Tweener _panelTweener = null;
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // Both events are static and would keep calling into this component, so their handlers
            // are removed here.
            ExpandGeneratorController.OnCanClaimRewardChange -= Building_OnCanClaimRewardChange;
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
            if (_sidePanel != null)
            {
                _sidePanel.OnExpansionRewardsUnlocked -= SidePanel_OnExpansionRewardsUnlocked;
            }
        }
        private void Start()
        {
            _sidePanel.OnExpansionRewardsUnlocked += SidePanel_OnExpansionRewardsUnlocked;
        }
        #endregion

        #region Public Methods
        private void Setup(ExpandGeneratorController building)
        {
            _building = building;
        }
        public void Show()
        {
            // The text is rebuilt on every call, even while already visible, with the current
            // expansion's multiplier as the localized string's format argument.
            _messageText.text = string.Format(
            ScriptLocalization.Get("BuildingExpansion.Notice"), _building.Expansions[_building.CurrentExpansionIndex].GeneratorPowerMultiplicator);
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing a running hide tween keeps its completion from deactivating the panel
                // and clearing _building just after this show.
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                _noticePanel.gameObject.SetActive(true);
                // Slides the message to anchored X 32 over 0.2 seconds; only on arrival does the
                // two-second auto-hide timer start, tied to the message panel's GameObject.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(32f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                Timing.CallDelayed(2f, AutoHide, _noticeMessagePanel.gameObject);
                            });
            }
        }

        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                // Slides out to X 342; the panel is deactivated and the building and text cleared
                // only when the slide ends.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                _noticePanel.gameObject.SetActive(false);
                                _building = null;
                                _messageText.text = null;
                            });
            }
        }

        public void GoToBuildingExpansion()
        {
            // Ignored once hiding has begun.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(true);
                }
                ViewManager.HideAll();
                // The view receives _building before Hide starts the slide whose completion clears
                // it.
                _expansionsView.Show(_building);
                Hide();
            }
        }
        #endregion

        #region Private Methods
        private void Init()
        {
            ExpandGeneratorController.OnCanClaimRewardChange += Building_OnCanClaimRewardChange;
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
        private void SidePanel_OnExpansionRewardsUnlocked(bool isNew)
        {
            // Removing this handler first makes arming happen once; later unlock reports do not
            // subscribe Init again.
            _sidePanel.OnExpansionRewardsUnlocked -= SidePanel_OnExpansionRewardsUnlocked;
            Init();
        }
        /// <summary>
        /// Setup runs only when the notice is shown, so the stored building changes only with it.
        /// </summary>
        private void Building_OnCanClaimRewardChange(ExpandGeneratorController building)
        {
            // A building qualifies only when it can claim a reward and its generator level is
            // above 1; a level-1 generator with a claimable reward shows nothing.
            if (building.CanClaimReward && building.Generator.Level > 1)
            {
                if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
                {
                    _pendingBuilding = building;
                    ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
                }
                else
                {
                    Setup(building);
                    Show();
                }
            }
        }
        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            // The notice waits through moves between boxing_bag and drum and shows on the first
            // change to any other screen, unsubscribing first so it runs once per deferral.
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Setup(_pendingBuilding);
                Show();
            }
        }
        #endregion
    }
}
