/*
 * Connects the prestige feature to the module framework. It holds its components (controller,
 * progression and persistence) and its dependencies (generators and two currencies), and exposes
 * them so the components can reach each other through the module. Setup prepares persistence, then
 * the controller, then clears persistence. InitComponents then runs the controller's Init.
 */
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigeModule : Module
    {
        [SerializeField, BoxGroup("Components")]
        private PrestigeController _controller;

        [SerializeField, BoxGroup("Components")]
        private PrestigeProgression _progression;

        [SerializeField, BoxGroup("Components")]
        private PrestigePersistenceManager _persistence;

        [SerializeField, BoxGroup("Dependencies")]
        private GeneratorsModule _generators;

        [SerializeField, BoxGroup("Dependencies")]
        private CurrencyController _prestigeCurrency;

        [SerializeField, BoxGroup("Dependencies")]
        private CurrencyController _exchangeCurrency;


        public PrestigeModule()
        {
        }


        public PrestigeController Controller => _controller;

        public PrestigeProgression Progression => _progression;

        public PrestigePersistenceManager Persistence => _persistence;

        public GeneratorsModule Generators => _generators;

        public CurrencyController ExchangeCurrency => _exchangeCurrency;

        public CurrencyController PrestigeCurrency => _prestigeCurrency;

        protected override void InitComponents()
        {
            // Init reads the currencies and generators exposed here, so they must be assigned by
            // then.
            _controller.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            // Persistence is set up before the controller because the controller's Setup reads
            // Persistence.Data.
            _persistence.Setup(this);
            _controller.Setup(this);
            // Clear runs only after the controller has copied the loaded values into its own
            // fields.
            _persistence.Clear();
        }
    }
}
