/*
 * Takes quantity sparks from the pool under the parent and plays them. After duration seconds each
 * one is stopped and returned to the pool once its current flash, if any, ends.
 */
using UnityEngine;
using MEC;

namespace com.RalleVel.DeathTycoon
{
	public class SparksPool : ObjectPool<Spark>
	{
		public void Activate(SpriteRenderer parent, int quantity, float duration)
		{
			Transform parentTransform = parent.transform;
			Spark[] sparks = new Spark[quantity];

			for (int i = 0; i < quantity; i++)
			{
				sparks[i] = PickFromPoolAndSetInWorld(parentTransform);
				sparks[i].Play(parent);
			}

			Timing.CallDelayed(duration, () =>
			{
				for (int i = 0; i < sparks.Length; i++)
				{
					Spark spark = sparks[i];
					spark.Stop(() =>
					{
						ReturnToPool(spark);
					});
				}
			}, gameObject);
		}
	}
}
