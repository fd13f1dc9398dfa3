/*
 * Global singleton facade over a single PersistenceProvider. Initialize creates the provider only
 * on its first call, and every other member forwards to that provider, so Initialize must run
 * before any of them. Get casts the current save data to the requested type.
 */
using Sirenix.OdinInspector;

namespace com.RalleVel
{
    public class PersistenceManager : GlobalSingleton<PersistenceManager>
    {
        public bool IsFirstSession { get { return _provider.IsFirstSession; } }
        public ISaveData Data { get { return _provider.Data; } }

        private PersistenceProvider _provider;
        private float _nextSaveTime;
        private bool _autoSave;

        public void Initialize<TPersistenceProvider>() where TPersistenceProvider : PersistenceProvider, new()
        {
            // Later calls keep the first provider, even when they ask for a different provider
            // type.
            if(_provider == null)
            {
                _provider = new TPersistenceProvider();
            }
        }
        public TSaveData Get<TSaveData>() where TSaveData : ISaveData
        {
            // This is a direct cast, so requesting a type that doesn't match the stored data
            // throws InvalidCastException.
            return (TSaveData)Data;
        }
        public void LoadData()
        {
            _provider.LoadData();
        }
        public bool SaveData(out byte[] data)
        {
            return _provider.SaveData(out data);
        }
        public void SetData<TSaveData>(byte[] buffer, int version) where TSaveData : ISaveData, new()
        {
            _provider.SetData<TSaveData>(buffer, version);
        }
        public void SetData(byte[] buffer)
        {
            _provider.SetData(buffer);
        }
        public void SetData<TSaveData>(TSaveData data) where TSaveData : ISaveData
        {
            _provider.SetData(data);
        }
        public float GetTimeSinceLastSave()
        {
            return _provider.GetTimeSinceLastSave();
        }
    }
}
