/*
 * Saved generator section: one GeneratorData per generator plus the global power and rate
 * multipliers, stored under MessagePack keys 0–2. FillData rebuilds the list from the live
 * GeneratorsController, so each list index matches its generator's index. OfflineController relies
 * on this order when it restores generators. Both multipliers default to 1, which leaves
 * generation unchanged.
 */
using System;

using UnityEngine;
using MessagePack;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    [Serializable]
    [MessagePackObject(keyAsPropertyName: false)]
    public class GeneratorsSaveData
    {
        [Key(0)]
        public GeneratorData[] List { get { return _list; } set { _list = value; } }

        [Key(1)]
        public float GlobalPowerMultiplier { get { return _globalPowerMultiplier; } set { _globalPowerMultiplier = value; } }

        [Key(2)]
        public float GlobalRateMultiplier { get { return _globalRateMultiplier; } set { _globalRateMultiplier = value; } }

        [SerializeField]
        private GeneratorData[] _list;

        [SerializeField]
        private float _globalPowerMultiplier = 1f;

        [SerializeField]
        private float _globalRateMultiplier = 1f;

        public void FillData()
        {
            // The array size follows the current generator count and replaces any earlier list.
            _list = new GeneratorData[GeneratorsController.Instance.Generators.Length];

            for(int i = 0; i < GeneratorsController.Instance.Generators.Length; i++)
            {
                _list[i] = new GeneratorData(GeneratorsController.Instance.Generators[i]);
            }

            _globalPowerMultiplier = GeneratorsProgression.Instance.GlobalPowerMultiplier;
            _globalRateMultiplier = GeneratorsProgression.Instance.GlobalRateMultiplier;
        }
    }
}
