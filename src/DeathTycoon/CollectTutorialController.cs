/*
 * Guides the player through collecting currency from the first generator. Init starts at once if
 * the modules manager is loaded, and otherwise waits for OnLoadComplete. BeginTutorial locks the
 * camera, flags a tutorial as active, and shows generator panel 0 and the configured canvases. If
 * generator 0 already stores currency, the collect prompt and pointing hand appear right away;
 * otherwise they wait until a store event leaves a positive amount. The first collect from
 * generator 0 removes the prompt, unlocks the camera, clears the tutorial flag and completes the
 * module.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
    public class CollectTutorialController : MonoBehaviour
    {
        /// <summary>
        /// Used directly for the panel, action and hand display; camera locking goes through the
        /// module's TutorialView instead.
        /// </summary>
        [SerializeField]
        [BoxGroup("UI")]
        private TutorialView      _tutorialView;

        [SerializeField]
        [BoxGroup("UI")]
        private Canvas[]          _showCanvas;
        [SerializeField]
        [BoxGroup("UI")]
        private Transform[]       _hideComponents;

        /// <summary>
        /// Localization term for the collect prompt, picked from a terms popup in the inspector.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        [TermsPopup]
        private string            _collectActionTextKey;

        private CollectTutorialModule    _context;
        /// <summary>
        /// Panel of the first generator, set in BeginTutorial and released in EndTutorial; the hand
        /// is anchored to its canvas.
        /// </summary>
        private GeneratorPanel           _generator0Panel;
        
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PRIVATE FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void BeginTutorial()
        {
            _context.TutorialView.DraggableCamera.MovementLocked = true;
            GameStateManager.IsTutorialActive = true;

            // Panel 0 provides the visuals, while generator 0 of the controller provides the
            // currency events.
            _generator0Panel = _context.GeneratorsView.GeneratorsPanels[0];
            _tutorialView.ShowGeneratorPanel(_generator0Panel);

            _tutorialView.ShowCanvas(_showCanvas);

            // Example: with 0 stored, the store handler is attached; the first store that brings
            // the amount above 0 shows the prompt.
            if(_context.GeneratorsView.GeneratorsModule.Controller.Generators[0].CurrencyStored > 0d)
            {
                ShowTutorial();
            }
            else
            {
                _context.GeneratorsView.GeneratorsModule.Controller.Generators[0].OnCurrencyStore += Generator0_OnSoftCurrencyStore;
            }
        }
        private void ShowTutorial()
        {
            _tutorialView.ShowAction(_collectActionTextKey, true);

            // The collect handler is attached only once the prompt is visible.
            _context.GeneratorsView.GeneratorsModule.Controller.Generators[0].OnCurrencyCollect += Generator0_OnSoftCurrencyCollect;
            _tutorialView.ShowUiHand((RectTransform)_generator0Panel.OwnedCanvas.transform, new Vector3(-0.2f, -0.1f, -0.1f), 300f, Vector3.one);
        }
        private void EndTutorial()
        {
            // Cleared before Complete, which destroys this controller.
            _generator0Panel = null;

            _tutorialView.HideUiHand();
            _tutorialView.HideAction();

            _context.TutorialView.DraggableCamera.MovementLocked = false;

            GameStateManager.IsTutorialActive = false;

            _context.Complete();
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // EVENT FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void ModulesManager_OnLoadComplete()
        {
            // Unsubscribes first, so a later load completion cannot start the tutorial again.
            _context.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;

            BeginTutorial();
        }
        private void Generator0_OnSoftCurrencyStore()
        {
            // The amount is checked again because a store event alone does not prove a positive
            // balance; the handler stays attached until it is positive.
            if(_context.GeneratorsView.GeneratorsModule.Controller.Generators[0].CurrencyStored > 0d)
            {
                _context.GeneratorsView.GeneratorsModule.Controller.Generators[0].OnCurrencyStore -= Generator0_OnSoftCurrencyStore;
                
                ShowTutorial();
            }
        }
        private void Generator0_OnSoftCurrencyCollect(double softCurrencyCollected)
        {
            // Detaches on the first collect, whatever the amount, so EndTutorial runs only once.
            _context.GeneratorsView.GeneratorsModule.Controller.Generators[0].OnCurrencyCollect -= Generator0_OnSoftCurrencyCollect;

            EndTutorial();
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public void Setup(CollectTutorialModule context)
        {
            // Must run before Init, which reads ModulesManager through this field.
            _context = context;
        }
        public void Init()
        {
            // Starting before loading finishes is avoided by deferring to OnLoadComplete.
            if(_context.ModulesManager.IsLoaded)
            {
                BeginTutorial();
            }
            else
            {
                _context.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
            }
        }
    }
}
