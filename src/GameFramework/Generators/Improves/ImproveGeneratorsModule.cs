/*
 * Module for generator improvements. It wires its progression, controller and persistence together
 * and exposes the generators module and the currency used to pay. Setup order matters: persistence
 * is set up first so the progression can read the saved indexes, then the progression, then the
 * controller. InitComponents replays the improvements already bought.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using DG;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Economy;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    public class ImproveGeneratorsModule : Module
    {
        [SerializeField, BoxGroup("Components")] private ImproveGeneratorsProgression _progression;
        [SerializeField, BoxGroup("Components")] private ImproveGeneratorsController _controller;
        [SerializeField, BoxGroup("Components")] private ImproveGeneratorsPersistenceManager _persistence;
        [SerializeField, BoxGroup("Dependencies")] private GeneratorsModule _generators;
        [SerializeField, BoxGroup("Dependencies")] private CurrencyController _purchaseCurrency;
        
        public ImproveGeneratorsProgression Progression => _progression;
        public ImproveGeneratorsController Controller => _controller;
        public GeneratorsModule Generators => _generators;
        public ImproveGeneratorsPersistenceManager Persistence => _persistence;
        public CurrencyController PurchaseCurrency => _purchaseCurrency;

        protected override void InitComponents()
        {
            _controller.Init();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _progression.Setup(this);
            _controller.Setup(this);
            
            // Drops the save data cached while the progression was set up, so later reads come
            // fresh from file.
            _persistence.Clear();
        }
    }
}
