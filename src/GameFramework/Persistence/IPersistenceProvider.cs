namespace com.RalleVel.GameFramework.Persistence
{
    /// <summary>
    /// Reads and writes save data files. A missing or unreadable file loads as a new TSaveData.
    /// </summary>
    public interface IPersistenceProvider
    {
        TSaveData LoadData<TSaveData>(string filename) where TSaveData : new();
        bool SaveData<TSaveData>(TSaveData data, string filename);
        void SaveDataAsync<TSaveData>(TSaveData data, string filename);
    }
}
