/*
 * Holds the parts of the currency pack feature, each assigned in the inspector and exposed
 * read-only. Setup passes the module to persistence first and then to the free pack controller,
 * which reads the saved data and the store catalog.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyPacksModule : Module
    {
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Components")]
        private FreeCurrencyPacksController _freeController;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Components")]
        private CurrencyPacksPersistenceManager _persistence;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Components")]
        private CurrencyPacksStoreManager _storeManager;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Dependencies")]
        private CurrencyController _rewardCurrency;

        public FreeCurrencyPacksController FreeController => _freeController;
        public CurrencyPacksPersistenceManager Persistence => _persistence;
        public CurrencyPacksStoreManager StoreManager => _storeManager;
        public CurrencyController RewardCurrency => _rewardCurrency;

        /// <summary>
        /// Init registers the free controller for updates only when countdowns already exist.
        /// </summary>
        protected override void InitComponents()
        {
            _freeController.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup (gameManager);
            _persistence.Setup(this);
            // The controller's Setup reads Persistence.Data, so persistence is set up before it.
            _freeController.Setup(this);
            // Clear runs only after the controller has read the saved timers.
            _persistence.Clear();
        }
    }
}
