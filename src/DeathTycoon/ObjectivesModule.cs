/*
 * Module that wires the objectives controller and persistence to the generators, cards packs and
 * reward currency it depends on. Setup restores saved progress, and InitComponents hooks the
 * controllers to generator level changes.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesModule : Module
    {
        //VARIABLES AND PROPERTIES
        [SerializeField, BoxGroup("Components")]
        private ObjectivesController _controller;
        [SerializeField, BoxGroup("Components")]
        private ObjectivesPersistenceManager _persistence;

        [SerializeField, BoxGroup("Dependencies")]
        private GeneratorsModule _generators;
        [SerializeField, BoxGroup("Dependencies")]
        private CardsPacksModule _cardsPack;
        [SerializeField, BoxGroup("Dependencies")]
        private CurrencyController _rewardCurrency;

        public ObjectivesController Controller => _controller;
        public ObjectivesPersistenceManager Persistence => _persistence;
        public GeneratorsModule Generators => _generators;
        public CardsPacksModule CardsPack => _cardsPack;
        public CurrencyController RewardCurrency => _rewardCurrency;

        protected override void InitComponents()
        {
            _controller.Init();
        }
        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            // Persistence is set up before the controller because the controller's Setup reads
            // Persistence.Data.
            _persistence.Setup(this);
            _controller.Setup(this);
            // Clear runs only after the controller has read the loaded data.
            _persistence.Clear();
        }
    }
}
