/*
 * Animates one pooled tap marker: from zero scale it grows to a random size between the min and
 * max scale over the duration while its image fades from white to clear, then calls the callback
 * when the fade ends.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TapEffect : BetterBehaviour
    {
        [SerializeField] private float _duration;
        [SerializeField] private float _minScale;
        [SerializeField] private float _maxScale;

        [SerializeField] private Image _image;

        public void Play(Action onComplete)
        {
            Transform.localScale = Vector3.zero;
            _image.color = Color.white;

            Transform.DOScale(UnityEngine.Random.Range(_minScale, _maxScale), _duration);

            _image.DOFade(0f, _duration)
                .SetEase(Ease.InFlash)
                .OnComplete(() => onComplete?.Invoke());
        }
    }
}
