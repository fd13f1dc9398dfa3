using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel
{
    public class CyclicRotation : BetterBehaviour
    {
        [SerializeField] [InfoBox("You must set a rotation", InfoMessageType.Error, "RotationInvalid")]
        private Vector3 _rotation;

        [SerializeField] private bool _inverseLoop;

        [SerializeField] [InfoBox("You must set a positive duration", InfoMessageType.Error, "DurationInvalid")]
        private float _duration;

        [SerializeField] [ShowIf("_inverseLoop")] [InfoBox("You must set a positive duration when \"inverse loop\" is selected", InfoMessageType.Error, "InverseDurationInvalid")]
        private float _inverseDuration;
        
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
        private Quaternion _startRotation;
        private int _repetitions;

        public Vector3 Rotation {get{ return _rotation; }}
        public float Duration {get{ return _duration; }}

#if UNITY_EDITOR
        private bool RotationInvalid { get { return (_rotation == Vector3.zero); } }
        private bool DurationInvalid { get { return (_duration <= 0f); } }
        private bool InverseDurationInvalid { get { return (_inverseDuration <= 0f); } }
#endif

        private void OnEnable()
        {            
            _startRotation = Transform.localRotation;            
            if (_playOnEnable) Play();
        }

        private void OnDisable()
        {
            Transform.localRotation = _startRotation;            
            Stop();
        }

        public void Play()
        {
            _repetitions = 0;
            if (_delay > 0f) _handler = Timing.CallDelayed(_delay, Rotate, gameObject);            
            else Rotate();   
        }

        public void Stop()
        {            
            Timing.KillCoroutines(_handler);
            if (_tweener != null)
            {
                _tweener.Kill();
                _tweener = null;
            }
        }

        private void Rotate()
        {
            Rotate(false);
        }

        private void Rotate(bool inverse)
        {
            Vector3 targetRotation;
            float duration;
            var curve = Ease.InOutSine;

            if (inverse)
            {
                targetRotation = _startRotation.eulerAngles;
                duration = _inverseDuration;
                curve = _inverseCurve;
            }
            else
            {
                targetRotation = Transform.localRotation.eulerAngles + _rotation;
                duration = _duration;
                curve = _curve;
            }
            
            _tweener = Transform.DOLocalRotate(targetRotation, duration, RotateMode.FastBeyond360).SetEase(curve);
            
            _handler = Timing.CallDelayed(duration + _sleep, () =>
            {                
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
                    if (inverse && _delay > 0f) _handler = Timing.CallDelayed(_delay, Rotate, gameObject);
                    else if (!inverse && _inverseDelay > 0) _handler = Timing.CallDelayed(_inverseDelay, () => Rotate(true), gameObject);
                    else Rotate(!inverse);                    
                }
                else
                {
                    Transform.localRotation = _startRotation;
                    if (_delay > 0f) _handler = Timing.CallDelayed(_delay, Rotate, gameObject);
                    else Rotate();
                }                

            }, gameObject);
        }
    }
}
