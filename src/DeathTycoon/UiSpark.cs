/*
 * Plays a repeating sparkle on a UI image: a short random rotation, a scale pulse and a fade, then
 * a random sleep before the next one. OnEnable starts it through Play and OnDisable stops it. The
 * running tween sequence and the pending MEC delayed call are kept in fields so Stop can cancel
 * whichever is active.
 */
namespace com.RalleVel.DeathTycoon
{
    using DG.Tweening;
    using MEC;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiSpark : BetterBehaviour
    {
        [SerializeField]
        private Image _image = null;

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

        private Sequence _sequenceTweener;

        /// <summary>
        /// Null while the animation itself is running, so Stop only kills a delayed call that is
        /// actually pending.
        /// </summary>
        private CoroutineHandle? _sleepCoroutine;

        private void OnEnable()
        {
            this.Play();
        }

        private void OnDisable()
        {
            this.Stop();
        }

        private void Animate()
        {
            this._sleepCoroutine = null;

            Transform transform = this._image.transform;
            float rotate        = Random.Range(0f, 360f);
            transform.rotation  = Quaternion.Euler(0f, 0f, rotate);
            // Starting at zero scale and full transparency lets each two-loop yoyo of 0.15 s grow
            // and fade in, then return to zero, over 0.3 s.
            transform.localScale = Vector3.zero;
            this._image.color    = new Color(1f, 1f, 1f, 0f);

            this._image.gameObject.SetActive(true);

            this._sequenceTweener = DOTween.Sequence()
                .Append(this.Transform.DORotate(new Vector3(0f, 0f, rotate + this._rotation), 0.15f, RotateMode.FastBeyond360))
                .Join(this._image.transform.DOScale(Random.Range(this._minScale, this._maxScale), 0.15f).SetLoops(2, LoopType.Yoyo))
                .Join(this._image.DOFade(1f, 0.15f).SetLoops(2, LoopType.Yoyo))
                .OnComplete(() =>
                {
                    this._sequenceTweener = null;
                    this._image.gameObject.SetActive(false);
                    // Scheduling the next run from the completion callback keeps a single cycle
                    // going at a time.
                    this._sleepCoroutine = Timing.CallDelayed(Random.Range(this._minSleepDuration, this._maxSleepDuration), this.Animate, this.gameObject);
                });
        }

        public void Play()
        {
            // About one enable in ten sparkles at once; the rest wait a random delay, 0.5 to 3 s
            // with the defaults.
            if (Random.value < 0.1f)
            {
                this.Animate();
            }
            else
            {
                this._sleepCoroutine = Timing.CallDelayed(Random.Range(this._minSleepDuration, this._maxSleepDuration), this.Animate, this.gameObject);
            }
        }

        public void Stop()
        {
            if (this._sequenceTweener != null)
            {
                this._sequenceTweener.Kill(false);
            }

            if (this._sleepCoroutine.HasValue)
            {
                Timing.KillCoroutines(this._sleepCoroutine.Value);
            }

            this._image.gameObject.SetActive(false);
        }
    }
}
