/*
 * Takes a text effect from the pool and plays it, returning it to the pool when the rise finishes
 * and then passing that same instance to onComplete.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyTextEffectPool : ObjectPool<CurrencyTextEffect>
    {
        #region UI FUNCTIONS
        public CurrencyTextEffect Activate(string currencyText, Transform parent, Vector3 localPosition, Action<CurrencyTextEffect> onComplete = null)
        {
            var currencyEffect = PickFromPoolAndSetInWorld(parent, localPosition);

            currencyEffect.Play(currencyText, () =>
            {
                ReturnToPool(currencyEffect);
                onComplete?.Invoke(currencyEffect);
            });

            // Returned at once, while the effect is still playing.
            return currencyEffect;
        }
        #endregion UI FUNCTIONS
    }
}
