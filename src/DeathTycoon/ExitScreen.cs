/*
 * Shows the quit-confirmation dialog and animates it in and out. Show resets the panel, fades the
 * overlay and scales the content in, then pops both buttons in once the content tween completes.
 * Confirm quits the application. Hide reports to the owning view in two steps: it unregisters at
 * once, and HideEnd destroys the screen only after the outgoing tween finishes, after which OnHide
 * is raised.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class ExitScreen : ScreenBehaviour
    {
        public override event Action OnShow;
        public override event Action OnHide;

        [SerializeField]
        private Image _overlayImage;

        [SerializeField]
        private RectTransform _exitPanel;

        [SerializeField]
        private RectTransform _contentPanel;

        [SerializeField]
        private Button _confirmButton;

        [SerializeField]
        private Button _closeButton;

        private bool _isVisible = false;
        private ExitView _context;

        public void Setup(ExitView context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns true only when the dialog goes from hidden to visible, which the view uses to
        /// register it and lock the camera.
        /// </summary>
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Killing running tweens first stops an unfinished Hide tween from completing, so
                // its callback cannot deactivate or destroy a panel that is being shown again.
                _contentPanel.DOKill();
                _overlayImage.DOKill();
                _contentPanel.localScale = new Vector3(1f, 0f, 1f);
                _confirmButton.gameObject.SetActive(false);
                _closeButton.gameObject.SetActive(false);
                _overlayImage.gameObject.SetActive(true);
                _exitPanel.gameObject.SetActive(true);

                _overlayImage.DOFade(0.8f, 0.2f);
                _contentPanel.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _confirmButton.RectTransform.localScale = Vector3.zero;
                    _closeButton.RectTransform.localScale = Vector3.zero;
                    _confirmButton.gameObject.SetActive(true);
                    _closeButton.gameObject.SetActive(true);
                    _confirmButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                    _closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                });

                if (OnShow != null)
                {
                    OnShow();
                }

                return true;
            }

            return false;
        }

        public void Confirm()
        {
            Application.Quit();
        }

        /// <summary>
        /// The buttons disappear at once while the content shrinks over 0.3 s with InBack. The
        /// panel is deactivated and the view told only at the end.
        /// </summary>
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _context.HideStart();
                _overlayImage.DOFade(0f, 0.3f);
                _confirmButton.gameObject.SetActive(false);
                _closeButton.gameObject.SetActive(false);
                _contentPanel.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);
                    _exitPanel.gameObject.SetActive(false);
                    _context.HideEnd();

                    if (OnHide != null)
                    {
                        OnHide();
                    }
                });
            }
        }
    }
}
