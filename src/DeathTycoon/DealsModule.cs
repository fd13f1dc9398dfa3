/*
 * Connects the deals controller to its persistence and reward currency. Setup runs in a fixed
 * order: persistence first so saved data is ready, then the controller reads it, then persistence
 * Clear. InitComponents later calls the controller's Init.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Unity adds and keeps a DealsController on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(DealsController))]
    public class DealsModule : com.RalleVel.GameFramework.Module
    {
        [SerializeField, BoxGroup("Components")]
        private DealsController _controller;
        [SerializeField, BoxGroup("Components")]
        private DealsPersistenceManager _persistence;

        [SerializeField, BoxGroup("Dependencies")]
        private CurrencyController _rewardCurrency;

        #region Properties

        public DealsController Controller { get { return _controller; } }
        public DealsPersistenceManager Persistence { get { return _persistence; } }

        public CurrencyController RewardCurrency { get { return _rewardCurrency; } }

        #endregion

        protected override void InitComponents()
        {
            _controller.Init();
        }

        public override void Setup(com.RalleVel.GameFramework.ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);

            _controller.Setup(this);

            _persistence.Clear();
        }
    }
}
