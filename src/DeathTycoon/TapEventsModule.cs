/*
 * Wires the tap-event feature into the module system, holding the controller and persistence
 * components and the generators and two currency controllers they use. Setup runs the base setup,
 * then persistence, then the controller, so save data is ready before the controller copies
 * records into the models. InitComponents then starts the controller's event cycle.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using Sirenix.OdinInspector;
using UnityEngine;


namespace com.RalleVel.DeathTycoon
{
    public class TapEventsModule : Module
    {
        [SerializeField, BoxGroup("Components")] private TapEventsController _controller;
        [SerializeField, BoxGroup("Components")] private TapEventsPersistenceManager _persistence;

        [SerializeField, BoxGroup("Dependencies")] private GeneratorsModule _generators;
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _softCurrency;
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _hardCurrency;

        public TapEventsController Controller => _controller;
        public TapEventsPersistenceManager Persistence => _persistence;
        public GeneratorsModule Generators => _generators;
        public CurrencyController SoftCurrency => _softCurrency;
        public CurrencyController HardCurrency => _hardCurrency;

        protected override void InitComponents()
        {
            _controller.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);

            _controller.Setup(this);

            // Clear runs only after the controller has copied the saved records.
            _persistence.Clear();
        }
    }
}
