/*
 * Owns the runtime Generator array, built from the GeneratorsManager models and saved data, and
 * advances each generator's cycle timer once per update. A generator above level zero with nothing
 * stored counts down. At zero it stores one payout, and from the auto-collect level upward that
 * payout is collected at once, which restarts the timer. The total power per second is cached and
 * marked dirty through the static Generator event. Upgrade, upgrade-count and multiplier calls are
 * forwarded to every generator in turn.
 */
using UnityEngine;
using com.RalleVel.GameFramework.Offline;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    public class GeneratorsController : Singleton<GeneratorsController>, IUpdatable
    {
        /// <summary>
        /// The threshold between long cycles lasting Rate seconds and constant cycles of
        /// ConstantRate seconds.
        /// </summary>
        [SerializeField]
        private float _maxRate;
        [SerializeField]
        private float _constantRate;
        /// <summary>
        /// Generators at or above this level are collected automatically when their cycle ends.
        /// </summary>
        [SerializeField]
        private uint _autoCollectLevel;

        private UpdateNodeInfo _updateNode;
        
        private Generator[] _generators;
        private double _totalPowerPerSecond;
        private bool _totalPowerPerSecondDirty = true;

        public UpdateNodeInfo UpdateNode
        {
            get => _updateNode;
            set
            {
                _updateNode = value;
            }
        }

        public Generator[] Generators => _generators;

        public float MaxRate => _maxRate;

        public float ConstantRate => _constantRate;

        public double TotalPowerPerSecond
        {
            get
            {
                // Summed again only after a generator reports a change; rates of 2 and 3.5 per
                // second give 5.5 until the next dirty signal.
                if(_totalPowerPerSecondDirty)
                {
                    _totalPowerPerSecond = 0;
                    for (int i = 0; i < _generators.Length; i++)
                    {
                        _totalPowerPerSecond += _generators[i].PowerPerSecond;
                    }
                    _totalPowerPerSecondDirty = false;
                }
                return _totalPowerPerSecond;
            }
        }

        public uint AutoCollectLevel => _autoCollectLevel;

        private void OnDestroy()
        {
            if(UpdateManager.HasInstance)
            {
                UpdateManager.Instance.Remove(this);
            }
            // The event is static, so it has to be removed here or it keeps a reference to this
            // controller.
            Generator.OnPowerPerSecondDirty -= Generator_OnPowerPerSecondDirty;
        }

        public void OnUpdate()
        {
            for(int i = 0; i < _generators.Length; i++)
            {
                Generator generator = _generators[i];
                // A generator holding an uncollected payout stays frozen until Collect empties it.
                if(generator.Level > 0 && generator.SoftCurrencyStored == 0)
                {
                    // Subtracting min(delta, timer) stops at zero: 0.3 s left with a 0.5 s frame
                    // ends at 0, and the spare 0.2 s is not carried into the next cycle; a
                    // negative timer is lifted to 0.
                    generator.NextGenerationTimeLeft -= Mathf.Min(UpdateManager.Instance.RealDeltaTime, generator.NextGenerationTimeLeft);
                    if(generator.NextGenerationTimeLeft <= 0)
                    {
                        generator.Store();
                        // Below the auto-collect level the payout stays stored and waits for a
                        // manual Collect.
                        if (generator.Level >= _autoCollectLevel)
                        {
                            generator.Collect();
                        }
                    }
                }
            }
        }

        private void Generator_OnPowerPerSecondDirty(Generator generator)
        {
            _totalPowerPerSecondDirty = true;
        }

        public void Initialize()
        {
            _generators = new Generator[GeneratorsManager.Instance.Generators.Length];
            for (int i = 0; i < GeneratorsManager.Instance.Generators.Length; i++)
            {
                _generators[i] = new Generator(GeneratorsManager.Instance.Generators[i]);
                // Saved entries are applied by index when the save has a list that long; extra
                // models start at level 0 with no timer.
                if (GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Generators.List != null &&
                    i < GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Generators.List.Length)
                {
                    _generators[i].SetData(GlobalSingleton<PersistenceManager>.Instance.Get<IdleGameSaveData_v1>().Generators.List[i]);
                }
            }
            // Subscribing and registering come after the array exists, since both lead to code
            // that walks _generators.
            Generator.OnPowerPerSecondDirty += Generator_OnPowerPerSecondDirty;
            UpdateManager.Instance.Add(this);
        }

        public void Reset()
        {
            // Unregisters from UpdateManager before resetting progression and every generator;
            // Initialize registers it again.
            UpdateManager.Instance.Remove(this);
            GeneratorsProgression.Instance.Reset();
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].Reset();
            }
        }

        
        public bool UpgradeGenerator(Generator generator)
        {
            return generator.Upgrade();
        }

        public void SetNextUpgradeLevels(uint levels)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                // The Generator setter turns 0 into 1 and ignores the count at level 0.
                _generators[i].NextUpgradeLevels = levels;
            }
        }

        public void SetNextUpgradeLevelsAsMaxLevel(double softCurrency)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                // Each generator is measured against the full amount on its own, so the counts do
                // not share one budget.
                _generators[i].NextUpgradeLevels = _generators[i].GetMaxUpgradeLevels(softCurrency);
            }
        }

        public void AddGlobalPowerMultiplier(double multiplier)
        {
            for(int i = 0; i < _generators.Length; i++)
            {
                // Each generator updates both its stored multiplier and its live values.
                _generators[i].ImprovePowerMultiplier(multiplier);
            }
        }

        public void AddGlobalRateMultiplier(float multiplier)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].ImproveRateMultiplier(multiplier);
            }
        }

        public void AddGlobalUpgradeCostMultiplier(float multiplier)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].ImproveUpgradeCostMultiplier(multiplier);
            }
        }

        public void SubstractGlobalPowerMultiplier(double divider)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].DecreasePowerMultiplier(divider);
            }
        }

        public void SubstractGlobalRateMultiplier(float divider)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].DecreaseRateMultiplier(divider);
            }
        }

        public void SubstractGlobalUpgradeCostMultiplier(float divider)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].DecreaseUpgradeCostMultiplier(divider);
            }
        }
    }
}
