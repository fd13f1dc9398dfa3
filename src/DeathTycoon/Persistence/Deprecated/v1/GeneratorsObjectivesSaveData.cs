/*
 * Holds one saved array of per-generator objective records for MessagePack under integer key 0.
 * The array is also marked as a Unity-serialized field.
 */
using com.RalleVel.GameFramework.Generators;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class GeneratorsObjectivesSaveData
    {
        [SerializeField]
        GeneratorObjectiveData[] _generatorObjectiveData;

        public GeneratorsObjectivesSaveData() { }

        [Key(0)]
        public GeneratorObjectiveData[] GeneratorObjectiveData { get => _generatorObjectiveData; set => _generatorObjectiveData = value; }

        public void FillData()
        {
        }
    }
}
