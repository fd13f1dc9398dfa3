/*
 * Snapshot of one generator: its level and a float time value for its next action, at MessagePack
 * keys 0 and 1.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class GeneratorData
    {
        [SerializeField]
        private uint _level;
        [SerializeField]
        private float _nextActionTime;

        [Key(0)] public uint Level { get => _level; set => _level = value; }
        [Key(1)] public float NextActionTime { get => _nextActionTime; set => _nextActionTime = value; }

        public GeneratorData() { }
        /// <summary>
        /// Stores whatever generator.NextGenerationTimeLeft reports under the NextActionTime name.
        /// </summary>
        public GeneratorData(com.RalleVel.GameFramework.Generators.Generator generator)
        {
            _level = generator.Level;
            _nextActionTime = generator.NextGenerationTimeLeft;
        }
    }
}
