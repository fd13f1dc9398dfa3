/*
 * Binds the generic persistence manager to the prestige module and its PrestigeSaveData type.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigePersistenceManager : PersistenceManager<PrestigeModule, PrestigeSaveData>
    {
        public PrestigePersistenceManager()
        {
        }
    }
}
