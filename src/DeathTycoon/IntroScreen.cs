/*
 * Runs the intro animatic as a chain of steps: Begin, News, ShowingBackground, Place, Mentor and
 * Ending. Each text step shows a StoryText and subscribes to its OnTextNext and OnStoryEnd. Its
 * End method unsubscribes, clears and hides the text before calling a continuation, so the same
 * End methods serve both normal progression and SkipIntro. OnTextNext handlers record
 * first-time-flow steps with the context's FtueStateController by text index, Next forwards taps
 * to the active text, and the Ending step fades the background and skip button before raising
 * OnHide. Setup must come before Show.
 */
#region Namespaces

using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MEC;

using Object = UnityEngine.Object;
using Sirenix.OdinInspector;
#endregion //Namespaces

namespace com.RalleVel.DeathTycoon
{
	public class IntroScreen : BetterBehaviour
	{
		#region Enums
		/// <summary>
		/// Declaration order is not play order: Place runs before Mentor. ShowingBackground and
		/// Ending have no story text, so Next and SkipIntro have no case for them.
		/// </summary>
		public enum EAnimaticStep
		{
			Begin,
			News,
			ShowingBackground,
			Mentor,
			Place,
			Ending
		}
		#endregion //Enums
		
		#region Inspector Variables
		[SerializeField] private CanvasGroup _newsGroup = null;
		[SerializeField] private RectTransform _newsPanel = null;
		[SerializeField] private StoryText _beginStoryText = null;
		[SerializeField] private StoryText _newsStoryText = null;
		[SerializeField] private StoryText _placeStoryText = null;
		[SerializeField] private StoryText _mentorStoryText = null;
		[SerializeField] private CanvasGroup _skipIntroGroup = null;
		[SerializeField] private IntroBackground _introBackgroundPrefab = null;
		#endregion //Inspector Variables

		#region Member Variables
		private IntroView _context = null;
		/// <summary>
		/// Read by Next and SkipIntro to route to the active step; set at the start of each step.
		/// </summary>
		private EAnimaticStep _currentStep = EAnimaticStep.Begin;
		private IntroBackground _introBackground = null;
		#endregion //Member Variables

		#region Events
		public event Action OnHide;
		#endregion //Events

		#region Private Methods
		private void StartBeginStep()
		{
			_currentStep = EAnimaticStep.Begin;

			_beginStoryText.gameObject.SetActive(true);
			_beginStoryText.OnTextNext += BeginStoryText_OnTextNext;
			_beginStoryText.OnStoryEnd += BeginStoryText_OnStoryEnd;
			_beginStoryText.Begin();
		}

		/// <summary>
		/// Handlers are removed before the continuation runs, so further events from this text can
		/// no longer advance the flow.
		/// </summary>
		private void EndBeginStep(Action onEnd)
		{
			_beginStoryText.OnStoryEnd -= BeginStoryText_OnStoryEnd;
			_beginStoryText.OnTextNext -= BeginStoryText_OnTextNext;
			_beginStoryText.Clear();
			_beginStoryText.gameObject.SetActive(false);
			onEnd();
		}

		private void StartNewsStep()
		{
			_currentStep = EAnimaticStep.News;
			_newsPanel.gameObject.SetActive(true);
			// Move, scale and rotate start together, so the entrance lasts 0.5 seconds, the
			// longest of 0.2, 0.5 and 0.3; the news text starts only when the entrance completes.
			DOTween
				.Sequence()
				.Append(_newsPanel.DOAnchorPos(new Vector2(600f, -750f), 0.2f))
				.Join(_newsPanel.DOScale(1f, 0.5f))
				.Join(_newsPanel.DOLocalRotate(new Vector3(0f, 0f, 12f), 0.3f))
				.OnComplete(() => {
					_newsStoryText.gameObject.SetActive(true);
					_newsStoryText.OnTextNext += NewsStoryText_OnTextNext;
					_newsStoryText.OnStoryEnd += NewsStoryText_OnStoryEnd;
					_newsStoryText.Begin();
                });
		}

		private void EndNewsStep(Action onEnd)
		{
			_newsStoryText.OnStoryEnd -= NewsStoryText_OnStoryEnd;
			_newsStoryText.OnTextNext -= NewsStoryText_OnTextNext;
			_newsStoryText.Clear();
			_newsStoryText.gameObject.SetActive(false);
			// The 0.3-second exit tween runs on its own: onEnd is called right away, and the panel
			// is deactivated only when the tween finishes.
			DOTween
			   .Sequence()
			   .Append(_newsPanel.DOAnchorPosY(-1920f, 0.3f))
			   .Join(_newsGroup.DOFade(0f, 0.3f))
			   .OnComplete(delegate { _newsPanel.gameObject.SetActive(false); } );
			onEnd();
		}
		
		private void StartShowingBackgroundStep()
		{
			_currentStep = EAnimaticStep.ShowingBackground;
			// Next does nothing in this step; the background's 2-second fade-in calls
			// EndShowingBackgroundStep when it is done.
			_introBackground.Begin(EndShowingBackgroundStep);
		}

		private void EndShowingBackgroundStep()
		{
			// Starts the 30-second background scroll and moves on to Place without waiting for it.
			_introBackground.AnimateBackground();
			StartPlaceStep();
		}

		private void StartPlaceStep()
		{
			_currentStep = EAnimaticStep.Place;

			_placeStoryText.gameObject.SetActive(true);
			_placeStoryText.OnTextNext += PlaceStoryText_OnTextNext;
			_placeStoryText.OnStoryEnd += PlaceStoryText_OnStoryEnd;
			_placeStoryText.Begin();
		}

		private void EndPlaceStep(Action onEnd)
		{
			_placeStoryText.OnStoryEnd -= PlaceStoryText_OnStoryEnd;
			_placeStoryText.OnTextNext -= PlaceStoryText_OnTextNext;
			_placeStoryText.Clear();
			_placeStoryText.gameObject.SetActive(false);
			onEnd();
		}

		private void StartMentorStep()
		{
			_currentStep = EAnimaticStep.Mentor;

			// Show_popUp_1 is recorded as soon as the mentor text appears, before any tap.
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_1);

			_mentorStoryText.gameObject.SetActive(true);
			_mentorStoryText.OnTextNext += MentorStoryText_OnTextNext;
			_mentorStoryText.OnStoryEnd += MentorStoryText_OnStoryEnd;
			_mentorStoryText.Begin();
		}

		private void EndMentorStep(Action onEnd)
		{
			_mentorStoryText.OnStoryEnd -= MentorStoryText_OnStoryEnd;
			_mentorStoryText.OnTextNext -= MentorStoryText_OnTextNext;
			_mentorStoryText.Clear();
			_mentorStoryText.gameObject.SetActive(false);
			onEnd();
		}

		private void StartEndingStep()
		{
			// Disabled first so that the skip button cannot trigger SkipIntro again while the
			// ending plays.
			_skipIntroGroup.interactable = false;

			_currentStep = EAnimaticStep.Ending;

			// The ending lasts as long as its longest part: the 0.5-second background fade, any
			// remaining scroll, or the 1-second skip fade. Hide runs on completion.
			Sequence sequence = _introBackground.EndSequence();
			sequence.Join(_skipIntroGroup.DOFade(0f, 1f));
			sequence.OnComplete(Hide);
		}

		private void Hide()
		{
			_skipIntroGroup.gameObject.SetActive(false);
			_introBackground.Hide();
			if (OnHide != null)
			{
				// OnHide fires after the skip button and background have been hidden.
				OnHide();
			}
		}
		#endregion //Private Methods

		#region Event Handlers
		private void BeginStoryText_OnStoryEnd()
		{
			// Each story-end handler closes its step and passes the next step's start as the
			// continuation: Begin to News, News to ShowingBackground, Place to Mentor, Mentor to
			// Ending.
			EndBeginStep(StartNewsStep);
		}

		private void NewsStoryText_OnStoryEnd()
		{
			EndNewsStep(StartShowingBackgroundStep);
		}

		private void PlaceStoryText_OnStoryEnd()
		{
			EndPlaceStep(StartMentorStep);
		}

		private void MentorStoryText_OnStoryEnd()
		{
			EndMentorStep(StartEndingStep);
		}

		private void BeginStoryText_OnTextNext(int index)
		{
			// Text indexes map to flow steps; an index without a case records nothing.
			switch (index)
			{
				case 0:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_1);
					break;
				case 1:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_2);
					break;
			}
		}

		private void NewsStoryText_OnTextNext(int index)
		{
			switch (index)
			{
				case 0:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_3);
					break;
				case 1:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_4);
					break;
			}
		}

		private void PlaceStoryText_OnTextNext(int index)
		{
			switch (index)
			{
				case 0:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_5);
					break;
				case 1:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_6);
					break;
				case 2:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Tap_Intro_7);
					break;
			}
		}

		private void MentorStoryText_OnTextNext(int index)
		{
			// Indexes 0 to 5 record Press_popUp_1_1 through Press_popUp_1_6; Show_popUp_1 was
			// already recorded when this step began.
			switch (index)
			{
				case 0:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_1);
					break;
				case 1:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_2);
					break;
				case 2:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_3);
					break;
				case 3:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_4);
					break;
				case 4:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_5);
					break;
				case 5:
					_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(
						FtueStateController.EFirstTimeFlowStep.Press_popUp_1_6);
					break;
			}
		}
		#endregion //Event Handlers

		#region Methods
		public void Setup(IntroView context)
		{
			// Needed before Show, which reads the context's transform, and before any step reaches
			// its GameStateModule.
			_context = context;
		}

		public IntroView Context
		{
			get { return _context; }
		}

		public void Show()
		{
			Singleton<GameAudioController>.Instance.PlayIntroMusic(true, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

			// The background is created under the context's transform and the prefab field is
			// cleared afterwards, so Show is meant to run once per screen.
			_introBackground = Instantiate(_introBackgroundPrefab, _context.Transform);
			_introBackgroundPrefab = null;
			_introBackground.Setup(this);

			StartBeginStep();

			// The skip button appears 5 seconds after Show, fading from transparent to opaque in
			// 0.5 seconds.
			Timing.CallDelayed(
				5f,
				delegate
				{
					_skipIntroGroup.alpha = 0f;
					_skipIntroGroup.gameObject.SetActive(true);
					_skipIntroGroup.DOFade(1f, 0.5f);
				});
		}

		public void Next()
		{
			// Taps during ShowingBackground and Ending match no case and have no effect.
			switch (_currentStep)
			{
				case EAnimaticStep.Begin:
					_beginStoryText.Next();
					break;
				case EAnimaticStep.News:
					_newsStoryText.Next();
					break;
				case EAnimaticStep.Place:
					_placeStoryText.Next();
					break;
				case EAnimaticStep.Mentor:
					_mentorStoryText.Next();
					break;
			}
		}

		public void SkipIntro()
		{
			// All fourteen flow steps are recorded, in the same order as a full playthrough,
			// including any already recorded.
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_1);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_2);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_3);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_4);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_5);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_6);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Tap_Intro_7);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_1);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_1);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_2);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_3);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_4);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_5);
			_context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_1_6);

			// The active text step is closed with the Ending step as its continuation; in
			// ShowingBackground or Ending no case matches and the flow is left as it is.
			switch (_currentStep)
			{
				case EAnimaticStep.Begin:
					EndBeginStep(StartEndingStep);
					break;
				case EAnimaticStep.News:
					EndNewsStep(StartEndingStep);
					break;
				case EAnimaticStep.Place:
					EndPlaceStep(StartEndingStep);
					break;
				case EAnimaticStep.Mentor:
					EndMentorStep(StartEndingStep);
					break;
			}
		}

		public void Clear()
		{
			// Destroys this screen's GameObject together with its children.
			Destroy(gameObject);
		}
		#endregion //Methods
	}
}
