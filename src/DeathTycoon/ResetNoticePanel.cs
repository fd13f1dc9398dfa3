/*
 * Slides in a notice the first time prestige becomes available and slides it out two seconds
 * later. Start subscribes to the prestige controller's event. The handler unsubscribes at once, so
 * each instance shows at most one notice. While the boxing_bag or drum screen is open, the notice
 * waits for the next screen change that leaves both.
 */
using com.RalleVel.GameFramework.Prestige;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ResetNoticePanel : BetterBehaviour
    {
        [SerializeField]
        private RectTransform _noticePanel;
        [SerializeField]
        private RectTransform _noticeMessagePanel;

        private bool _isVisible;
        private Tweener _panelTweener;

        /// <summary>
        /// PrestigeModule can be destroyed first, so it is checked for null before unsubscribing.
        /// </summary>
        private void OnDestroy()
        {
            if (FindObjectOfType<PrestigeModule>() != null)
            {
                FindObjectOfType<PrestigeModule>().Controller.OnPrestigeAvailable -= Prestige_OnPrestigeAvailable;
            }
            ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
        }

        void Start()
        {
            FindObjectOfType<PrestigeModule>().Controller.OnPrestigeAvailable += Prestige_OnPrestigeAvailable;
        }

        private void Prestige_OnPrestigeAvailable()
        {
            // Unsubscribing on the first call makes this a one-time notice; later availability
            // events are ignored.
            FindObjectOfType<PrestigeModule>().Controller.OnPrestigeAvailable -= Prestige_OnPrestigeAvailable;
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
            if (nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
            {
                ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
                Show();
            }
        }

        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing an unfinished slide-out keeps its callback from deactivating the panel
                // just reopened.
                if (_panelTweener != null)
                {
                    _panelTweener.Kill();
                }
                _noticePanel.gameObject.SetActive(true);

                _panelTweener = _noticeMessagePanel.DOAnchorPosX(0, .2f).OnComplete(() =>
                {
                    _panelTweener = null;
                    // Hide is scheduled two seconds after the slide-in ends, tied to the message
                    // panel's game object.
                    Timing.CallDelayed(2, Hide, _noticeMessagePanel.gameObject);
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

                // No content is cleared when this slide-out finishes; only the panel is
                // deactivated.
                _panelTweener = _noticeMessagePanel.DOAnchorPosX(310, .2f).OnComplete(() =>
                {
                    _panelTweener = null;
                    _noticePanel.gameObject.SetActive(false);
                });
            }
        }

        public void GoToReset()
        {
            // All views are hidden before the reset view opens, then the notice slides away.
            ViewManager.HideAll();
            Singleton<ResetView>.Instance.Show();
            Hide();
        }
    }
}
