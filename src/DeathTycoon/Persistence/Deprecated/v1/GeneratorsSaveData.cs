/*
 * Snapshots a GeneratorsModule for MessagePack: one GeneratorData per generator, plus the two
 * global multipliers taken from its progression, each under a fixed integer key.
 */
using com.RalleVel.GameFramework.Generators;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class GeneratorsSaveData
    {
        [SerializeField]
        GeneratorData[] _list;
        /// <summary>
        /// Both multipliers start at 1 rather than 0, so an instance that FillData never touched
        /// still carries 1 for each.
        /// </summary>
        [SerializeField]
        float _globalPowerMultiplier = 1;
        [SerializeField]
        float _globalRateMultiplier = 1;

        public GeneratorsSaveData() { }

        [Key(0)]
        public GeneratorData[] List { get => _list; set => _list = value; }
        [Key(1)]
        public float GlobalPowerMultiplier { get => _globalPowerMultiplier; set => _globalPowerMultiplier = value; }
        [Key(2)]
        public float GlobalRateMultiplier { get => _globalRateMultiplier; set => _globalRateMultiplier = value; }

        public void FillData(GeneratorsModule context)
        {
            // A fresh array sized to the controller's generators replaces any earlier list and
            // keeps their index order. With no generators the list becomes an empty array.
            _list = new GeneratorData[context.Controller.Generators.Length];
            for (int i = 0; i < context.Controller.Generators.Length; i++)
            {
                _list[i] = new GeneratorData(context.Controller.Generators[i]);
            }
            _globalPowerMultiplier = context.Progression.GlobalPowerMultiplier;
            _globalRateMultiplier = context.Progression.GlobalRateMultiplier;
        }
    }
}
