/*
 * Takes a tap marker from the pool, places it under the parent with a random Z rotation, plays it
 * and returns it to the pool when done.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TapEffectPool : ObjectPool<TapEffect>
    {
        public void Activate(RectTransform parent, Vector3 position)
        {
            Quaternion rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));

            TapEffect tapEffect = PickFromPoolAndSetInWorld(parent, position, rotation, true);

            tapEffect.Play(() => ReturnToPool(tapEffect));
        }
    }
}
