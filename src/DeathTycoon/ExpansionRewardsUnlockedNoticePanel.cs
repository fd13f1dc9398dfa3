/*
 * Shows a one-time notice that expansion rewards have been unlocked, then removes itself. When the
 * side panel reports the unlock as new, the notice slides in at once, or after the player leaves
 * the boxing_bag or drum screen; when the report is not new, the notice panel and this component
 * are destroyed without showing. A shown notice hides after two seconds or when the player goes to
 * the expand generators view, and the end of that hide slide destroys the panel and the component.
 */
using System;
using DG.Tweening;
using MEC;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Component to control the expansion rewards unlocked notice panel.
    /// </summary>
    public class ExpansionRewardsUnlockedNoticePanel : BetterBehaviour
    {
        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice;
        #endregion

        #region Serialized Fields
        [SerializeField]
        private ExpandGeneratorsView _expandGeneratorsView = default;

        [SerializeField]
        private SidePanel _sidePanel = default;

        [SerializeField]
        private RectTransform _noticePanel = default;

        [SerializeField]
        private RectTransform _noticeMessagePanel = default;
        #endregion

        #region Private Fields
        private bool _isVisible = false;
        private Tweener _panelTweener = null;
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // Unity's bool test on an object also reads an already destroyed side panel as false.
            if (_sidePanel)
            {
                _sidePanel.OnExpansionRewardsUnlocked -= SidePanel_OnExpansionRewardsUnlocked;
            }
            // Removes a deferral that was still waiting for a screen change.
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }
        private void Start()
        {
            _sidePanel.OnExpansionRewardsUnlocked += SidePanel_OnExpansionRewardsUnlocked;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows notice panel.
        /// </summary>
        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing the running tween keeps its completion callback from acting after this
                // call.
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
        /// <summary>
        /// Hides notice panel.
        /// </summary>
        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                // Slides out to X 342; when the slide ends the panel GameObject and this component
                // are destroyed, so the notice can appear only once.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                _noticePanel.gameObject.SetActive(false);
                                Destroy(_noticePanel.gameObject);
                                Destroy(this);
                            });
            }
        }

        /// <summary>
        /// Goes to the expand generators screen.
        /// </summary>
        public void GoToExpandGenerators()
        {
            // Ignored once hiding has begun.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(true);
                }
                ViewManager.HideAll();
                _expandGeneratorsView.Show(null);
                Hide();
            }
        }
        #endregion

        #region Private Methods
        private void AutoHide()
        {
            // A timer firing after the notice already started hiding does nothing; OnNotice
            // reports false only for a notice that expired untouched.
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
            // When isNew is false the notice is never shown: its panel and this component are
            // destroyed straight away.
            if (isNew)
            {
                // On the boxing_bag and drum screens showing is deferred to a screen-change
                // handler.
                if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
                {
                    ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
                }
                else
                {
                    Show();
                }
            }
            else
            {
                Destroy(_noticePanel.gameObject);
                Destroy(this);
            }
        }
        private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
        {
            // Waits through moves between boxing_bag and drum; the first change to another screen
            // unsubscribes and shows the notice.
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Show();
            }
        }
        #endregion
    }
}
