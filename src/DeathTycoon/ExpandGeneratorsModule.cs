/*
 * Owns generator expansions. It creates one expansion controller per generator by instantiating
 * the generator model's prefab and taking its ExpandGeneratorController, then initializes each
 * with this module and that generator. Setup wires the persistence manager to the module.
 * Controllers read and save their indices through that manager and pay rewards through the reward
 * currency.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Persistence;
using Generator = com.RalleVel.GameFramework.Generators.Generator;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    
    public class ExpandGeneratorsModule : Module
    {
        [SerializeField, BoxGroup("Components")] private ExpandGeneratorsPersistenceManager _persistence;
        
        [SerializeField, BoxGroup("Dependencies")] private GameFramework.Generators.GeneratorsModule _generators;
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _rewardCurrency;
        
        private ExpandGeneratorController[] _controllers;

        public GameFramework.Generators.GeneratorsModule Generators => _generators;
        public ExpandGeneratorsPersistenceManager Persistence => _persistence;
        public CurrencyController RewardCurrency => _rewardCurrency;

        public ExpandGeneratorController[] Controllers => _controllers;

        protected override void InitComponents()
        {
            _isInitialized = true;
            // Controllers line up with the generators array, so controller i serves generator i,
            // matching the per-generator save entries. Clear runs only after every controller has
            // read its saved state in Init.
            _controllers = new ExpandGeneratorController[_generators.Controller.Generators.Length];
            for (int i = 0; i < _generators.Controller.Generators.Length; i++)
            {
                _controllers[i] = Instantiate(_generators.Controller.Generators[i].Model.Prefab).GetComponent<ExpandGeneratorController>();
                _controllers[i].Init(this, _generators.Controller.Generators[i]);
            }
            _persistence.Clear();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            _persistence.Setup(this);
        }
    }

}
