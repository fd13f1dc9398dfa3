/*
 * Binds the generic persistence manager to the objectives module and its save data type.
 */
using UnityEngine;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesPersistenceManager : PersistenceManager<ObjectivesModule, ObjectivesSaveData>
    {
    
    }
}
