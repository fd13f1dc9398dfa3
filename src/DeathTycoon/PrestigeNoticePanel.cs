/*
 * Slides in a one-time notice when the prestige controller reports that prestige is available,
 * letting the player open the prestige view. The handler removes itself on the first report, so
 * later reports show nothing. The notice appears at once or, when the player is on the boxing_bag
 * or drum screen, once a screen change leads elsewhere. It hides after two seconds or on
 * navigation, and hiding only deactivates the panel.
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
    /// Component to control the prestige important notice panel.
    /// </summary>
    public class PrestigeNoticePanel : BetterBehaviour
    {
        #region Public Events
        /// <summary>
        /// Notice panel action.
        /// </summary>
        public event Action<bool> OnNotice;

        #endregion

        #region Serialized Fields
        /// <summary>
        /// Also the route to the prestige controller whose availability event triggers this notice.
        /// </summary>
        [SerializeField, BoxGroup("Views Dependencies")]
        private PrestigeView _prestigeView = default;

        [SerializeField, BoxGroup("UI")]
        private RectTransform _noticePanel = default;

        [SerializeField,BoxGroup("UI")]
        private RectTransform _noticeMessagePanel = default;
        #endregion

        #region Private Fields
        private bool _isVisible = false;

        private Tweener _panelTweener = null;
        #endregion

        #region Unity Methods
        private void OnDestroy()
        {
            // Each link of the chain is null-checked before unsubscribing.
            if (_prestigeView != null && _prestigeView.PrestigeModule != null && _prestigeView.PrestigeModule.Controller != null)
            {
                _prestigeView.PrestigeModule.Controller.OnPrestigeAvailable -= PrestigeController_OnPrestigeAvailable;
            }
            // Removes a deferral still waiting for a screen change.
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }
        private void Start()
        {
            _prestigeView.PrestigeModule.Controller.OnPrestigeAvailable += PrestigeController_OnPrestigeAvailable;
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
                // Slides out to X 342 and deactivates the panel when the slide ends.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f)
                            .OnComplete(() =>
                            {
                                _panelTweener = null;
                                _noticePanel.gameObject.SetActive(false);
                            });
            }
        }

        public void GoToPrestige()
        {
            // Ignored once hiding has begun; otherwise reports true, closes other views and opens
            // prestige.
            if (_isVisible)
            {
                if (OnNotice != null)
                {
                    OnNotice.Invoke(true);
                }
                ViewManager.HideAll();
                _prestigeView.Show();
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
        private void PrestigeController_OnPrestigeAvailable()
        {
            // Unsubscribing on the first report makes this notice appear at most once per
            // component.
            _prestigeView.PrestigeModule.Controller.OnPrestigeAvailable -= PrestigeController_OnPrestigeAvailable;
            // On the boxing_bag and drum screens showing is deferred to a screen-change handler.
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
