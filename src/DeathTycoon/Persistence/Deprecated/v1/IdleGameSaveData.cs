/*
 * Top-level save record that bundles the prestige, economy, generator and improvement sections
 * with the moment it was written. Fill stamps that moment, while the constructor stamps when the
 * instance was built. GetTimeSinceLastUpdate subtracts the two once and caches the gap. Section
 * getters create empty sections on demand, and Clear drops the sections along with the cached gap.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class IdleGameSaveData : ISaveData<Module>
    {
        [SerializeField]
        double _timestamp;

        [SerializeField]
        PrestigeSaveData _prestige;
        [SerializeField]
        EconomySaveData _economy;
        [SerializeField]
        GeneratorsSaveData _generators;
        [SerializeField]
        ImproveGeneratorsSaveData _improvements;

        /// <summary>
        /// Captured in the constructor and carrying no Key, so it is not part of the MessagePack
        /// payload.
        /// </summary>
        double _loadTimestamp;
        /// <summary>
        /// -1 marks the gap as not yet computed; any value at or above 0 is the cached result.
        /// </summary>
        double _timeSinceLastUpdate = -1;

        public IdleGameSaveData()
        {
            _loadTimestamp = TimeHelper.GetTimestamp();
        }

        [Key(0)]
        public double Timestamp { get => _timestamp; set => _timestamp = value; }

        [Key(1)]
        public PrestigeSaveData Prestige
        {
            get
            {
                // Each section getter lazily creates an empty section, so callers never get null
                // here, even after Clear or after assigning null.
                if (_prestige == null)
                {
                    _prestige = new PrestigeSaveData();
                }
                return _prestige;
            }
            set { _prestige = value; }
        }

        [Key(2)]
        public EconomySaveData Economy
        {
            get
            {
                if (_economy == null)
                {
                    _economy = new EconomySaveData();
                }
                return _economy;
            }
            set { _economy = value; }
        }

        [Key(3)]
        public GeneratorsSaveData Generators
        {
            get
            {
                if (_generators == null)
                {
                    _generators = new GeneratorsSaveData();
                }
                return _generators;
            }
            set { _generators = value; }
        }

        [Key(4)]
        public ImproveGeneratorsSaveData Improvements
        {
            get
            {
                if (_improvements == null)
                {
                    _improvements = new ImproveGeneratorsSaveData();
                }
                return _improvements;
            }
            set { _improvements = value; }
        }

        public double GetTimeSinceLastUpdate()
        {
            // A zero timestamp is treated as no earlier save, so no elapsed time is reported and
            // nothing is cached.
            if (_timestamp == 0)
            {
                return 0;
            }
            if (_timeSinceLastUpdate < 0)
            {
                // Computed only once: saved at 1000 and constructed at 1600 gives 600, and later
                // calls keep returning 600 until Clear resets the cache.
                _timeSinceLastUpdate = _loadTimestamp - _timestamp;
            }
            return _timeSinceLastUpdate;
        }

        public virtual void Fill(Module context)
        {
            _timestamp = TimeHelper.GetTimestamp();
        }

        public virtual void Clear()
        {
            _timeSinceLastUpdate = -1;
            _prestige = null;
            _economy = null;
            _generators = null;
            _improvements = null;
        }
    }
}
