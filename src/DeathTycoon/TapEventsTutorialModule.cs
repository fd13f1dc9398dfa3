/*
 * Tutorial module that wires a controller and a persistence manager to the tap-events and tutorial
 * views. Setup loads the saved completion flag and hands the module to both components, and
 * InitComponents starts the controller. Complete marks the module done, saves asynchronously,
 * raises OnComplete, then destroys both components.
 */
using com.RalleVel.GameFramework;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventsTutorialModule : TutorialModule
    {
        #region EVENTS
        public override event Action OnComplete;
        #endregion

        #region VARIABLES
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Components")]
        private TapEventsTutorialController _controller;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Components")]
        private TapEventsTutorialPersistenceManager _persistence;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
        private TapEventsView _tapEventsView;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
        private TutorialView _tutorialView;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Reads through the view, so _tapEventsView must be assigned before the controller uses
        /// it.
        /// </summary>
        public TapEventsModule TapEventsModule { get { return _tapEventsView.TapEventsModule; } }
        public TapEventsView TapEventsView { get { return _tapEventsView; } }
        public TutorialView TutorialView { get { return _tutorialView; } }
        #endregion

        #region OVERRIDE METHODS
        protected override void InitComponents()
        {
            _controller.Init();
        }

        protected override void Dispose()
        {
            Destroy(_controller);
            Destroy(_persistence);
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            _persistence.Setup(this);
            // The completion state is restored from saved data before the controller receives the
            // module.
            _isCompleted = _persistence.Data.IsComplete;
            _controller.Setup(this);
            _persistence.Clear();
        }

        public override void Complete()
        {
            _isCompleted = true;
            _persistence.SaveAsync();
            _persistence.Clear();
            if (OnComplete != null)
                OnComplete();
            // Dispose destroys the controller that called Complete, so it runs last, after
            // listeners are notified.
            Dispose();
        }
        #endregion
    }
}
