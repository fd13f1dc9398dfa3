/*
 * Links the generator components together and exposes them, plus the purchase and collect
 * currencies, to each Generator through its context. RequireComponent keeps all five components on
 * the same object. Setup runs in dependency order: persistence first, because the controller reads
 * saved data and the time since the last save. Progression comes before the controller, because
 * generators read its multipliers and subscribe to its events during setup. InitComponents starts
 * the controller's updates and the offline controller.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.GameFramework.Generators
{
    [RequireComponent(typeof(GeneratorsManager))]
    [RequireComponent(typeof(GeneratorsController))]
    [RequireComponent(typeof(GeneratorsProgression))]
    [RequireComponent(typeof(OfflineGeneratorsController))]
    [RequireComponent(typeof(GeneratorsPersistenceManager))]
    public class GeneratorsModule : Module
    {
        [SerializeField, BoxGroup("Components")] private GeneratorsManager _manager;
        [SerializeField, BoxGroup("Components")] private GeneratorsController _controller;
        [SerializeField, BoxGroup("Components")] private GeneratorsProgression _progression;
        [SerializeField, BoxGroup("Components")] private OfflineGeneratorsController _offline;
        [SerializeField, BoxGroup("Components")] private GeneratorsPersistenceManager _persistence;
        /// <summary>
        /// Generators pay upgrade costs from this currency; their output goes to _collectCurrency.
        /// </summary>
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _purchaseCurrency;
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _collectCurrency;

        #region Properties
        public GeneratorsManager Manager { get { return _manager; } }
        public GeneratorsController Controller { get { return _controller; } }
        public GeneratorsProgression Progression { get { return _progression; } }
        public OfflineGeneratorsController Offline { get { return _offline; } }

        public CurrencyController PurchaseCurrency { get { return _purchaseCurrency; } }
        public CurrencyController CollectCurrency { get { return _collectCurrency; } }

        public GeneratorsPersistenceManager Persistence { get { return _persistence; } }
        #endregion

        protected override void InitComponents()
        {
            _controller.Init();
            _offline.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            _persistence.Setup(this);
            _progression.Setup(this);
            _controller.Setup(this);
            _offline.Setup(this);
        }
    }
}
