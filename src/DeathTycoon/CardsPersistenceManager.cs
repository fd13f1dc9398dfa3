/*
 * Binds the generic persistence manager to CardsModule and CardsSaveData.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
	public class CardsPersistenceManager : PersistenceManager<CardsModule, CardsSaveData>
	{
	}
}
