/*
 * MessagePack snapshot of MetaProgression: keys 0 to 4 hold the tap and global multipliers, and
 * key 5 holds the per-generator array. FillData copies everything from the live MetaProgression
 * singleton, so that singleton must exist when saving. On load, MetaProgression.Initialize reads
 * these properties back. A fresh instance, such as the one DemoData.Meta creates lazily, starts
 * every multiplier at 1.
 */
using MessagePack;
using UnityEngine;
using com.RalleVel.GameFramework.Demo;

namespace com.RalleVel.GameFramework.Demo
{
    [MessagePackObject]
    public class MetaSaveData
    {
        private MetaProgression.GeneratorMultipliers[] _generatorsMultipliers;

        private float _tapPowerMultiplier = 1;

        [Key(0)]
        public float TapPowerMultiplier
        {
            get => _tapPowerMultiplier;
            set => _tapPowerMultiplier = value;
        }

        private float _tapUpgradeCostMultiplier = 1;

        [Key(1)]
        public float TapUpgradeCostMultiplier
        {
            get => _tapUpgradeCostMultiplier;
            set => _tapUpgradeCostMultiplier = value;
        }

        private float _globalGeneratorPowerMultiplier = 1;

        [Key(2)]
        public float GlobalGeneratorPowerMultiplier
        {
            get => _globalGeneratorPowerMultiplier;
            set => _globalGeneratorPowerMultiplier = value;
        }

        private float _globalGeneratorRateMultiplier = 1;

        [Key(3)]
        public float GlobalGeneratorRateMultiplier
        {
            get => _globalGeneratorRateMultiplier;
            set => _globalGeneratorRateMultiplier = value;
        }

        private float _globalGeneratorUpgradeCostMultiplier = 1;

        /// <summary>
        /// Keyed property with a setter so deserialization can restore this value through it.
        /// </summary>
        [Key(4)]
        public float GlobalGeneratorUpgradeCostMultiplier
        {
            get => _globalGeneratorUpgradeCostMultiplier;
            set => _globalGeneratorUpgradeCostMultiplier = value;
        }

        /// <summary>
        /// Null on a fresh instance until FillData runs; MetaProgression checks null and length
        /// before adopting it.
        /// </summary>
        [Key(5)]
        public MetaProgression.GeneratorMultipliers[] GeneratorsMultipliers
        {
            get => _generatorsMultipliers;
            set => _generatorsMultipliers = value;
        }

        public void FillData()
        {
            _tapPowerMultiplier = MetaProgression.Instance.TapPowerMultiplier;
            _tapUpgradeCostMultiplier = MetaProgression.Instance.TapUpgradeCostMultiplier;
            _globalGeneratorPowerMultiplier = MetaProgression.Instance.GlobalGeneratorPowerMultiplier;
            _globalGeneratorRateMultiplier = MetaProgression.Instance.GlobalGeneratorRateMultiplier;
            _globalGeneratorUpgradeCostMultiplier = MetaProgression.Instance.GlobalGeneratorUpgradeCostMultiplier;
            // Stores a reference to the live array, not a copy, so its entries serialize with
            // whatever values they hold at save time.
            _generatorsMultipliers = MetaProgression.Instance.GeneratorsMultipliers;
        }
    }
}
