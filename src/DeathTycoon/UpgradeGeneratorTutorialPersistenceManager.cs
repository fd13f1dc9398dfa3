/*
 * Binds the generic persistence manager to the upgrade-generator tutorial module and its save data
 * type.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class UpgradeGeneratorTutorialPersistenceManager : PersistenceManager<UpgradeGeneratorTutorialModule, UpgradeGeneratorTutorialSaveData>
    { }
}
