/*
 * Binds the generic persistence manager to the auto-collect tutorial module and its save data.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class AutoCollectTutorialPersistenceManager : PersistenceManager<AutoCollectTutorialModule, AutoCollectTutorialSaveData>
    { }
}
