/*
 * Spawns a burst of flying currency icons from a world position toward the currency counter, one
 * icon per unit of currency up to _maxObjects. Icons go out in left and right pairs, 0.05 s apart,
 * on an MEC coroutine. Each icon returns itself to the pool when its flight ends. onComplete fires
 * once, either after the final icon lands or when the pool yields no icon.
 */
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyExplossionEffectPool : ObjectPool<CurrencyExplossionEffect>
    {
        [SerializeField]
        private RectTransform _currencyDestiny = default;

        [SerializeField]
        private int _maxObjects = 30;

        #region UI FUNCTIONS
        private IEnumerator<float> DoActivate(double currency, Transform parent, Vector3 position, Action onComplete = null)
        {
            // Forcing z to 1 first makes the local z equal to 1 minus the parent's z, so with a
            // camera parent at z -10 the icons sit at local z 11.
            position.z = 1;
            var localPosition = position - parent.position;

            // Currency 7 gives 4 left and 3 right icons with three waits, 2.7 truncates to 2, and
            // below 1 the loop never runs and onComplete is not called.
            for (int i = (int)Math.Min(currency, _maxObjects); i > 0;)
            {
                var leftCurrencyEffect = PickFromPoolAndSetInWorld(parent, localPosition, false);
                if (leftCurrencyEffect == null)
                {
                    onComplete?.Invoke();
                    break;
                }

                bool isLast = i == 1;
                leftCurrencyEffect.Play(_currencyDestiny.position - parent.position, true, () =>
                {
                    ReturnToPool(leftCurrencyEffect);

                    if (isLast)
                    {
                        onComplete?.Invoke();
                    }
                });

                i--;
                if (i <= 0)
                {
                    break;
                }

                var rightCurrencyEffect = PickFromPoolAndSetInWorld(parent, localPosition, false);
                if (rightCurrencyEffect == null)
                {
                    onComplete?.Invoke();
                    break;
                }

                bool isRightLast = i == 1;
                rightCurrencyEffect.Play(_currencyDestiny.position - parent.position, false, () =>
                {
                    ReturnToPool(rightCurrencyEffect);

                    if (isRightLast)
                    {
                        onComplete?.Invoke();
                    }
                });

                yield return Timing.WaitForSeconds(0.05f);
                i--;
            }
        }

        public void Activate(double currency, Transform parent, Vector3 localPosition, Action onComplete = null)
        {
            Timing.RunCoroutine(DoActivate(currency, parent, localPosition, onComplete));
        } 
        #endregion UI FUNCTIONS
    }
}
