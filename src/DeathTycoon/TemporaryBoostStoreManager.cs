/*
 * Inspector-set list of the boost assets on offer.
 */
namespace com.RalleVel.DeathTycoon
{
	using UnityEngine;

	public class TemporaryBoostStoreManager : MonoBehaviour
	{
		[SerializeField] private TemporaryBoost[] _temporaryBoosts;

		public TemporaryBoost[] TemporaryBoosts => _temporaryBoosts;
	}
}
