using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace com.RalleVel.GameFramework.Persistence
{
    /// <summary>
    /// Converts older save files before the modules load theirs. ModulesManager runs Upgrade as a
    /// coroutine and shows Progress out of TotalSteps.
    /// </summary>
    public abstract class Upgrader : SerializedMonoBehaviour
    {
        #region Properties
        public abstract int TotalSteps { get; }
        public int Progress { get; protected set; }
        #endregion

        #region Methods
        public abstract IEnumerator<float> Upgrade();
        #endregion
    }
}
