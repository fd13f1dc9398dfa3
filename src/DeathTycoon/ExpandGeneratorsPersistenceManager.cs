/*
 * Persistence manager pairing the expansion module with its save data.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    
    public class ExpandGeneratorsPersistenceManager : PersistenceManager<ExpandGeneratorsModule, ExpandGeneratorsSaveData>
    {
        
    }

}
