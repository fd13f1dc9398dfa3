/*
 * Ties the collect tutorial's controller and persistence component to the generators and tutorial
 * views. Setup restores the saved completion flag into _isCompleted, passes the module to the
 * controller and clears the persistence data. InitComponents starts the controller, which waits
 * for the modules manager to finish loading if it has not. Complete sets the flag, saves
 * asynchronously, raises OnComplete and destroys both components.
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
    public class CollectTutorialModule : TutorialModule
    {
        [SerializeField]
        [BoxGroup("Components")]
        private CollectTutorialController    _controller;
        [SerializeField]
        [BoxGroup("Components")]
        private CollectTutorialPersistenceManager   _persistence;

        /// <summary>
        /// Source of generator panel 0 and of the generators module the controller watches.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private GeneratorsView               _generatorsView;
        /// <summary>
        /// Used by the controller for camera locking; the controller's own serialized view draws
        /// the prompt.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private TutorialView                 _tutorialView;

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
            // The controller may start at once or wait for the modules manager to finish loading.
            _controller.Init();
        }
        protected override void Dispose()
        {
            // Destroys only the two components, not this GameObject.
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
            _isCompleted = true;
            // The flag is set before SaveAsync, whose data Fill copies from this module.
            _persistence.SaveAsync();
            _persistence.Clear();

            // Listeners run before Dispose destroys the controller and persistence components.
            OnComplete?.Invoke();

            Dispose();
        }
    }
}
