/*
 * Wires the piggy bank controller and its persistence together. Setup runs base setup, then
 * persistence setup, then controller setup, and finally clears persistence. The controller must
 * come after persistence because it reads Persistence.Data. InitComponents later calls the
 * controller's Init, which relies on the context stored during Setup. IncomeCurrency is where
 * cracked rewards are paid.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PiggyBankModule : Module
    {
        #region Private members

        #region Components

        [SerializeField]
        [BoxGroup("Components")]
        private PiggyBankController _controller = null;

        [SerializeField]
        [BoxGroup("Components")]
        private PiggyBankPersistenceManager _persistence = null;

        #endregion

        #region Dependencies

        [SerializeField]
        [BoxGroup("Dependencies")]
        private CurrencyController _incomeCurrency = null;

        #endregion

        #region Private methods

        protected override void InitComponents()
        {
            _controller.Init();
        }

        #endregion

        #endregion

        #region Public properties

        public CurrencyController IncomeCurrency { get => _incomeCurrency; }

        public PiggyBankController Controller { get => _controller; }
        public PiggyBankPersistenceManager Persistence { get => _persistence; }

        #endregion

        #region Public methods

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _controller.Setup(this);

            _persistence.Clear();
        }

        #endregion
    }
}
