/*
 * Runs one repeating twinkle effect over a parent sprite. Play starts a loop that sleeps for a
 * random time. Animate then places the spark at a random point inside the parent renderer's bounds
 * and runs a short rotate, grow-and-shrink and fade-in-and-out sequence before sleeping again.
 * Stop ends the loop: a sleeping spark stops at once, while an animating one finishes its flash
 * first. The two cases are told apart by whether a sleep handle is held.
 */
using System;
using UnityEngine;
using DG.Tweening;
using MEC;

namespace com.RalleVel.DeathTycoon
{
    public class Spark : BetterBehaviour
    {
        [SerializeField]
        private SpriteRenderer _renderer;

        [SerializeField]
        private float _minScale = 0.5f;

        [SerializeField]
        private float _maxScale = 1f;

        [SerializeField]
        private float _rotation = -90f;

        [SerializeField]
        private float _minSleepDuration = 0.5f;

        [SerializeField]
        private float _maxSleepDuration = 3f;

        private SpriteRenderer _parentRenderer;
        private Sequence _sequenceTweener;
        /// <summary>
        /// Non-null only while the spark waits between flashes; Animate clears it.
        /// </summary>
        private CoroutineHandle? _sleepCoroutine;
        /// <summary>
        /// Set by Stop during a flash; the sequence's completion runs it instead of scheduling
        /// another flash.
        /// </summary>
        private Action _onComplete;

        private void Animate()
        {
            _sleepCoroutine = null;

            Transform sparkTransform = _renderer.transform;
            Bounds bounds = _parentRenderer.bounds;
            float rotationAngle = UnityEngine.Random.Range(0f, 360f);

            transform.position = new Vector3(
                UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
                UnityEngine.Random.Range(bounds.min.y, bounds.max.y),
                bounds.center.z);
            sparkTransform.localScale = Vector3.zero;
            sparkTransform.rotation = Quaternion.Euler(0f, 0f, rotationAngle);
            _renderer.color = new Color(1f, 1f, 1f, 0f);
            _renderer.gameObject.SetActive(true);

            // Each tween lasts 0.15 s. The two yoyo loops make scale and alpha rise then fall, so
            // one flash takes 0.3 s and ends at zero scale and full transparency.
            _sequenceTweener = DOTween.Sequence()
                .Append(sparkTransform.DORotate(new Vector3(0f, 0f, rotationAngle + _rotation), 0.15f, RotateMode.FastBeyond360))
                .Join(sparkTransform.DOScale(UnityEngine.Random.Range(_minScale, _maxScale), 0.15f).SetLoops(2, LoopType.Yoyo))
                .Join(_renderer.DOFade(1f, 0.15f).SetLoops(2, LoopType.Yoyo))
                .OnComplete(() =>
                {
                    _sequenceTweener = null;
                    _renderer.gameObject.SetActive(false);

                    if (_onComplete == null)
                    {
                        _sleepCoroutine = Timing.CallDelayed(
                            UnityEngine.Random.Range(_minSleepDuration, _maxSleepDuration), 
                            Animate, 
                            gameObject);
                    }
                    else
                    {
                        _onComplete();
                        _onComplete = null;
                    }
                });
        }

        public void Play(SpriteRenderer parentRenderer)
        {
            _parentRenderer = parentRenderer;

            // About one spark in ten flashes immediately; the rest begin with a random sleep,
            // which staggers a group started together.
            if (UnityEngine.Random.value < 0.1f)
            {
                Animate();
            }
            else
            {
                _sleepCoroutine = Timing.CallDelayed(
                    UnityEngine.Random.Range(_minSleepDuration, _maxSleepDuration), 
                    Animate, 
                    gameObject);
            }
        }

        public void Stop(Action onComplete)
        {
            if (_sleepCoroutine != null)
            {
                Timing.KillCoroutines((CoroutineHandle)_sleepCoroutine);
                onComplete();
            }
            else
            {
                _onComplete = onComplete;
            }
        }
    }
}
