using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Pulses the object's scale: it grows to _scale, then either shrinks back (inverse loop) or
    /// snaps back and grows again, _repeat times or forever.
    /// </summary>
    public class CyclicScale : BetterBehaviour
    {
        [SerializeField] [InfoBox("You must set a scale", InfoMessageType.Error, "ScaleInvalid")]
        private Vector3 _scale = Vector3.one;

        [SerializeField] private bool _inverseLoop = true;

        [SerializeField] [InfoBox("You must set a positive duration", InfoMessageType.Error, "DurationInvalid")]
        private float _duration = 0.5f;

        [SerializeField] [ShowIf("_inverseLoop")] [InfoBox("You must set a positive duration when \"inverse loop\" is selected", InfoMessageType.Error, "InverseDurationInvalid")]
        private float _inverseDuration = 0.5f;

        [SerializeField] [SuffixLabel("Use 0 for infinite loop")]
        private int _repeat;

        [SerializeField]
        private float _delay;

        [SerializeField] [ShowIf("_inverseLoop")]
        private float _inverseDelay;

        [SerializeField]
        private float _sleep;

        [SerializeField]
        private bool _playOnEnable = true;

        [SerializeField]
        private Ease _curve = Ease.InOutSine;

        [SerializeField] [ShowIf("_inverseLoop")]
        private Ease _inverseCurve = Ease.InOutSine;

        private CoroutineHandle _handler;
        private Tweener _tweener;
        private Vector3 _startScale;
        private int _repetitions;
        private bool _isPlaying;

        public Vector3 Scale { get { return _scale; } }
        public float Duration { get { return _duration; } }

#if UNITY_EDITOR
        private bool ScaleInvalid { get { return (_scale == Vector3.zero); } }
        private bool DurationInvalid { get { return (_duration <= 0f); } }
        private bool InverseDurationInvalid { get { return (_inverseDuration <= 0f); } }
#endif

        private void OnEnable()
        {
            if (_playOnEnable) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>
        /// Starts from the current scale, which Stop puts back. Playing again restarts the cycle.
        /// </summary>
        public void Play()
        {
            Stop();

            _startScale = Transform.localScale;
            _repetitions = 0;
            _isPlaying = true;

            if (_delay > 0f) _handler = Timing.CallDelayed(_delay, () => ScaleTo(false), gameObject);
            else ScaleTo(false);
        }

        public void Stop()
        {
            Timing.KillCoroutines(_handler);
            if (_tweener != null)
            {
                _tweener.Kill();
                _tweener = null;
            }
            if (_isPlaying)
            {
                _isPlaying = false;
                Transform.localScale = _startScale;
            }
        }

        private void ScaleTo(bool inverse)
        {
            Vector3 targetScale = inverse ? _startScale : _scale;
            float duration = inverse ? _inverseDuration : _duration;
            Ease curve = inverse ? _inverseCurve : _curve;

            _tweener = Transform.DOScale(targetScale, duration).SetEase(curve);

            _handler = Timing.CallDelayed(duration + _sleep, () =>
            {
                // A cycle ends with its last leg: the way back when inverse looping, the way out
                // otherwise.
                if (_repeat > 0 && inverse == _inverseLoop)
                {
                    _repetitions++;
                    if (_repetitions >= _repeat)
                    {
                        Stop();
                        return;
                    }
                }

                if (_inverseLoop)
                {
                    if (inverse && _delay > 0f) _handler = Timing.CallDelayed(_delay, () => ScaleTo(false), gameObject);
                    else if (!inverse && _inverseDelay > 0f) _handler = Timing.CallDelayed(_inverseDelay, () => ScaleTo(true), gameObject);
                    else ScaleTo(!inverse);
                }
                else
                {
                    Transform.localScale = _startScale;
                    if (_delay > 0f) _handler = Timing.CallDelayed(_delay, () => ScaleTo(false), gameObject);
                    else ScaleTo(false);
                }
            }, gameObject);
        }
    }
}
