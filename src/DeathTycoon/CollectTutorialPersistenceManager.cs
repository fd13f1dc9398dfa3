/*
 * Binds the generic persistence manager to the collect tutorial module and its save data.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class CollectTutorialPersistenceManager : PersistenceManager<CollectTutorialModule, CollectTutorialSaveData>
    { }
}
