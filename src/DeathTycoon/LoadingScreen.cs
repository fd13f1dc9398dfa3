/*
 * Shows and hides a loading overlay. Show fades the overlay image in from fully transparent to 0.8
 * alpha over 0.2 seconds, and only when that fade ends does it activate the loading panel. Hide
 * drops the panel and the overlay at once, and calls the LoadingView given to Setup before and
 * after doing so, so Setup must be called before the first Hide.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class LoadingScreen : ScreenBehaviour
    {
        [SerializeField] private RectTransform _loadingPanel;
        [SerializeField] private Image _overlayImage;
        public override event Action OnShow;
        public override event Action OnHide;

        /// <summary>
        /// Set by Setup. Hide calls it unconditionally while visible.
        /// </summary>
        private LoadingView _context;
        private bool _isVisible;
        private Tweener _loadingTweener;

        public void Setup(LoadingView context)
        {
            _context = context;
        }
        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // The alpha is forced to zero and RGB is kept, so every show fades from
                // transparent, even if a previous hide left the image opaque.
                _overlayImage.color = new Color(_overlayImage.color.r, _overlayImage.color.g, _overlayImage.color.b, 0);
                _overlayImage.gameObject.SetActive(true);
                _loadingTweener = _overlayImage.DOFade(0.8f, 0.2f).OnComplete(() =>
                {
                    _loadingTweener = null;
                    _loadingPanel.gameObject.SetActive(true);
                });
                // Fires when the fade starts, not when the panel appears. A repeated Show while
                // visible returns false and does not fire it again.
                if (OnShow != null)
                    OnShow();
                return true;
            }
            return false;
        }
        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                _context.HideStart();


                // Killing the fade also drops its OnComplete, so hiding mid-fade cannot reactivate
                // the panel afterwards.
                if (_loadingTweener != null)
                    _loadingTweener.Kill();

                _loadingPanel.gameObject.SetActive(false);


                _overlayImage.gameObject.SetActive(false);
                _context.HideEnd();

                if (OnHide != null)
                    OnHide();
            }
        }
    }
}
