/*
 * Ties the auto-collect tutorial's controller, persistence component and views together as a
 * TutorialModule. Setup restores the saved completion flag into _isCompleted, hands the module to
 * the controller, then clears the persistence data. Complete marks the tutorial done, saves
 * asynchronously, raises OnComplete and destroys both components. The controller reaches the
 * generators and the tutorial view only through the properties here.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using I2.Loc;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class AutoCollectTutorialModule : TutorialModule
    {
        [SerializeField]
        [BoxGroup("Components")]
        private AutoCollectTutorialController      _controller;
        [SerializeField]
        [BoxGroup("Components")]
        private AutoCollectTutorialPersistenceManager     _persistence;

        /// <summary>
        /// Supplies both the generators module and the view exposed to the controller.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private GeneratorsView                     _generatorsView;
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private TutorialView                       _tutorialView;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public GeneratorsModule GeneratorsModule
        {
            // Resolved through the generators view on every read, so it needs _generatorsView
            // assigned.
            get { return _generatorsView.GeneratorsModule; }
        }
        public GeneratorsView GeneratorsView
        {
            get { return _generatorsView; }
        }
        public TutorialView TutorialView
        {
            get { return _tutorialView; }
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC EVENTS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public override event Action OnComplete;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROTECTED FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        protected override void InitComponents()
        {
            // Starts the controller, which then waits for generator level changes.
            _controller.Init();
        }
        protected override void Dispose()
        {
            // Destroys only the two components, not this GameObject; destroying the controller
            // runs its OnDestroy, which detaches its generator handlers.
            Destroy(_controller);
            Destroy(_persistence);
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            
            _persistence.Setup(this);
            // The saved flag is copied out here, before Clear runs further down.
            _isCompleted = _persistence.Data.IsComplete;
            _controller.Setup(this);
            
            _persistence.Clear();
        }
        public override void Complete()
        {
            // The flag is set before SaveAsync, whose data Fill copies from this module.
            _isCompleted = true;
            _persistence.SaveAsync();
            _persistence.Clear();

            // Listeners run while the controller and persistence components still exist; Dispose
            // destroys them afterwards.
            OnComplete?.Invoke();

            Dispose();
        }
    }
}
