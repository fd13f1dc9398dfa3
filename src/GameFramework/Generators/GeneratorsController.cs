/*
 * Owns the runtime Generator list built from the manager's models and advances every generator's
 * countdown each update. Setup creates one Generator per model and restores saved data where an
 * entry exists. Init then subscribes to the static power-per-second dirty event and registers with
 * the update manager. The class also holds the rate and auto-collect settings generators read,
 * caches the summed output per second, and passes upgrade-level and global multiplier changes on
 * to all generators.
 */
using System.Collections.Generic;
using UnityEngine;

using com.RalleVel.GameFramework;
using Sirenix.Serialization;
using com.RalleVel.GameFramework.Components;

namespace com.RalleVel.GameFramework.Generators
{
    public class GeneratorsController : BetterBehaviour, IRebootable, IUpdatable
    {
        /// <summary>
        /// Cycle lengths at or below this count as fast: they run on the fixed _constantRate cycle,
        /// and generators scale their power by ConstantRate / rate.
        /// </summary>
        [SerializeField] private float _maxRate;
        [SerializeField] private float _constantRate;
        /// <summary>
        /// Generators at or above this level collect by themselves when a cycle ends; below it the
        /// output waits in CurrencyStored.
        /// </summary>
        [SerializeField] private uint _autoCollectLevel;

        private GeneratorsModule _context;
        private Generator[] _generators;
        
        private double _totalPowerPerSecond;
        private bool _totalPowerPerSecondDirty = true;

        public UpdateNodeInfo UpdateNode { get; set; }
        public Generator[] Generators { get { return _generators; } }
        public float MaxRate { get { return _maxRate; } }
        public float ConstantRate { get { return _constantRate; } }
        public double TotalPowerPerSecond
        {
            get
            {
                // The sum is recomputed only after some generator reported a Rate or Power change,
                // and each term uses that generator's own cache.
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
        public uint AutoCollectLevel { get { return _autoCollectLevel; } }

        private void OnDestroy()
        {
            if (UpdateManager.HasInstance)
                UpdateManager.Instance.Remove(this);

            Generator.OnPowerPerSecondDirty -= Generator_OnPowerPerSecondDirty;
        }

        public void OnUpdate()
        {
            for (var i = 0; i < _generators.Length; i++)
            {
                Generator generator = _generators[i];
                // Level 0 generators and those still holding stored output are paused. Subtracting
                // at most the time left keeps the countdown from going below 0.
                if (generator.Level > 0 && generator.CurrencyStored == 0)
                {
                    generator.NextGenerationTimeLeft -= Mathf.Min(UpdateManager.Instance.RealDeltaTime, generator.NextGenerationTimeLeft);
                    if (generator.NextGenerationTimeLeft <= 0)
                    {
                        generator.Store();
                        // Below the auto-collect level the generator stays stored and paused until
                        // Collect is called elsewhere.
                        if (generator.Level >= _autoCollectLevel)
                            generator.Collect();
                    }
                }
            }
        }

        private void Generator_OnPowerPerSecondDirty(Generator generator)
        {
            // The event is static, so a change in any generator invalidates this total.
            _totalPowerPerSecondDirty = true;
        }

        public void Setup(GeneratorsModule context)
        {
            _context = context;
            GeneratorsSaveData saveData = _context.Persistence.Data;

            _generators = new Generator[_context.Manager.Generators.Length];
            for (int i = 0; i < _context.Manager.Generators.Length; i++)
            {
                _generators[i] = new Generator(_context.Manager.Generators[i]);
                // Saved entries are matched by index; with no list, or for models past its end, a
                // generator gets a fresh setup.
                if (saveData.List == null || i >= saveData.List.Length)
                    _generators[i].Setup(_context, i);
                else
                    _generators[i].Setup(_context, i, saveData.List[i]);
            }
        }

        public void Init()
        {
            Generator.OnPowerPerSecondDirty += Generator_OnPowerPerSecondDirty;
            UpdateManager.Instance.Add(this);
        }

        /// <summary>
        /// Reset all generators
        /// </summary>
        public void Reboot()
        {
            // Updates stop here and this method does not register them again. Progression is
            // rebooted before the generators, and persistence is saved before it is cleared.
            UpdateManager.Instance.Remove(this);

            _context.Progression.Reboot();
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].Reboot();
            }

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }

        public void SetNextUpgradeLevels(uint levels)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                // Each generator raises 0 to 1 itself and refreshes next-level values only when
                // its level is above 0.
                _generators[i].NextUpgradeLevels = levels;
            }
        }

        /// <summary>
        /// Sets next upgrade levels taking into account the passed soft currency.
        /// Different generators will have differente values depending if it cost
        /// more or less the next level upgrade
        /// </summary>
        public void SetNextUpgradeLevelsAsMaxLevel(double softCurrency)
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                // Each generator gets its own count from its model's max-levels equation for the
                // same currency amount.
                _generators[i].NextUpgradeLevels = _generators[i].GetMaxUpgradeLevels(softCurrency);
            }
        }

        public void AddGlobalPowerMultiplier(double multiplier)
        {
            // Each generator's Improve or Decrease call updates its stored factor and scales its
            // current values.
            for (int i = 0; i < _generators.Length; i++)
            {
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
