/*
 * Moves an object from its enabled position by a fixed offset in timed legs, with DOTween
 * animating each leg and MEC delayed calls chaining one leg to the next. Play starts the chain,
 * and each Translate call tweens, then schedules a callback after the leg's duration plus _sleep
 * that counts repetitions and starts the following leg. Without inverse loop each leg snaps back
 * to the start and moves forward again; with it, legs alternate forward and back. Stop and
 * OnDisable break the chain by killing the pending call and the tweens.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using MEC;

namespace com.RalleVel
{
    /// <summary>
    /// Moves the object back and forth in a given direction. 
    /// You can choose between a common ease for all axis, or set independent ease for every axis.
    /// </summary>
    public class CyclicMove : BetterBehaviour
    {
        [SerializeField] private bool _playOnEnable = true;

        [SerializeField][InfoBox("You must set a translation", InfoMessageType.Error, "TranslationInvalid")] private Vector3 _translation;
        public Vector3 Translation { get { return _translation; } }

        [SerializeField] private bool _inverseLoop;

        [SerializeField][InfoBox("You must set a positive duration", InfoMessageType.Error, "DurationInvalid")] private float _duration;
        public float Duration { get { return _duration; } }

        [SerializeField][ShowIf("_inverseLoop", true)]
        [InfoBox("You must set a positive duration when \"inverse loop\" is selected", InfoMessageType.Error, "InverseDurationInvalid")] private float _inverseDuration;

        [SerializeField][SuffixLabel("Use 0 for infinite loop", false)] private int _repeat;

        [SerializeField] private float _delay;

        [SerializeField][ShowIf("_inverseLoop", true)] private float _inverseDelay;

        [SerializeField] private float _sleep;

        [SerializeField] private bool _isolatedCurves;

        // Common Curve
        [SerializeField][ShowIf("_isolatedCurves", false)] private Ease _curve = Ease.InOutSine;

        // Common Inverse Curve
        [SerializeField][ShowIf("NotIsolatedInverse", true)] private Ease _inverseCurve = Ease.InOutSine;

        // Isolated Curves
        [SerializeField][ShowIf("IsolatedMoveX", true)] private Ease _xCurve = Ease.InOutSine;
        [SerializeField][ShowIf("IsolatedMoveY", true)] private Ease _yCurve = Ease.InOutSine;
        [SerializeField][ShowIf("IsolatedMoveZ", true)] private Ease _zCurve = Ease.InOutSine;

        // Isolated Inverse Curves
        [SerializeField][ShowIf("IsolatedInverseMoveX", true)] private Ease _inverseXCurve = Ease.InOutSine;
        [SerializeField][ShowIf("IsolatedInverseMoveY", true)] private Ease _inverseYCurve = Ease.InOutSine;
        [SerializeField][ShowIf("IsolatedInverseMoveZ", true)] private Ease _inverseZCurve = Ease.InOutSine;

        //Private
        private CoroutineHandle _handler;
        private Tweener _xTweener;
        private Tweener _yTweener;
        private Tweener _zTweener;
        /// <summary>
        /// Local position captured on enable; return legs move to it, plain loops snap back to it,
        /// and disabling restores it.
        /// </summary>
        private Vector3 _startPosition;
        /// <summary>
        /// Completed cycles since the last Play, compared against _repeat.
        /// </summary>
        private int _repetitions;

        private void OnEnable()
        {
            _startPosition = Transform.localPosition;
            if (_playOnEnable) Play();
        }

        private void OnDisable()
        {
            // Restored before Stop; killing the tweens afterwards leaves the object where it is,
            // so the next enable starts from here again.
            Transform.localPosition = _startPosition;
            Stop();
        }

        public void Play()
        {
            _repetitions = 0;
            // The handle is kept so Stop can cancel the delayed start too.
            if (_delay > 0) _handler = Timing.CallDelayed(_delay, Translate, gameObject);
            else Translate();
        }

        public void Stop()
        {
            // Cancels whichever delayed call is pending, either the start delay or the next leg,
            // so no new leg begins after Stop.
            Timing.KillCoroutines(_handler);
            if (_xTweener != null)
            {
                _xTweener.Kill();
                _xTweener = null;
            }
            if (_yTweener != null)
            {
                _yTweener.Kill();
                _yTweener = null;
            }
            if (_zTweener != null)
            {
                _zTweener.Kill();
                _zTweener = null;
            }
        }

        private void Translate()
        {
            Translate(false);
        }

        private void Translate(bool inverse)
        {
            Vector3 translation;
            float duration;
            Ease curve = Ease.InOutSine;
            Ease xCurve = Ease.InOutSine;
            Ease yCurve = Ease.InOutSine;
            Ease zCurve = Ease.InOutSine;
            if (inverse)
            {
                translation = _startPosition;
                duration = _inverseDuration;
                if (_isolatedCurves)
                {
                    xCurve = _inverseXCurve;
                    yCurve = _inverseYCurve;
                    zCurve = _inverseZCurve;
                }
                else
                {
                    curve = _inverseCurve;
                }
            }
            else
            {
                // The forward target is relative to the current position, which is the start in
                // both loop modes, since the previous leg either ended there or was reset to it.
                translation = Transform.localPosition + _translation;
                duration = _duration;
                if (_isolatedCurves)
                {
                    xCurve = _xCurve;
                    yCurve = _yCurve;
                    zCurve = _zCurve;
                }
                else
                {
                    curve = _curve;
                }
            }

            if (_isolatedCurves)
            {
                // Axes whose offset is zero get no tween; a translation of (0, 2, 0) starts only
                // the y tween, with _yCurve or _inverseYCurve.
                if (_translation.x != 0)
                {
                    _xTweener = Transform.DOLocalMoveX(translation.x, duration).SetEase(xCurve);
                }
                if (_translation.y != 0)
                {
                    _yTweener = Transform.DOLocalMoveY(translation.y, duration).SetEase(yCurve);
                }
                if (_translation.z != 0)
                {
                    _zTweener = Transform.DOLocalMoveZ(translation.z, duration).SetEase(zCurve);
                }
            }
            else
            {
                // A single tween moves all three axes with the common curve; it is stored in
                // _xTweener so Stop kills it.
                _xTweener = Transform.DOLocalMove(translation, duration).SetEase(curve);
            }

            // The next step waits for the tween duration plus _sleep, so _sleep is a still pause
            // at the end of each leg.
            _handler = Timing.CallDelayed(duration + _sleep, () =>
            {
                // A cycle counts when the leg that ends it finishes: every forward leg without
                // inverse loop, only the return leg with it. With _repeat 2 and inverse loop the
                // run is forward, back, forward, back, then Stop; _repeat 0 never stops.
                if (_repeat > 0 && inverse == _inverseLoop)
                {
                    _repetitions++;
                    if (_repetitions >= _repeat)
                    {
                        // Stopping here leaves the object where the last leg ended rather than
                        // resetting it.
                        Stop();
                        return;
                    }
                }

                if (_inverseLoop)
                {
                    // After a return leg, _delay waits before the next forward leg; after a
                    // forward leg, _inverseDelay waits before the return; with no delay the next
                    // leg starts at once.
                    if (inverse && _delay > 0)
                    {
                        _handler = Timing.CallDelayed(_delay, Translate, gameObject);
                    }
                    else if (!inverse && _inverseDelay > 0)
                    {
                        _handler = Timing.CallDelayed(_inverseDelay, () => Translate(true), gameObject);
                    }
                    else
                    {
                        Translate(!inverse);
                    }
                }
                else
                {
                    // Snaps back to the start so every forward leg covers the same offset from the
                    // same place.
                    Transform.localPosition = _startPosition;
                    if (_delay > 0)
                    {
                        _handler = Timing.CallDelayed(_delay, Translate, gameObject);
                    }
                    else
                    {
                        Translate();
                    }
                }
            }, gameObject);
        }
    }
}
