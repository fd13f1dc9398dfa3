/*
 * Plays the boxing-bag tap animation. It hides the idle bag image and shows a tap container
 * mirrored toward the tapped side. It also punches this object's rotation, and grows and fades a
 * flash image, then restores the idle bag when the fade ends. Each call kills the running flash
 * tweens and restarts them from white at half scale, while a new punch starts only when none is
 * running.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class BoxingBagTapEffect : EventTapEffect
    {
        [SerializeField] private Image _bag;
        [SerializeField] private RectTransform _tapBagContainer;
        [SerializeField] private Image _tapBag;
        [SerializeField] private Image _tapBagEffect;
        [SerializeField] private Vector3 _punchEffect;

        private Tweener _bagPunchTweener;
        private Tweener _bagEffectFadeTweener;
        private Tweener _bagEffectScaleTweener;

        public override void Play(Vector3 position)
        {
            _tapBagEffect.color = Color.white;
            _tapBagEffect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            // A tap left of zero keeps the container unrotated; any other x, zero included, turns
            // it 180 degrees around Y to mirror the art.
            if (position.x < 0)
            {
                _tapBagContainer.rotation = Quaternion.identity;
            }
            else
            {
                _tapBagContainer.rotation = Quaternion.Euler(0, 180, 0);
            }

            _bag.gameObject.SetActive(false);
            _tapBagContainer.gameObject.SetActive(true);
            
            if (_bagEffectScaleTweener != null)
            {
                _bagEffectScaleTweener.Kill();
            }

            if (_bagEffectFadeTweener != null)
            {
                _bagEffectFadeTweener.Kill();
            }

            // The punch tween nulls its own field on completion, so taps during its 0.1 s run
            // don't start another one.
            if (_bagPunchTweener == null)
            {
                _bagPunchTweener = Transform
                    .DOPunchRotation(_punchEffect, 0.1f, 1)
                    .OnComplete(() => { _bagPunchTweener = null; });
            }

            _bagEffectScaleTweener = _tapBagEffect.transform
                .DOScale(1f, 0.2f);

            // The fade's completion, not the scale's, resets both fields and swaps the images
            // back; a fade killed by a newer tap never completes, so the tap container stays
            // shown.
            _bagEffectFadeTweener = _tapBagEffect
                .DOFade(0f, 0.2f)
                .SetEase(Ease.InFlash)
                .OnComplete(() =>
                {
                    _bagEffectScaleTweener = null;
                    _bagEffectFadeTweener = null;

                    _tapBagContainer.gameObject.SetActive(false);

                    _bag.gameObject.SetActive(true);
                });
        }
    }
}
