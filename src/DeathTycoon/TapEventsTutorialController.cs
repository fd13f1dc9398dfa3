/*
 * Runs the tap-events tutorial, driven by view events. Init forces event 0, locks event changes
 * and waits for the event entrance to appear. The tutorial then starts at once if no screen is
 * open, or else after the first open screen hides. ShowTutorial locks the camera, hides other UI,
 * plays the intro story and then points a hand at the start trigger. Opening the event clears the
 * tutorial UI, and when the event closes an ending story plays, after which EndTutorial restores
 * the UI and completes the module. Each handler unsubscribes itself, and OnDestroy removes any
 * still attached.
 */
using com.RalleVel.GameFramework;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventsTutorialController : MonoBehaviour
    {
        #region VARIABLES
        [SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
        private Canvas[] _showCanvas;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
        private Transform[] _hideComponents;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
        private UnityEngine.EventSystems.EventTrigger _startEventTrigger;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Texts")]
        private StoryText.StoryTextInfo[] _storyText;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Texts"), I2.Loc.TermsPopup]
        private string _actionText;

        [SerializeField, Sirenix.OdinInspector.BoxGroup("Texts")]
        private StoryText.StoryTextInfo[] _endStoryText;

        /// <summary>
        /// Set by Setup. Every other method dereferences it, so Setup must run before Init.
        /// </summary>
        private TapEventsTutorialModule _context;

        private bool _isActive;

        /// <summary>
        /// Screen the tutorial is waiting on; kept so OnDestroy can unsubscribe if that screen
        /// never hides.
        /// </summary>
        private ScreenBehaviour _openScreen;
        #endregion

        private void OnDestroy()
        {
            if (_context != null && _context.TapEventsView != null)
            {
                _context.TapEventsView.OnEventEntranceShow -= TapEventsView_OnEventEntranceShow;
                _context.TapEventsView.OnEventShow -= TapEventsView_OnEventShow;
                _context.TapEventsView.OnEventHide -= TapEventsView_OnEventEnd;

                if (_context.TapEventsView.PlayTapEventView != null)
                {
                    _context.TapEventsView.PlayTapEventView.OnShow -= SoftCurrencyTapPanel_OnShow;
                }
            }

            if (_openScreen != null)
            {
                _openScreen.OnHide -= CurrentView_OnHide;
            }
        }

        #region CONTROLLER
        private void WaitForEvent()
        {
            InitializeTapEvents();
        }

        private void InitializeTapEvents()
        {
            // Forces the first event and blocks switching, so the tutorial always walks through
            // the same event.
            _context.TapEventsModule.Controller.InitializeEvent(0);
            _context.TapEventsModule.Controller.CanChangeEvent = false;
            _context.TapEventsView.OnEventEntranceShow += TapEventsView_OnEventEntranceShow;
        }

        private void BeginTutorial()
        {
            // Starts only when no screen is open; otherwise waits for the first listed screen to
            // hide.
            if (ViewManager.CurrentScreens.Count == 0)
            {
                ShowTutorial();
            }
            else
            {
                _openScreen = ViewManager.CurrentScreens[0];
                _openScreen.OnHide += CurrentView_OnHide;
            }
        }

        private void CurrentView_OnHide()
        {
            // Unsubscribes first so a later hide of the same screen cannot start the tutorial
            // again.
            _openScreen.OnHide -= CurrentView_OnHide;
            _openScreen = null;
            ShowTutorial();
        }

        private void ShowTutorial()
        {
            _isActive = true;
            GameStateManager.IsTutorialActive = true;
            _context.TapEventsView.OnEventShow += TapEventsView_OnEventShow;
            _context.TapEventsView.OnEventHide += TapEventsView_OnEventEnd;
            // Stays disabled until the intro story ends, so the event cannot be started before the
            // prompt appears.
            _startEventTrigger.enabled = false;

            _context.TutorialView.DraggableCamera.MovementLocked = true;
            _context.TutorialView.DraggableCamera.AutoMove(-1.02f, 0.02f);

            for (int i = 0; i < _hideComponents.Length; i++)
            {
                _hideComponents[i].gameObject.SetActive(false);
            }
            _context.TapEventsView.CloseEnabled = false;

            // The callback runs when the intro story ends: it swaps the story for a hand pointer
            // over the start trigger and an action prompt, then re-enables the trigger.
            _context.TutorialView.ShowStory(_storyText, () =>
            {
                _context.TutorialView.HideStory();
                _context.TutorialView.ShowUiHand(_startEventTrigger.GetComponent<RectTransform>(), new Vector3(0, 1, 0), 60f, new Vector3(1.5f, 1.5f, 1f));
                _startEventTrigger.enabled = true;
                _context.TutorialView.ShowAction(_actionText, true);
            }, true);
            _context.TutorialView.ShowCanvas(_showCanvas);
            _context.TutorialView.ShowEntrancePanel();
        }

        private void EndTutorial()
        {
            _context.TutorialView.HideCanvas(_showCanvas);
            _context.TutorialView.HideStory();
            _context.TutorialView.HideEntrancePanel();
            _context.TutorialView.Hide();

            _isActive = false;
            for (int i = 0; i < _hideComponents.Length; i++)
            {
                _hideComponents[i].gameObject.SetActive(true);
            }
            _context.TapEventsView.CloseEnabled = true;

            _context.TutorialView.DraggableCamera.MovementLocked = false;
            GameStateManager.IsTutorialActive = false;
            // Complete saves progress and destroys this controller, so it comes last.
            _context.Complete();
        }

        private void TapEventsView_OnEventEntranceShow()
        {
            _context.TapEventsView.OnEventEntranceShow -= TapEventsView_OnEventEntranceShow;
            BeginTutorial();
        }

        private void TapEventsView_OnEventShow()
        {
            _context.TutorialView.HideUiHand();
            // Runs once: the hand and prompt are cleared the first time the event opens.
            _context.TapEventsView.OnEventShow -= TapEventsView_OnEventShow;
            _context.TapEventsView.PlayTapEventView.OnShow += SoftCurrencyTapPanel_OnShow;
            _context.TutorialView.HideAction();
            _context.TutorialView.HideEntrancePanel();
            _context.TutorialView.HideCanvas();
            _context.TutorialView.Hide();
        }

        private void SoftCurrencyTapPanel_OnShow()
        {
            _context.TapEventsView.PlayTapEventView.OnShow -= SoftCurrencyTapPanel_OnShow;
        }

        private void TapEventsView_OnEventEnd()
        {
            _context.TapEventsView.OnEventHide -= TapEventsView_OnEventEnd;
            // Camera movement is locked again while the ending story plays.
            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
            // EndTutorial runs only after the player goes through the whole ending story.
            _context.TutorialView.ShowStory(_endStoryText, EndTutorial, true);
            _context.TutorialView.ShowEntrancePanel();
            _context.TutorialView.ShowCanvas(_showCanvas);
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Must be called before Init, which depends on the context.
        /// </summary>
        public void Setup(TapEventsTutorialModule context)
        {
            _context = context;
        }

        public void Init()
        {
            WaitForEvent();
        }
        #endregion
    }
}
