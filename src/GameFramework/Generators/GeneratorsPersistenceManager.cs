/*
 * Saves the generators module and measures how long the game was away, from the last save to the
 * current load; OfflineGeneratorsController turns that time into a reward. The load moment is
 * stamped by Load and SetData. When the app pauses, the manager saves and then clears both the
 * stamp and the cached elapsed time, so the next read measures the new interval.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Generators
{
    public class GeneratorsPersistenceManager : PersistenceManager<GeneratorsModule
        , GeneratorsSaveData>
    {
        /// <summary>
        /// 0 means unset, and the LoadTimestamp getter then stamps the current time.
        /// </summary>
        private double _loadTimestamp;
        private float _timeSinceLastUpdate;
        private double LoadTimestamp
        {
            get
            {
                if (_loadTimestamp <= 0)
                    _loadTimestamp = TimeHelper.GetTimestamp();
                
                return _loadTimestamp;
            }
        }
        public float TimeSinceLastSave
        {
            get {
                // No data, or a save timestamp of 0 (never saved), gives 0 away time. Reading Data
                // loads the file first if nothing is cached.
                if (Data == null || _data.SaveTimestamp == 0)
                    return 0;
                
                // Computed once and cached. For example, a load at 1000 and a save at 940 give 60
                // s. A result of 0 or less is not kept, so it is recomputed on each read.
                if(_timeSinceLastUpdate <= 0)
                    _timeSinceLastUpdate = (float) (LoadTimestamp - _data.SaveTimestamp);

                return _timeSinceLastUpdate;
            }
        }

        public override GeneratorsSaveData Load()
        {
            _loadTimestamp = TimeHelper.GetTimestamp();
            return base.Load();
        }

        public override void SetData(GeneratorsSaveData data, string filename, bool async = false)
        {
            _loadTimestamp = TimeHelper.GetTimestamp();
            base.SetData(data, filename, async);
        }

        private void OnApplicationPause(bool pause)
        {
            // Saves only on pause, and only after the module is set up and all modules are loaded.
            if (_context != null && _context.ModulesManager.IsLoaded && _context.IsInitialized && pause)
            {
                Save();
                _timeSinceLastUpdate = 0;
                _loadTimestamp = 0;
            }
        }
    }
}
