/*
 * Extends the generic persistence manager to record when data is loaded and to report how much
 * time passed between the last save and that load.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    public class GameStatePersistenceManager : PersistenceManager<GameStateModule, GameStateSaveData>
    {
        #region Private Members

        double _loadTimestamp;

        double _timeSinceLastUpdate;

        #endregion
        #region Public Methods

        public override GameStateSaveData Load()
        {
            _loadTimestamp = TimeHelper.GetTimestamp();

            return base.Load();
        }

        /// <summary>
        /// Returns load time minus save time, e.g. saved at 1000 and loaded at 2800 gives 1800. A
        /// positive result is cached, and it returns 0 when there is no data or the timestamp is
        /// zero.
        /// </summary>
        public double SaveTimeElapsed()
        {
            if (Data != null && _data.SaveTimestamp != 0)
            {
                if (_timeSinceLastUpdate <= 0)
                {
                    _timeSinceLastUpdate = _loadTimestamp - _data.SaveTimestamp;
                }

                return _timeSinceLastUpdate;
            }

            return 0;
        }

        #endregion
    }
}
