/*
 * Shows a one-time notice that objectives have been unlocked, then removes itself. A new unlock
 * reported by the side panel slides the notice in at once, or after the player leaves the
 * boxing_bag or drum screen; an unlock that is not new destroys the notice panel and this
 * component without showing. A shown notice hides after two seconds or when the player goes to the
 * objectives view, and the end of that hide slide destroys the panel and the component.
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
    /// Component to control the objectives unlocked notice panel.
    /// </summary>
    public class ObjectivesUnlockedNoticePanel : BetterBehaviour
    {
        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice;
        #endregion

        #region Serialized Fields
        [SerializeField]
        private ObjectivesView _objectivesView = default;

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
                _sidePanel.OnObjectivesUnlocked -= SidePanel_OnObjectivesUnlocked;
            }
            // Removes a deferral that was still waiting for a screen change.
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }
        private void Start()
        {
            _sidePanel.OnObjectivesUnlocked += SidePanel_OnObjectivesUnlocked;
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
                // are destroyed, so the notice appears at most once.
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
        /// Goes to the objectives screen.
        /// </summary>
        public void GoToObjectives()
        {
            // Ignored once hiding has begun; otherwise reports true, closes other views and opens
            // objectives.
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

        private void SidePanel_OnObjectivesUnlocked(bool isNew)
        {
            // When isNew is false the notice is never shown and its panel and this component are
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
