/*
 * Ties the purchase-cards tutorial's controller and persistence component to the cards, store,
 * open-packs, economy and tutorial views it drives. Setup restores the saved completion flag into
 * _isCompleted before the controller's Setup reads IsCompleted to set up the cards button and the
 * store's packs, then clears the persistence data. InitComponents starts the step chain. Complete
 * sets the flag, saves asynchronously, raises OnComplete and destroys both components.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using I2.Loc;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.RalleVel.DeathTycoon
{
    public class PurchaseCardsTutorialModule : TutorialModule
    {
        [SerializeField]
        [BoxGroup("Components")]
        private PurchaseCardsTutorialController            _controller;
        [SerializeField]
        [BoxGroup("Components")]
        private PurchaseCardsTutorialPersistenceManager    _persistence;

        /// <summary>
        /// The controller enables this view and waits for it to show before the first story.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private CardsView                                  _cardsView;
        /// <summary>
        /// Provides the store screen, the cards packs module, and the Enabled and CardsPacksEnabled
        /// switches the controller changes.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private StoreView                                  _storeView;
        /// <summary>
        /// The controller waits for this view to show and then to hide before the final story.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private OpenCardsPacksView                         _openCardsPacksView;
        /// <summary>
        /// Used by the controller only to get the currency view passed to ShowCurrencyGift.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private EconomyView                                _economyView;
        /// <summary>
        /// Shows the stories, prompts, hand and currency gift for every step.
        /// </summary>
        [SerializeField]
        [BoxGroup("Views Dependencies")]
        private TutorialView                               _tutorialView;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public CardsView CardsView
        {
            get { return _cardsView; }
        }
        public StoreView StoreView
        {
            get { return _storeView; }
        }
        public OpenCardsPacksView OpenCardsPacksView
        {
            get { return _openCardsPacksView; }
        }
        public EconomyView EconomyView
        {
            get { return _economyView; }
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
            // Starts the step chain, which first waits for the cards view to show.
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
            // Restored before the controller's Setup, which reads IsCompleted to decide whether
            // the cards button and packs start enabled.
            _isCompleted = _persistence.Data.IsComplete;
            _controller.Setup(this);
            
            // Clear runs after the saved flag has been copied out of Data.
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
