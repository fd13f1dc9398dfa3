/*
 * Runs a one-time tutorial around the first tap event. Initialize reads the saved completion flag.
 * If the tutorial is finished, it only initializes TapEventsController. Otherwise it waits until
 * the configured generator reaches the required level, then initializes event 0 with event changes
 * locked and waits for the event entrance to appear. Once no other view is open, ShowTutorial
 * locks the camera, hides the listed components and plays the opening story, hand pointer and
 * prompt. When the event ends, a closing story plays and EndTutorial restores the scene, marks
 * IsOver and raises OnOver. Most handlers remove themselves when they fire.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.IdleGenerators;

namespace com.RalleVel.DeathTycoon
{
    public class TapEventTutorial : Singleton<TapEventTutorial>
    {
        /// <summary>
        /// Index into GeneratorsController.Generators of the generator that gates the tutorial,
        /// paired with the minimum level below. For example, index 0 with level 10 starts the
        /// tutorial once the first generator reaches level 10.
        /// </summary>
        [BoxGroup("Conditions"), SerializeField]
        private int _generatorIndexCondition;
        [BoxGroup("Conditions"), SerializeField]
        private int _generatorLevelCondition;
        /// <summary>
        /// Canvases handed to TutorialView.ShowCanvas while the tutorial is on screen and hidden
        /// again in EndTutorial.
        /// </summary>
        [BoxGroup("UI"), SerializeField]
        private Canvas[] _showCanvas;
        /// <summary>
        /// Deactivated in ShowTutorial and reactivated in EndTutorial.
        /// </summary>
        [BoxGroup("UI"), SerializeField]
        private Transform[] _hideComponents;
        [BoxGroup("UI"), SerializeField]
        private RectTransform _startEventButton;
        /// <summary>
        /// Disabled until the opening story finishes, so the event cannot be started before the
        /// hand and action prompt appear.
        /// </summary>
        [BoxGroup("UI"), SerializeField]
        private EventTrigger _startEventTrigger;
        [BoxGroup("Texts"), SerializeField]
        private StoryText.StoryTextInfo[] _storyText;
        [BoxGroup("Texts"), SerializeField]
        private string _actionText;
        [BoxGroup("Texts"), SerializeField]
        private StoryText.StoryTextInfo[] _endStoryText;
        /// <summary>
        /// _isOver comes from save data in Initialize and is set by EndTutorial. _isActive is true
        /// only between ShowTutorial and EndTutorial.
        /// </summary>
        private bool _isOver;
        private bool _isActive;
        /// <summary>
        /// Hand pointer created after the opening story and destroyed when the event view shows.
        /// </summary>
        private RectTransform _hand;

        public bool IsOver
        {
            get { return _isOver; }
        }

        ///<summmary>
        /// Retrieve OnOver event info.
        ///</summmary>
        public event Action OnOver;

        /// <summary>
        /// Each removal is guarded by HasInstance or a null check because the other singletons, or
        /// the soft-currency panel, may already be gone when this object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (Singleton<ImproveGeneratorTutorial>.HasInstance)
                Singleton<ImproveGeneratorTutorial>.Instance.OnOver -= ImproveGeneratorTutorial_OnOver;

            if (Singleton<GeneratorsController>.HasInstance && Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition] != null)
                Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition].OnLevelChange -= Generator_OnLevelChange;

            if (Singleton<TapEventsView>.HasInstance)
            {
                Singleton<TapEventsView>.Instance.OnEventEntranceShow -= TapEventsView_OnEventEntranceShow;
                Singleton<TapEventsView>.Instance.OnEventShow -= TapEventsView_OnEventShow;
                Singleton<TapEventsView>.Instance.OnEventEnd -= TapEventsView_OnEventEnd;

                if (Singleton<TapEventsView>.Instance.SoftCurrencyTapPanel != null)
                    Singleton<TapEventsView>.Instance.SoftCurrencyTapPanel.OnShow -= SoftCurrencyTapPanel_OnShow;
            }
        }

        private void WaitForGeneratorCondition()
        {
            // Level is cast to long before the comparison with the int condition. If the condition
            // already holds, the tutorial moves on at once; otherwise it listens for level
            // changes.
            if ((long)Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition].Level >= _generatorLevelCondition)
                WaitForEvent();
            else
                Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition].OnLevelChange += Generator_OnLevelChange;
        }

        private void WaitForEvent()
        {
            InitializeTapEvents();
        }

        /// <summary>
        /// Event 0 is initialized and CanChangeEvent is cleared so the controller keeps that event.
        /// The tutorial then waits for its entrance to be shown.
        /// </summary>
        private void InitializeTapEvents()
        {
            Singleton<TapEventsController>.Instance.InitializeEvent(0);
            Singleton<TapEventsController>.Instance.CanChangeEvent = false;
            Singleton<TapEventsView>.Instance.OnEventEntranceShow += TapEventsView_OnEventEntranceShow;
        }

        /// <summary>
        /// Starts immediately when no views are open. Otherwise it waits for the first open view to
        /// hide, so the tutorial does not start on top of another view.
        /// </summary>
        private void BeginTutorial()
        {
            if (ViewManager.CurrentViews.Count == 0)
                ShowTutorial();
            else
                ViewManager.CurrentViews[0].OnHide += CurrentView_OnHide;
        }

        /// <summary>
        /// Calling BeginTutorial again rather than ShowTutorial re-checks the view list, so a
        /// second open view delays the tutorial once more.
        /// </summary>
        private void CurrentView_OnHide()
        {
            // The view keeps this handler, so later hides after the tutorial started are ignored.
            if (_isActive || _isOver) return;
            BeginTutorial();
        }

        private void MenuView_OnHide()
        {
            Singleton<MenuView>.Instance.OnHide -= MenuView_OnHide;
            ShowTutorial();
        }

        private void ShowTutorial()
        {
            _isActive = true;
            Singleton<TapEventsView>.Instance.OnEventShow += TapEventsView_OnEventShow;
            Singleton<TapEventsView>.Instance.OnEventEnd += TapEventsView_OnEventEnd;
            _startEventTrigger.enabled = false;
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;
            // Assumes the main camera carries a VerticalDraggableCamera. Locking it keeps the
            // player from dragging the view away while the tutorial runs.
            VerticalDraggableCamera draggableCameraController = Camera.main.GetComponent<VerticalDraggableCamera>();
            draggableCameraController.MovementLocked = true;
            draggableCameraController.AutoMove(-1.02f);

            for (int i = 0; i < _hideComponents.Length; i++)
            {
                _hideComponents[i].gameObject.SetActive(false);
            }

            // The tap event view cannot be closed while the tutorial is running. EndTutorial
            // enables closing again.
            Singleton<TapEventsView>.Instance.CloseEnabled = false;

            // This callback runs when the opening story finishes. It swaps the story for a hand
            // pointing at the start button, re-enables the start trigger and shows the action
            // prompt, so only then can the player start the event.
            Singleton<TutorialView>.Instance.ShowStory(_storyText, () => 
            {
                Singleton<TutorialView>.Instance.HideStory();
                _hand = Singleton<TutorialView>.Instance.ShowHand(_startEventButton, new Vector3(0.0f, -0.6f, 0.0f), 60.0f, new Vector3(1.5f, 1.5f, 1f));
                _startEventTrigger.enabled = true;
                Singleton<TutorialView>.Instance.ShowAction(_actionText, true);
            }, true);

            Singleton<TutorialView>.Instance.ShowCanvas(_showCanvas);
            Singleton<TutorialView>.Instance.ShowEntrancePanel();
        }

        /// <summary>
        /// Undoes what ShowTutorial changed: canvases, story, entrance panel, hidden components,
        /// the close button, the camera lock and the global tutorial flag. It then marks the
        /// tutorial over and notifies OnOver listeners.
        /// </summary>
        private void EndTutorial()
        {
            Singleton<TutorialView>.Instance.HideCanvas(_showCanvas);
            Singleton<TutorialView>.Instance.HideStory();
            Singleton<TutorialView>.Instance.HideEntrancePanel();
            Singleton<TutorialView>.Instance.Hide();
            _isActive = false;
            _isOver = true;

            for (int i = 0; i < _hideComponents.Length; i++)
            {
                _hideComponents[i].gameObject.SetActive(true);
            }

            Singleton<TapEventsView>.Instance.CloseEnabled = true;
            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = false;
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;

            if (OnOver != null)
                OnOver();
        }

        private void ImproveGeneratorTutorial_OnOver()
        {
            Singleton<ImproveGeneratorTutorial>.Instance.OnOver -= ImproveGeneratorTutorial_OnOver;
            WaitForEvent();
        }

        /// <summary>
        /// The change argument is ignored and the level is read again from the generator. Once the
        /// condition holds, the handler removes itself so InitializeTapEvents runs only once.
        /// </summary>
        private void Generator_OnLevelChange(uint change)
        {
            if ((long)Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition].Level >= _generatorLevelCondition)
            {
                Singleton<GeneratorsController>.Instance.Generators[_generatorIndexCondition].OnLevelChange -= Generator_OnLevelChange;
                InitializeTapEvents();
            }
        }

        private void TapEventsView_OnEventEntranceShow()
        {
            Singleton<TapEventsView>.Instance.OnEventEntranceShow -= TapEventsView_OnEventEntranceShow;
            BeginTutorial();
        }

        /// <summary>
        /// When the event view opens, the hand is destroyed and the tutorial overlay is hidden so
        /// the player can tap freely. The null check covers the event opening without a hand ever
        /// being created.
        /// </summary>
        private void TapEventsView_OnEventShow()
        {
            if (_hand != null)
            {
                Destroy(_hand.gameObject);
                _hand = null;
            }

            Singleton<TapEventsView>.Instance.OnEventShow -= TapEventsView_OnEventShow;
            Singleton<TapEventsView>.Instance.SoftCurrencyTapPanel.OnShow += SoftCurrencyTapPanel_OnShow;

            Singleton<TutorialView>.Instance.HideAction();
            Singleton<TutorialView>.Instance.HideEntrancePanel();
            Singleton<TutorialView>.Instance.HideCanvas(new Canvas[0]);
            Singleton<TutorialView>.Instance.Hide();
        }

        private void SoftCurrencyTapPanel_OnShow()
        {
            Singleton<TapEventsView>.Instance.SoftCurrencyTapPanel.OnShow -= SoftCurrencyTapPanel_OnShow;
        }

        /// <summary>
        /// When the event ends, the camera is locked again and the closing story is shown.
        /// EndTutorial runs only after that story finishes.
        /// </summary>
        private void TapEventsView_OnEventEnd()
        {
            Singleton<TapEventsView>.Instance.OnEventEnd -= TapEventsView_OnEventEnd;

            Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
            Singleton<TutorialView>.Instance.ShowStory(_endStoryText, () => EndTutorial(), true);
            Singleton<TutorialView>.Instance.ShowEntrancePanel();
            Singleton<TutorialView>.Instance.ShowCanvas(_showCanvas);
        }

        /// <summary>
        /// Reads the completion flag from the saved DeathTycoonData_v1. A finished tutorial goes
        /// straight to normal TapEventsController initialization. An unfinished one reaches
        /// InitializeEvent(0) only after the generator condition is met.
        /// </summary>
        public void Initialize()
        {
            _isOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.TapEventTutorialOver;

            if (!_isOver) WaitForGeneratorCondition();
            else Singleton<TapEventsController>.Instance.Initialize();
        }
    }
}
