/*
 * Binds the generic persistence manager to this module and its save data.
 */
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventsPersistenceManager : PersistenceManager<TapEventsModule, TapEventsSaveData>
    {

    }
}
