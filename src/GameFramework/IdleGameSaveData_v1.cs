/*
 * Root save record, serialized by MessagePack through integer keys 0–4 and by Unity through the
 * private fields. Each section getter creates an empty section on first access, so callers never
 * see a null section, and Clear drops the sections only until the next read. FillData stamps the
 * current time and asks each section to copy the live controller state. GetTimeSinceLastUpdate
 * measures elapsed time against that stamp.
 */
using System;

using UnityEngine;
using MessagePack;

using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.IdleGenerators.Improves;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Reset;

namespace com.RalleVel.GameFramework
{
    [Serializable]
    [MessagePackObject(keyAsPropertyName: false)]
    public class IdleGameSaveData_v1 : ISaveData
    {
        /// <summary>
        /// The key numbers, not the property order, define the MessagePack layout, so changing them
        /// breaks reading saves that already exist.
        /// </summary>
        [Key(0)]
        public double Timestamp { get { return _timestamp; }  set { _timestamp = value; } }
        [Key(1)]
        public ResetSaveData Reset { get { if (_reset == null) { _reset = new ResetSaveData(); } return _reset; } set { _reset = value; } }
        [Key(2)]
        public EconomySaveData Economy { get { if (_economy == null) { _economy = new EconomySaveData(); } return _economy; } set { _economy = value; } }
        [Key(3)]
        public GeneratorsSaveData Generators { get { if (_generators == null) { _generators = new GeneratorsSaveData(); } return _generators; } set { _generators = value; } }
        [Key(4)]
        public ImproveGeneratorsSaveData Improvements { get { if (_improvements == null) { _improvements = new ImproveGeneratorsSaveData(); } return _improvements; } set { _improvements = value; } }

        [SerializeField]
        private double _timestamp;

        [SerializeField]
        private ResetSaveData _reset;

        [SerializeField]
        private EconomySaveData _economy;

        [SerializeField]
        private GeneratorsSaveData _generators;

        [SerializeField]
        private ImproveGeneratorsSaveData _improvements;

        private double _loadTimestamp;
        private double _timeSinceLastUpdate = -1;

        public double GetTimeSinceLastUpdate()
        {
            // A zero timestamp means the data was never filled, so no elapsed time is reported.
            if (_timestamp == 0)
            {
                return 0;
            }

            // -1 means the value has not been computed yet. The difference is cached on the first
            // call; for example, a load stamp of 1000 and a saved stamp of 400 give 600 until
            // Clear resets it.
            if (_timeSinceLastUpdate < 0)
            {
                _timeSinceLastUpdate = _loadTimestamp - _timestamp;
            }
            return _timeSinceLastUpdate;
        }

        public virtual void FillData()
        {
            _timestamp = TimeHelper.GetTimestamp();
            Reset.FillData();
            Economy.FillData();
            Generators.FillData();
            Improvements.FillData();
        }

        /// <summary>
        /// Clear out all temporary data
        /// </summary>
        public virtual void Clear()
        {
            // Setting this back to -1 forces the elapsed time to be recomputed on the next
            // request.
            _timeSinceLastUpdate = -1;
            _reset = null;
            _economy = null;
            _generators = null;
            _improvements = null;
        }

        public void SetFromVersion(ISaveData originData, int originVersion)
        {
        }
    }
}
