/*
 * Plays a floating currency label: the text rises by _traslation over _totalDuration, fades in,
 * holds, fades out and pulses wider once, and the caller's callback is tied to the end of the
 * rise.
 */
using DG.Tweening;
using MEC;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyTextEffect : BetterBehaviour
    {
        [SerializeField]
        private TMP_Text _currencyText = default;

        [SerializeField]
        private float _traslation = 120;

        [SerializeField]
        private float _totalDuration = 1;

        [SerializeField]
        private float _fadeInTime = 0.2f;

        [SerializeField]
        private float _fadeOutTime = 0.4f;

        private void OnDisable()
        {
            // Clearing the text and alpha on disable makes a pooled label start blank and
            // invisible, so the next fade-in starts from alpha 0.
            _currencyText.text = string.Empty;
            _currencyText.color = new Color(_currencyText.color.r, _currencyText.color.g, _currencyText.color.b, 0f);
        }

        public void Play(string currencyText, Action onComplete)
        {
            _currencyText.text = currencyText;

            Transform.DOLocalMoveY(Transform.localPosition.y + _traslation, _totalDuration).OnComplete(() =>
            {
                onComplete();
            });

            _currencyText.DOFade(1f, _fadeInTime).OnComplete(() =>
            {
                // The hold is whatever time remains after both fades: the defaults give 1 - (0.2 +
                // 0.4) = 0.4 s, so the fade-out ends at 1 s, together with the rise.
                Timing.CallDelayed(_totalDuration - (_fadeInTime + _fadeOutTime), () =>
                {
                    _currencyText.DOFade(0f, _fadeOutTime);
                });
            });

            var softCurrencyTransform = _currencyText.transform;

            softCurrencyTransform.DOScale(new Vector3(1.2f, 1f, 1f), 0.25f).OnComplete(() =>
            {
                softCurrencyTransform.DOScale(1f, 0.2f);
            });
        }
    }
}
