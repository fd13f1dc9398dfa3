/*
 * Wires a GameServicesController into the module system and exposes it together with a
 * PrestigeModule reference set in the Inspector. Setup runs the base Setup and then hands this
 * module to the controller, and InitComponents calls the controller's Init.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
    public class GameServicesModule : Module
    {
        #region Inspector

        [SerializeField, BoxGroup("Components")]
        GameServicesController _controller;

        [SerializeField, BoxGroup("Dependencies")]
        PrestigeModule _prestige;

        #endregion
        #region Public Properties

        public GameServicesController Controller
        {
            get { return _controller; }
        }

        public PrestigeModule Prestige
        {
            get { return _prestige; }
        }

        #endregion
        #region Abstract and Virtual Methods

        protected override void InitComponents()
        {
            _controller.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _controller.Setup(this);
        }

        #endregion
    }
}
