/*
 * Persistence manager bound to the boost module and `TemporaryBoostSaveData`.
 */
namespace com.RalleVel.DeathTycoon
{
	using com.RalleVel.GameFramework.Persistence;

	public class TemporaryBoostPersistenceManager : PersistenceManager<TemporaryBoostModule, TemporaryBoostSaveData>
	{
	}
}
