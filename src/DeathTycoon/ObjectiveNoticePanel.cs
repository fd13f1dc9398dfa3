/*
 * Slides in a notice whenever generator objectives report that some reward can be claimed, letting
 * the player jump to the objectives view. It listens to GeneratorObjectivesController's static
 * event only after the side panel reports objectives unlocked. A true report shows the notice at
 * once, or after the player leaves the boxing_bag or drum screen, while a false report is ignored.
 * The notice hides after two seconds or on navigation, and hiding only deactivates the panel, so
 * it can show again on later claims.
 */
using System;
using DG.Tweening;
using I2.Loc;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Component to control the objectives important notice panel.
    /// </summary>
    public class ObjectiveNoticePanel : BetterBehaviour
    {
        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice;

        #endregion

        #region Serialized Fields
        [SerializeField]
        private SidePanel _sidePanel = default;

        [SerializeField]
        private ObjectivesView _objectivesView = default;

        [SerializeField]
        private RectTransform _noticePanel = default;

        [SerializeField]
        private RectTransform _noticeMessagePanel = default;
        #endregion

        #region Private Fields
        /// <summary>
        /// Set at the start of Show and cleared at the start of Hide, so show requests while
        /// visible do nothing.
        /// </summary>
        private bool _isVisible = false;

        /// <summary>
        /// Slide tween in flight, or null once it completes.
        /// </summary>
        private Tweener _panelTweener = null;
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // These events are static and outlive this component, so their handlers are removed
            // here.
            GeneratorObjectivesController.OnCanClaimSomeRewardChange -= GeneratorObjectivesController_OnCanClaimSomeRewardChange;
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
            if (_sidePanel != null)
            {
                _sidePanel.OnObjectivesUnlocked -= SidePanel_OnObjectivesUnlocked;
            }
        }
        private void Start()
        {
            _sidePanel.OnObjectivesUnlocked += SidePanel_OnObjectivesUnlocked;
        }
        #endregion

        #region Public Methods
        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing a running hide tween keeps its completion from deactivating the panel
                // just after this show.
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                _noticePanel.gameObject.SetActive(true);
                // Slides in to anchored X 32 over 0.2 seconds, then starts the two-second
                // auto-hide timer tied to the message panel's GameObject.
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
                // Slides out to X 342 and deactivates the panel when the slide ends; nothing is
                // destroyed, so the notice stays reusable.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                _noticePanel.gameObject.SetActive(false);
                            });
            }
        }

        public void GoToObjectives()
        {
            // Reports true through OnNotice, closes other views and opens objectives before
            // sliding out; ignored once hiding has begun.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(true);
                }
                ViewManager.HideAll();
                _objectivesView.Show();
                Hide();
            }
        }
        #endregion

        #region Private Methods
        private void Init()
        {
            GeneratorObjectivesController.OnCanClaimSomeRewardChange += GeneratorObjectivesController_OnCanClaimSomeRewardChange;
        }
        private void AutoHide()
        {
            // A timer firing after a tap-through or another Hide does nothing, so OnNotice reports
            // false only for a notice that timed out.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(false);
                }
                Hide();
            }
        }

        private void SidePanel_OnObjectivesUnlocked(bool isNew)
        {
            // The isNew flag is not read: any unlock report starts listening for claimable
            // rewards.
            Init();
        }
        private void GeneratorObjectivesController_OnCanClaimSomeRewardChange(bool canClaim)
        {
            // Only a change to claimable shows the notice; a change to nothing claimable leaves a
            // showing notice to time out.
            if (canClaim)
            {
                if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
                {
                    ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
                }
                else
                {
                    Show();
                }
            }
        }
        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            // Waits through moves between boxing_bag and drum and shows on the first change
            // elsewhere, unsubscribing first.
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Show();
            }
        }
        #endregion
    }
}
