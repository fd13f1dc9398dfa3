/*
 * Wires the element spawner to the game. It holds the generators for income, the soft and hard
 * currency controllers and the economy view that elements read through their context. Setup hands
 * this module to the controller after base setup, and InitComponents starts spawning.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.MissionSystem;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElementsModule : Module
    {
        [BoxGroup("Components"), SerializeField] private DynamicInteractiveElementsController _controller;
        [BoxGroup("Module Dependencies"), SerializeField] private GeneratorsModule _generators;
        [BoxGroup("Module Dependencies"), SerializeField] private CurrencyController _softCurrency;
        [BoxGroup("Module Dependencies"), SerializeField] private CurrencyController _hardCurrency;
        [BoxGroup("Views Dependencies"), SerializeField] private EconomyView _economyView;

        public DynamicInteractiveElementsController Controller => _controller;

        public GeneratorsModule Generators => _generators;

        public CurrencyController SoftCurrency => _softCurrency;

        public CurrencyController HardCurrency => _hardCurrency;

        public EconomyView EconomyView => _economyView;

        protected override void InitComponents()
        {
            // Builds the weighted pool and schedules the first spawn.
            _controller.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            // Base setup runs first, so ModulesManager is set before the controller can use it.
            _controller.Setup(this);
        }
    }
}
