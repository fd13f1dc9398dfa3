/*
 * Binds the generic persistence manager to the purchase-cards tutorial module and its save data.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class PurchaseCardsTutorialPersistenceManager : PersistenceManager<PurchaseCardsTutorialModule, PurchaseCardsTutorialSaveData>
    { }
}
