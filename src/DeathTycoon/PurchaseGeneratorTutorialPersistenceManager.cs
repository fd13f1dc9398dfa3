/*
 * Binds the generic persistence manager to the purchase-generator tutorial module and its save
 * data type.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class PurchaseGeneratorTutorialPersistenceManager : PersistenceManager<PurchaseGeneratorTutorialModule, PurchaseGeneratorTutorialSaveData>
    { }
}
