/*
 * Groups the game-state components (session manager, first-time flow controller and persistence)
 * with optional links to the generators, temporary boost and ads modules. RequireComponent keeps
 * the three components on the same object. Setup prepares persistence first, because the manager
 * and the flow controller read Persistence.Data in their own Setup, and then clears persistence.
 * InitComponents later inits the manager and then the flow controller.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Ads;

namespace com.RalleVel.DeathTycoon
{
    [RequireComponent
        (
            typeof(GameStateManager),
            typeof(FtueStateController),
            typeof(GameStatePersistenceManager)
        )]
    public class GameStateModule : Module
    {
        #region Inspector

        [SerializeField, BoxGroup("Components")]
        GameStateManager _manager;

        [SerializeField, BoxGroup("Components")]
        FtueStateController _ftueStateController;

        [SerializeField, BoxGroup("Components")]
        GameStatePersistenceManager _persistence;

        [SerializeField, BoxGroup("Optional Dependencies")]
        GeneratorsModule _generators;

        [SerializeField, BoxGroup("Optional Dependencies")]
        TemporaryBoostModule _temporaryBoost;

        [SerializeField, BoxGroup("Optional Dependencies")]
        AdsModule _ads;

        #endregion
        #region Public Properties

        public GameStateManager Manager
        {
            get { return _manager; }
        }

        public FtueStateController FtueStateController
        {
            get { return _ftueStateController; }
        }

        public GameStatePersistenceManager Persistence
        {
            get { return _persistence; }
        }

        public GeneratorsModule Generators
        {
            get { return _generators; }
        }

        public TemporaryBoostModule TemporaryBoost
        {
            get { return _temporaryBoost; }
        }

        /// <summary>
        /// Dereferences the generators module, so it throws when Generators is null; callers check
        /// Generators first.
        /// </summary>
        public CurrencyController GeneratorsIncomeCurrency
        {
            get { return _generators.CollectCurrency; }
        }

        public AdsModule Ads
        {
            get { return _ads; }
        }
        #endregion
        #region Abstract and Virtual Methods

        protected override void InitComponents()
        {
            _manager.Init();
            _ftueStateController.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _manager.Setup(this);
            _ftueStateController.Setup(this);

            // Clear is called only after all three components have read the loaded data.
            _persistence.Clear();
        }
        #endregion
    }
}
