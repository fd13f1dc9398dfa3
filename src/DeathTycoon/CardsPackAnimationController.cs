using System;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// The chest of a card pack: it drops in, idles closed until a tap opens it, and goes away once
    /// its cards are shown. Each step lasts a fixed time and raises its event when it ends.
    /// </summary>
    public class CardsPackAnimationController : BetterBehaviour
    {
        private enum EState
        {
            None,
            Drop,
            IdleClose,
            Opening,
            Open,
            GoAway,
            Gone
        }

        [SerializeField]
        private float _dropHeight = 600f;
        [SerializeField]
        private float _dropDuration = 0.5f;
        /// <summary>
        /// One pulse of the closed chest, which repeats until the chest is opened.
        /// </summary>
        [SerializeField]
        private float _idleCloseDuration = 0.8f;
        [SerializeField]
        private float _idleCloseScale = 1.05f;
        [SerializeField]
        private float _openingDuration = 0.6f;
        [SerializeField]
        private float _openingScale = 1.2f;
        [SerializeField]
        private float _goAwayDuration = 0.4f;

        private EState _state = EState.None;
        private Tweener _tweener;
        private CoroutineHandle _handle;
        private Vector2 _restPosition;
        private Vector3 _restScale;

        public event Action OnDropEnd;
        public event Action OnIdleCloseEnd;
        public event Action OnOpeningEnd;
        public event Action OnGoAwayEnd;

        #region Event Functions

        private void OnDestroy()
        {
            Stop();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ends whatever step is running without raising its event.
        /// </summary>
        private void Stop()
        {
            Timing.KillCoroutines(_handle);
            if (_tweener != null)
            {
                _tweener.Kill();
                _tweener = null;
            }
        }

        /// <summary>
        /// The rest pose is taken the first time the chest moves, after the caller has placed it.
        /// </summary>
        private void SaveRestPose()
        {
            if (_state == EState.None)
            {
                _restPosition = RectTransform.anchoredPosition;
                _restScale = Transform.localScale;
            }
        }

        private void EndDrop()
        {
            OnDropEnd?.Invoke();

            // A handler may already have moved the chest on.
            if (_state == EState.Drop)
            {
                StartIdleCloseAnimation();
            }
        }

        private void EndOpening()
        {
            _tweener = null;
            Transform.localScale = _restScale;
            _state = EState.Open;

            OnOpeningEnd?.Invoke();
        }

        private void EndGoAway()
        {
            _tweener = null;
            _state = EState.Gone;

            OnGoAwayEnd?.Invoke();
        }

        /// <summary>
        /// Drops the chest onto the place it was put, then idles closed.
        /// </summary>
        public void StartAnimation()
        {
            SaveRestPose();
            Stop();

            _state = EState.Drop;
            Transform.localScale = _restScale;
            RectTransform.anchoredPosition = _restPosition + new Vector2(0f, _dropHeight);
            _tweener = RectTransform.DOAnchorPos(_restPosition, _dropDuration).SetEase(Ease.OutBack);
            _handle = Timing.CallDelayed(_dropDuration, EndDrop, gameObject);
        }

        /// <summary>
        /// Pulses the closed chest in place until NextAnimation opens it.
        /// </summary>
        public void StartIdleCloseAnimation()
        {
            SaveRestPose();
            Stop();

            _state = EState.IdleClose;
            RectTransform.anchoredPosition = _restPosition;
            Transform.localScale = _restScale;
            _tweener = Transform.DOScale(_restScale * _idleCloseScale, _idleCloseDuration * 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Opens the chest if it is idling closed: OnIdleCloseEnd fires now and OnOpeningEnd once
        /// the chest is open. Any other step ignores the call, so every tap may call it.
        /// </summary>
        public void NextAnimation()
        {
            if (_state != EState.IdleClose)
            {
                return;
            }

            Stop();

            _state = EState.Opening;
            Transform.localScale = _restScale;
            OnIdleCloseEnd?.Invoke();

            _tweener = Transform.DOScale(_restScale * _openingScale, _openingDuration * 0.5f).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);
            _handle = Timing.CallDelayed(_openingDuration, EndOpening, gameObject);
        }

        /// <summary>
        /// Shrinks the chest away, then raises OnGoAwayEnd. Ignored when it is already leaving.
        /// </summary>
        public void LastAnimation()
        {
            if (_state == EState.GoAway || _state == EState.Gone)
            {
                return;
            }

            SaveRestPose();
            Stop();

            _state = EState.GoAway;
            _tweener = Transform.DOScale(0f, _goAwayDuration).SetEase(Ease.InBack);
            _handle = Timing.CallDelayed(_goAwayDuration, EndGoAway, gameObject);
        }

        #endregion
    }
}
