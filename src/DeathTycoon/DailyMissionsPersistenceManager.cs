/*
 * Persistence manager for the daily missions module and its save data; it adds no members.
 */
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class DailyMissionsPersistenceManager : PersistenceManager<DailyMissionsModule, DailyMissionsSaveData>
    {
    }
}
