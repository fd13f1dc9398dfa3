/*
 * Plays the drum tap animation. It shows a tap container, squashes the drum image and springs it
 * back, and grows and fades a flash image before hiding the container again. Each call kills the
 * running flash tweens and restarts them from white at half scale. A new squash starts only when
 * no squash or spring-back is running, so rapid taps don't stack scale changes.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class MagicalDrumTapEffect : EventTapEffect
    { 
        [SerializeField] private Image _drum;
        [SerializeField] private RectTransform _tapDrumContainer;
        [SerializeField] private Image _tapDrum;
        [SerializeField] private Image _tapDrumEffect;
        
        private Tweener _drumEffectFadeTweener;
        private Tweener _drumEffectScaleTweener;
        private Tweener _drumTweener;

        public override void Play(Vector3 position)
        {
            _tapDrumEffect.color = Color.white;
            _tapDrumEffect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            _tapDrumContainer.gameObject.SetActive(true);

            if (_drumEffectScaleTweener != null)
            {
                _drumEffectScaleTweener.Kill();
            }

            if (_drumEffectFadeTweener != null)
            {
                _drumEffectFadeTweener.Kill();
            }

            // The field holds the squash tween and is then reassigned to the return tween in its
            // completion, so it stays non-null for the whole 0.1 s (0.025 s squash plus 0.075 s
            // return).
            if (_drumTweener == null)
            {
                _drumTweener = _drum.transform
                    .DOScale(new Vector3(1.2f, 0.7f, 1f), 0.025f)
                    .SetEase(Ease.OutFlash)
                    .OnComplete(() =>
                    {
                        _drumTweener = _drum.transform
                            .DOScale(1f, 0.075f)
                            .SetEase(Ease.InQuad)
                            .OnComplete(() => { _drumTweener = null; });
                    });
            }

            _drumEffectScaleTweener = _tapDrumEffect.transform
                .DOScale(1f, 0.2f);

            _drumEffectFadeTweener = _tapDrumEffect
                .DOFade(0f, 0.2f)
                .SetEase(Ease.InFlash)
                .OnComplete(() =>
                {
                    _drumEffectScaleTweener = null;
                    _drumEffectFadeTweener = null;

                    _tapDrumContainer.gameObject.SetActive(false);
                });
        }
    }
}
