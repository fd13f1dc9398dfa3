/*
 * A modal overlay shown while a rewarded ad is requested. Setup must run first, because every
 * handler reaches the ads controller and the owning RequestAdView through _context. Show
 * subscribes to the request-fail, start and close events, dims the overlay and shows the
 * requesting panel. When the ad starts or closes, Hide removes the handlers, resets the overlay
 * and calls HideStart and HideEnd on the view, which destroys this screen. On a request failure it
 * removes the handlers and pops in a fail panel, which HideRequestFail animates away before
 * calling HideEnd.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class RequestAdScreen : ScreenBehaviour
    {
        [SerializeField] private RectTransform _requestingAdPanel = null;
        [SerializeField] private Image _overlayImage = null;
        [SerializeField] private RectTransform _requestAdFailPanel = null;
        [SerializeField] private RectTransform _contentPanel = null;
        [SerializeField] private Button _confirmButton = null;

        private RequestAdView _context = null;
        private bool _isVisible = false;
        private Tweener _requestAdTweener;

        public override event Action OnShow;
        public override event Action OnHide;

        /// <summary>
        /// Removes the fail and start handlers if the screen is destroyed while still subscribed;
        /// this reads _context, so Setup must have run.
        /// </summary>
        private void OnDestroy()
        {
            if (_context.AdsModule != null)
            {
                _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
                _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            }
        }

        private void ShowRequestFail()
        {
            if (_requestAdTweener != null)
            {
                _requestAdTweener.Kill();
            }

            _requestingAdPanel.gameObject.SetActive(false);

            // _isVisible stops a second failure from restarting the pop-in animation.
            if (!_isVisible)
            {
                _isVisible = true;
                // Y scale starts at 0, so the content grows vertically with an overshoot; the
                // confirm button pops in only after the content finishes.
                _contentPanel.localScale = new Vector3(1, 0, 1);
                _confirmButton.gameObject.SetActive(false);
                _requestAdFailPanel.gameObject.SetActive(true);

                _contentPanel.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _confirmButton.RectTransform.localScale = Vector3.zero;
                    _confirmButton.gameObject.SetActive(true);
                    _confirmButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
                });
            }
        }

        private void AdsLocator_OnRewardedAdStart()
        {
            Hide();
        }

        private void AdsLocator_OnRewardedAdClose(bool completed)
        {
            Hide();
        }

        private void AdsLocator_OnRewardedAdRequestFail(string message)
        {
            // The handlers are removed before the fail panel shows, so a later start or close
            // event cannot call Hide and destroy the screen under it.
            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            ShowRequestFail();
        }

        public void Setup(RequestAdView context)
        {
            _context = context;
        }

        public override bool Show()
        {
            _context.AdsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;
            _context.AdsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;

            // Only the alpha changes, to 0.8; the overlay's own RGB is kept.
            _overlayImage.color = new Color(_overlayImage.color.r, _overlayImage.color.g, _overlayImage.color.b, 0.8f);
            _overlayImage.gameObject.SetActive(true);

            _requestingAdPanel.gameObject.SetActive(true);

            OnShow?.Invoke();
            return true;
        }

        public override void Hide()
        {
            // Steps run in order: notify the view, detach from the controller, reset visuals, then
            // HideEnd destroys the screen. OnHide is still raised after that call.
            _context.HideStart();

            _context.AdsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            _context.AdsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _context.AdsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;

            if (_requestAdTweener != null)
            {
                _requestAdTweener.Kill();
            }

            _requestingAdPanel.gameObject.SetActive(false);
            _overlayImage.gameObject.SetActive(false);
            // Alpha goes back to 0 so the next Show or fade starts from a known state.
            _overlayImage.color = new Color(_overlayImage.color.r, _overlayImage.color.g, _overlayImage.color.b, 0);

            _context.HideEnd();

            OnHide?.Invoke();
        }

        public void HideRequestFail()
        {
            if (_requestAdTweener != null)
            {
                _requestAdTweener.Kill();
                _requestAdTweener = null;
            }

            // Does nothing if the fail panel is not up. Otherwise the overlay fades and the
            // content shrinks with InBack, and the view is told only once the shrink completes.
            if (_isVisible)
            {
                _isVisible = false;

                _overlayImage.DOFade(0, 0.3f);
                _confirmButton.gameObject.SetActive(false);
                _contentPanel.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);
                    _requestAdFailPanel.gameObject.SetActive(false);

                    _context.HideEnd();

                    OnHide?.Invoke();
                });
            }
        }
    }
}
