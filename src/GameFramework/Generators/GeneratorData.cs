/*
 * Keeps a snapshot of one generator: its level and the time left until its next generation. It is
 * filled from a live Generator when the game saves. MessagePack stores it under keys 0 and 1, as
 * one element of the generators save list.
 */
using MessagePack;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework.Generators
{
    [MessagePackObject]
    public class GeneratorData
    {
        [SerializeField] private uint _level;
        [SerializeField] private float _nextGenerationTimeLeft;

        public GeneratorData()
        {
            
        }
        
        public GeneratorData(Generator generator)
        {
            _level = generator.Level;
            _nextGenerationTimeLeft = generator.NextGenerationTimeLeft;
        }
        
        [Key(0)] public uint Level { get => _level; set => _level = value; }

        [Key(1)] public float NextGenerationTimeLeft { get => _nextGenerationTimeLeft; set => _nextGenerationTimeLeft = value; }
    }
}
