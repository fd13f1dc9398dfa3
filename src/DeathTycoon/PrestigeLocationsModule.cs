/*
 * Connects the prestige locations manager to the module system. Setup hands this module to the
 * manager as its context, which gives the manager the Prestige dependency, and InitComponents then
 * computes the current location.
 */
using UnityEngine;
using I2.Loc;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Prestige locations module
    /// </summary>
    public class PrestigeLocationsModule : com.RalleVel.GameFramework.Module
    {
        #region SerializedFields
        [SerializeField, BoxGroup("Components")] private PrestigeLocationsManager _manager = null;

        [SerializeField, BoxGroup("Dependencies")] private com.RalleVel.GameFramework.Prestige.PrestigeModule _prestige = null;

        #endregion

        #region PublicProperties
        public PrestigeLocationsManager Manager
        {
            get
            {
                return _manager;
            }
        }

        public com.RalleVel.GameFramework.Prestige.PrestigeModule Prestige
        {
            get
            {
                return _prestige;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Init reads the prestige count through the context that Setup provides, so Setup must
        /// have run before this.
        /// </summary>
        protected override void InitComponents()
        {
            _manager.Init();
        }
        public override void Setup(com.RalleVel.GameFramework.ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _manager.Setup(this);
        }
        #endregion
    }
}
