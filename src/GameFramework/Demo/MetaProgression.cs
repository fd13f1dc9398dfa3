/*
 * Holds the live meta multipliers for tapping and generators: global values plus one
 * GeneratorMultipliers entry per generator. Each property setter stores a new value and raises a
 * change event only when the value differs, so subscribed panels redraw only on real changes.
 * Initialize copies saved values from DemoData into the backing fields. MetaSaveData.FillData
 * later reads the properties back for saving.
 */
using System;
using MessagePack;
using Sirenix.OdinInspector;
using UnityEngine;
using com.RalleVel.GameFramework.Demo;
using com.RalleVel.GameFramework.IdleGenerators;

namespace com.RalleVel.GameFramework.Demo
{
    public class MetaProgression : Singleton<MetaProgression>
    {
        /// <summary>
        /// Serialized but hidden in the inspector; entries are matched to generators by array
        /// index, as in GeneratorsMultipliers[index].
        /// </summary>
        [SerializeField, HideInInspector] private GeneratorMultipliers[] _generatorsMultipliers;

        [SerializeField] private float _tapPowerMultiplier = 1;

        public float TapPowerMultiplier
        {
            get => _tapPowerMultiplier;
            // Exact float comparison: assigning the value already held, such as 1 to an untouched
            // multiplier, raises no event.
            set
            {
                if(value != _tapPowerMultiplier)
                {
                    _tapPowerMultiplier = value;
                    OnSomeValueChange?.Invoke();
                }
            }
        }

        [SerializeField] private float _tapUpgradeCostMultiplier = 1;

        public float TapUpgradeCostMultiplier
        {
            get => _tapUpgradeCostMultiplier;
            set
            {
                if(value != _tapUpgradeCostMultiplier)
                {
                    _tapUpgradeCostMultiplier = value;
                    OnSomeValueChange?.Invoke();
                }
            }
        }

        [SerializeField] private float _globalGeneratorPowerMultiplier = 1;

        public float GlobalGeneratorPowerMultiplier
        {
            get => _globalGeneratorPowerMultiplier;
            set
            {
                if(value != _globalGeneratorPowerMultiplier)
                {
                    _globalGeneratorPowerMultiplier = value;
                    OnSomeValueChange?.Invoke();
                }
            }
        }

        [SerializeField] private float _globalGeneratorRateMultiplier = 1;

        public float GlobalGeneratorRateMultiplier
        {
            get => _globalGeneratorRateMultiplier;
            set
            {
                if(value != _globalGeneratorRateMultiplier)
                {
                    _globalGeneratorRateMultiplier = value;
                    OnSomeValueChange?.Invoke();
                }
            }
        }

        [SerializeField] private float _globalGeneratorUpgradeCostMultiplier = 1;

        public float GlobalGeneratorUpgradeCostMultiplier
        {
            get => _globalGeneratorUpgradeCostMultiplier;
            set
            {
                if(value != _globalGeneratorUpgradeCostMultiplier)
                {
                    _globalGeneratorUpgradeCostMultiplier = value;
                    OnSomeValueChange?.Invoke();
                }
            }
        }

        public GeneratorMultipliers[] GeneratorsMultipliers
        {
            get => _generatorsMultipliers;
            set => _generatorsMultipliers = value;
        }

        /// <summary>
        /// Raised with no argument by any of the five top-level setters, so subscribers must
        /// re-read whatever values they display.
        /// </summary>
        public event Action OnSomeValueChange;

        /// <summary>
        /// Serializable for Unity and MessagePack-keyed, so the same array can live in MetaSaveData
        /// under key 5 and be assigned back on load.
        /// </summary>
        [Serializable]
        [MessagePackObject]
        public class GeneratorMultipliers
        {
            /// <summary>
            /// A plain delegate field lets NonSerialized keep subscribers out of Unity
            /// serialization; the event below only forwards add and remove to it.
            /// </summary>
            [NonSerialized] private Action _onSomeValueChanged;
            
            public event Action OnSomeValueChange
            {
                add
                {
                    _onSomeValueChanged += value;
                }
                remove
                {
                    _onSomeValueChanged -= value;
                }
            }

            [SerializeField] private float _powerMultiplier = 1;

            [Key(0)]
            public float PowerMultiplier
            {
                get => _powerMultiplier;
                set
                {
                    if(value != _powerMultiplier)
                    {
                        _powerMultiplier = value;
                        _onSomeValueChanged?.Invoke();
                    }
                }
            }

            [SerializeField] private float _rateMultiplier = 1;

            [Key(1)]
            public float RateMultiplier
            {
                get => _rateMultiplier;
                set
                {
                    if(value != _rateMultiplier)
                    {
                        _rateMultiplier = value;
                        _onSomeValueChanged?.Invoke();
                    }
                }
            }

            [SerializeField] private float _upgradeCostMultiplier = 1;

            [Key(2)]
            public float UpgradeCostMultiplier
            {
                get => _upgradeCostMultiplier;
                set
                {
                    if(value != _upgradeCostMultiplier)
                    {
                        _upgradeCostMultiplier = value;
                        _onSomeValueChanged?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Must run after PersistenceManager has loaded DemoData and after GeneratorsManager has
        /// its generators, because both are read here.
        /// </summary>
        public void Initialize()
        {
            // On a first session nothing is loaded, and the serialized inspector values stay in
            // place.
            if(!PersistenceManager.Instance.IsFirstSession)
            {
                // Writing the backing fields skips the setters, so no OnSomeValueChange fires
                // while loading.
                _tapPowerMultiplier = PersistenceManager.Instance.Get<DemoData>().Meta.TapPowerMultiplier;
                _tapUpgradeCostMultiplier = PersistenceManager.Instance.Get<DemoData>().Meta.TapUpgradeCostMultiplier;
                _globalGeneratorPowerMultiplier = PersistenceManager.Instance.Get<DemoData>().Meta.GlobalGeneratorPowerMultiplier;
                _globalGeneratorRateMultiplier = PersistenceManager.Instance.Get<DemoData>().Meta.GlobalGeneratorRateMultiplier;
                // This reads the saved upgrade cost multiplier.
                _globalGeneratorUpgradeCostMultiplier = PersistenceManager.Instance.Get<DemoData>().Meta.GlobalGeneratorUpgradeCostMultiplier;

                // The saved per-generator array is used only if present and sized to the current
                // generator count. For example, a save with 3 entries while 4 generators exist is
                // ignored, and the inspector array is kept.
                if(PersistenceManager.Instance.Get<DemoData>().Meta.GeneratorsMultipliers != null && PersistenceManager.Instance.Get<DemoData>().Meta.GeneratorsMultipliers.Length == GeneratorsManager.Instance.Generators.Length)
                {
                    // This replaces the array reference, so panels that already subscribed to the
                    // old entries would keep listening to objects no longer used. Run this before
                    // generator panels initialize.
                    _generatorsMultipliers = PersistenceManager.Instance.Get<DemoData>().Meta.GeneratorsMultipliers;
                }
            }
        }
    }
}
