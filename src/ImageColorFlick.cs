/*
 * Tweens the required Image's color from a start to an end color with DOTween. Play builds the
 * tween only when none is held. Enabling the object calls Play if _playOnEnable is set, and
 * disabling or destroying it calls Stop, which kills the tween and clears the field so a later
 * Play starts fresh.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel
{
    [RequireComponent(typeof(Image))]
    public class ImageColorFlick : BetterBehaviour
    {
        [SerializeField] private Color _startColor;
        [SerializeField] private Color _endColor;
        [SerializeField] private float _duration;
        [SerializeField] private Ease _ease = Ease.InOutSine;
        [SerializeField] private LoopType _loopType = LoopType.Yoyo;
        /// <summary>
        /// With -1, DOTween loops endlessly, so OnComplete never fires and only Stop ends the
        /// tween.
        /// </summary>
        [SerializeField] private int _loops = -1;
        [SerializeField] private bool _playOnEnable = true;

        private Image _image;
        private Tweener _tweener;

        public Image Image
        {
            get
            {
                // Looked up once and cached; RequireComponent keeps an Image on the object.
                if (_image == null) _image = GetComponent<Image>();
                return _image;
            }
        }

        public Color StartColor { get { return _startColor; } set { _startColor = value; } }
        public Color EndColor { get { return _endColor; } set { _endColor = value; } }
        public float Duration { get { return _duration; } set { _duration = value; } }
        public Ease Ease { get { return _ease; } set { _ease = value; } }
        public LoopType LoopType { get { return _loopType; } set { _loopType = value; } }
        public int Loops { get { return _loops; } set { _loops = value; } }
        public bool PlayOnEnable { get { return _playOnEnable; } set { _playOnEnable = value; } }


        private void OnDestroy()
        {
            Stop();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void OnEnable()
        {
            if (_playOnEnable) Play();
        }

        public void Play()
        {
            if (_tweener == null)
            {
                // Snapping to the start color first makes each run begin there, not wherever a
                // killed tween left the image.
                Image.color = _startColor;
                _tweener = Image.DOColor(_endColor, _duration)
                    .SetEase(_ease)
                    .SetLoops(_loops, _loopType)
                    .OnComplete(() => { _tweener = null; });
            }
        }

        public void Stop()
        {
            // With false, the tween is killed without jumping to the end color, so the image keeps
            // its current tint.
            _tweener.Kill(false);
            _tweener = null;
        }

        public void Pause()
        {
            _tweener.Pause();
        }

        public void Resume()
        {
            _tweener.Play();
        }
    }
}
