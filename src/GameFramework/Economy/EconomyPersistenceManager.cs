using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Economy
{
    public class EconomyPersistenceManager : PersistenceManager<EconomyModule, EconomySaveData>
    {
        /// <summary>
        /// Saves synchronously on pause, since income is added without saving each time.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause && _context != null && _context.ModulesManager != null
                && _context.ModulesManager.IsLoaded && _context.IsInitialized)
            {
                Save();
            }
        }
    }
}
