/*
 * Persistence for the improvements module. It uses the base manager's load, save and cache
 * behaviour unchanged, with ImproveGeneratorsSaveData as the record.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    public class ImproveGeneratorsPersistenceManager : PersistenceManager<ImproveGeneratorsModule
        , ImproveGeneratorsSaveData>
    {
    }
}
