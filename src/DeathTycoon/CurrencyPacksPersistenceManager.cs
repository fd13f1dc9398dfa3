/*
 * Persistence manager for the currency packs module and its save data; it adds no members.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyPacksPersistenceManager : PersistenceManager<CurrencyPacksModule, CurrencyPacksSaveData>
    {
    }
}
