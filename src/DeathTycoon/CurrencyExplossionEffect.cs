/*
 * Animates one pooled currency icon: a 0.5 s burst to a random nearby point, then a 0.6 s flight
 * that shrinks it to 0.5 scale and reaches the target before the callback runs.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyExplossionEffect : BetterBehaviour
    {
        [SerializeField]
        private Vector2 _originOffset = default;

        private void OnEnable()
        {
            Transform.localScale = new Vector3(0.7f, 0.7f);
        }

        public void Play(Vector3 destinyLocalPosition, bool left, Action onComplete)
        {
            // The x offset comes from [-x, 0] when left and from [0, x] otherwise, while y always
            // comes from [-y, 0], so every burst goes downward in local space.
            var randomLocalPosition = Transform.localPosition + new Vector3(left ? UnityEngine.Random.Range(-_originOffset.x, 0) : UnityEngine.Random.Range(0, _originOffset.x), UnityEngine.Random.Range(-_originOffset.y, 0), 0f);

            Transform.DOLocalMove(randomLocalPosition, 0.5f)
                .SetEase(Ease.OutFlash)
                .OnComplete(() =>
                {
                    Transform.DOScale(0.5f, 0.6f).SetEase(Ease.InQuart);
                    Transform.DOLocalMoveX(destinyLocalPosition.x, 0.6f).SetEase(Ease.InQuint);
                    // onComplete is attached to the y tween and invoked directly, so callers must
                    // pass one.
                    Transform.DOLocalMoveY(destinyLocalPosition.y, 0.6f).SetEase(Ease.InOutQuad)
                    .OnComplete(() =>
                    {
                        onComplete();
                    });
                });
        }
    }
}
