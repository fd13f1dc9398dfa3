/*
 * Animates a currency bag that pops in with a squash-and-stretch bounce and then pulses. On
 * Collect it bursts into particles and hides. _isVisible pairs the two calls: Show while visible
 * and Collect while hidden do nothing.
 */
using DG.Tweening;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class SoftCurrencyBag : BetterBehaviour
    {
        [SerializeField] private CyclicScale _cyclicScaler;
        [SerializeField] private ParticleSystem _particles;

        private bool _isVisible;

        public void Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;
                // Each appearance starts from scale zero at a fixed local position, so the
                // entrance always replays the same way.
                Transform.localScale = Vector3.zero;
                Transform.localPosition = new Vector3(-0.45f, -0.25f, 2);
                _cyclicScaler.gameObject.SetActive(true);
                gameObject.SetActive(true);
                Transform.DOScale(1, 0.35f);
                // The bag jumps to rest while scaling up over 0.35 s. It then squashes to 1.4 by
                // 0.2, stretches to 0.9 by 1.2 and settles at 1, about 0.9 s in all.
                Transform.DOLocalJump(new Vector3(0.15f, -0.45f, 2), 0.35f, 1, 0.35f).SetEase(Ease.InSine)
                    .OnComplete(() =>
                    {
                        Transform.DOScale(new Vector3(1.4f, 0.2f, 2), 0.1f).SetEase(Ease.InOutSine)
                        .OnComplete(() =>
                        {
                            Transform.DOScale(new Vector3(0.9f, 1.2f, 2), 0.15f).SetEase(Ease.InOutSine)
                            .OnComplete(() =>
                            {
                                Transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InSine)
                                .OnComplete(() =>
                                {
                                    // Collect may have run during the chain, so the pulse starts
                                    // only if the bag is still shown.
                                    if (_isVisible)
                                        _cyclicScaler.Play();
                                });
                            });
                        });
                    });
            }
        }

        public void Collect(double money)
        {
            if (_isVisible)
            {
                _isVisible = false;
                _cyclicScaler.Stop();
                _cyclicScaler.gameObject.SetActive(false);
                _particles.Play();
                // Waits for the particle system's main duration before stopping it and
                // deactivating, with the delayed call tied to the bag's GameObject.
                MEC.Timing.CallDelayed(_particles.main.duration, () =>
                {
                    // A later Show may have brought the bag back; leave it visible then.
                    if (_isVisible)
                        return;
                    _particles.Stop();
                    gameObject.SetActive(false);
                }, gameObject);
            }
        }
    }
}
