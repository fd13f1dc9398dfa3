/*
 * A serializable, MessagePack-keyed snapshot of one generator's saved state: its level and the
 * seconds left in its current cycle. It is copied from a Generator and later fed back through
 * Generator.SetData.
 */
using System;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    [Serializable]
    [MessagePackObject(false)]
    public class GeneratorData
    {
        [SerializeField]
        private uint _level;
        [SerializeField]
        private float _nextActionTime;

        public GeneratorData()
        {

        }

        public GeneratorData(Generator generator)
        {
            _level = generator.Level;
            _nextActionTime = generator.NextGenerationTimeLeft;
        }

        [Key(0)]
        public uint Level
        {
            get => _level;
            set
            {
                _level = value;
            }
        }

        /// <summary>
        /// Seconds left on the cycle timer at save time.
        /// </summary>
        [Key(1)]
        public float NextActionTime
        {
            get => _nextActionTime;
            set
            {
                _nextActionTime = value;
            }
        }
    }
}
