/*
 * Runs the flow of a tap event from its appearance to its end. When the events controller raises
 * an active event, this view waits until no other screen is open. It then waits until the camera
 * has been dragged up to the notification height before showing the entrance animation. `Show`
 * moves the camera to its top position and opens the confirmation screen. Confirming hides parts
 * of the scene, starts the event and opens the play view; cancelling unlocks the camera.
 * `PlayTapEventEnd` restores the scene and shows the end panel. While an event is being offered or
 * played, the controller's `CanChangeEvent` is held false.
 */
namespace com.RalleVel.DeathTycoon
{
	using System;
	using DG.Tweening;
	using Sirenix.OdinInspector;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class TapEventsView : BetterBehaviour
	{
		[SerializeField, BoxGroup("Modules Dependencies")] private TapEventsModule _tapEventsModule;

		[SerializeField, BoxGroup("Views Dependencies")] private StartTapEventView _startTapEventView;
		[SerializeField, BoxGroup("Views Dependencies")] private PlayTapEventView _playTapEventView;
		[SerializeField, BoxGroup("Views Dependencies")] private EndTapEventView _endTapEventView;

		[SerializeField, BoxGroup("UI")] private VerticalDraggableCamera _cameraDrag;
		[SerializeField, BoxGroup("UI")] private Image _overlay;
		[SerializeField, BoxGroup("UI")] private ParticleSystem _tapEventsParticles;
		[SerializeField, BoxGroup("UI")] private TMP_Text _tapEventInfoText;
		[SerializeField, BoxGroup("UI")] private float _newEventNotificationShowPosition;
		[SerializeField, BoxGroup("UI")] private Transform[] _elementsToHideOnStartEvent;
		[SerializeField, BoxGroup("UI")] private RectTransform _tapEventEntranceContainer;

		/// <summary>
		/// Keeps `ShowEntranceAnimation` and `HideEntranceAnimation` from running twice in a row,
		/// since the hide destroys the spawned entrance instance.
		/// </summary>
		private bool _entranceAnimationVisible;
		private bool _newEventNotificationIsVisible;
		private Tweener _newEventNotificationTweener;
		private RectTransform _tapEventEntrance;
		/// <summary>
		/// The first screen that was open when an event became active; the view listens for it to
		/// close before checking the camera.
		/// </summary>
		private ScreenBehaviour _openScreen;
		/// <summary>
		/// Read by `StartTapEventScreen.Hide` to decide whether the confirmation popup may be
		/// dismissed.
		/// </summary>
		private bool _closeEnabled = true;

		public event Action OnEventEntranceShow;
		public event Action OnEventShow;
		public event Action OnEventHide;

		public TapEventsModule TapEventsModule => _tapEventsModule;

		public PlayTapEventView PlayTapEventView => _playTapEventView;

		public bool CloseEnabled { get => _closeEnabled; set => _closeEnabled = value; }

		private void OnDestroy()
		{
			if (_tapEventsModule != null)
			{
				_tapEventsModule.Controller.OnEventActive -= TapEventsController_OnEventActive;
				_tapEventsModule.Controller.OnEventTimeout -= TapEventsController_OnEventTimeout;
			}

			if (_cameraDrag != null)
			{
				_cameraDrag.OnAutoMoveEnd -= DraggableCamera_OnAutoMoveEnd;
				_cameraDrag.OnCameraMove -= DraggableCamera_OnCameraMove;
			}

			if (_openScreen != null)
			{
				_openScreen.OnHide -= CurrentView_OnHide;
			}
		}

		private void Start()
		{
			_tapEventsModule.Controller.OnEventActive += TapEventsController_OnEventActive;
			_tapEventsModule.Controller.OnEventTimeout += TapEventsController_OnEventTimeout;
		}

		private void ShowEntranceAnimation()
		{
			if (_entranceAnimationVisible == false)
			{
				_entranceAnimationVisible = true;

				_tapEventsParticles.gameObject.SetActive(true);

				// The entrance prefab is loaded from Resources under "TapEventEntrances/" plus the
				// current event's model key.
				RectTransform entrancePrefab = Resources.Load<RectTransform>("TapEventEntrances/" + _tapEventsModule.Controller.CurrentEvent.Model.Key);
				_tapEventEntrance = Instantiate(entrancePrefab, _tapEventEntranceContainer);

				// The info text starts at scale zero and grows to full size with an overshoot
				// ease.
				_tapEventInfoText.rectTransform.localScale = Vector3.zero;
				_tapEventInfoText.text = _tapEventsModule.Controller.CurrentEvent.Model.Info;
				_tapEventInfoText.gameObject.SetActive(true);
				_tapEventInfoText.rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);

				_overlay.gameObject.SetActive(true);
				_overlay.DOFade(0.5f, 0.3f);

				OnEventEntranceShow?.Invoke();
			}
		}

		private void HideEntranceAnimation()
		{
			if (_entranceAnimationVisible == true)
			{
				_entranceAnimationVisible = false;

				_tapEventsParticles.gameObject.SetActive(false);

				_tapEventInfoText.gameObject.SetActive(false);
				_tapEventInfoText.text = string.Empty;

				Destroy(_tapEventEntrance.gameObject);

				_tapEventEntrance = null;

				// The overlay object is turned off only after its fade to zero finishes, so the
				// fade stays visible.
				_overlay.DOFade(0f, 0.3f).OnComplete(() =>
				{
					_overlay.gameObject.SetActive(false);
				});
			}
		}

		private void ShowConfirmPanel()
		{
			// The camera stays locked while the confirmation screen is up; `TapEventHide` unlocks
			// it on cancel.
			if (_startTapEventView.Show(_tapEventsModule.Controller.CurrentEvent) != null)
			{
				_cameraDrag.MovementLocked = true;
			}
		}

		private void StartTapEvent()
		{
			// Every listed scene element is turned off for the duration of the played event;
			// `PlayTapEventEnd` turns them back on.
			for (int i = 0; i < _elementsToHideOnStartEvent.Length; i++)
			{
				_elementsToHideOnStartEvent[i].gameObject.SetActive(false);
			}

			HideEntranceAnimation();

			_tapEventsModule.Controller.StartTapEvent();

			_playTapEventView.Show(_tapEventsModule.Controller.CurrentEvent);
		}

		private void ShowEndPanel(TapEvent tapEvent)
		{
			_endTapEventView.Show(tapEvent);
		}

		private void CheckCameraPosition()
		{
			// The entrance shows once the camera's y reaches the configured height. The move
			// handler is removed first, so later camera moves do not trigger it again.
			if (_cameraDrag.Transform.position.y >= _newEventNotificationShowPosition)
			{
				_cameraDrag.OnCameraMove -= DraggableCamera_OnCameraMove;
				ShowEntranceAnimation();
			}
		}

		private void TapEventsController_OnEventActive(TapEvent tapEvent)
		{
			GameAudioController.Instance.PlayTapEventAppearSound();

			// With no screen open the camera check starts at once. Otherwise it is deferred until
			// the first open screen raises `OnHide`.
			if (ViewManager.CurrentScreens.Count == 0)
			{
				_cameraDrag.OnCameraMove += DraggableCamera_OnCameraMove;

				CheckCameraPosition();
			}
			else
			{
				// Only the first open screen is watched.
				_openScreen = ViewManager.CurrentScreens[0];
				_openScreen.OnHide += CurrentView_OnHide;
			}
		}

		private void CurrentView_OnHide()
		{
			_openScreen.OnHide -= CurrentView_OnHide;
			_openScreen = null;

			_cameraDrag.OnCameraMove += DraggableCamera_OnCameraMove;

			CheckCameraPosition();
		}

		private void TapEventsController_OnEventTimeout(TapEvent tapEvent)
		{
			// On timeout the entrance is removed and any pending waits on a screen or the camera
			// are cancelled, so nothing shows for the expired event.
			HideEntranceAnimation();

			if (_openScreen != null)
			{
				_openScreen.OnHide -= CurrentView_OnHide;
				_openScreen = null;
			}

			_cameraDrag.OnCameraMove -= DraggableCamera_OnCameraMove;
		}

		private void DraggableCamera_OnAutoMoveEnd()
		{
			// One-shot handler: it unsubscribes itself, so only the auto-move started by `Show`
			// opens the confirm panel.
			_cameraDrag.OnAutoMoveEnd -= DraggableCamera_OnAutoMoveEnd;

			_cameraDrag.MovementLocked = true;

			ShowConfirmPanel();
		}

		private void DraggableCamera_OnCameraMove()
		{
			CheckCameraPosition();
		}

		public void Show()
		{
			// Blocks the controller from switching events while the player is being offered this
			// one.
			_tapEventsModule.Controller.CanChangeEvent = false;

			GameAudioController.Instance.PlayGenericButtonSound();

			// If the camera is not already at its top position, it is auto-moved there and the
			// panel opens when the move ends; otherwise the panel opens at once.
			if (Mathf.Approximately(_cameraDrag.Transform.position.y, _cameraDrag.MaxPosition) == false)
			{
				_cameraDrag.OnAutoMoveEnd += DraggableCamera_OnAutoMoveEnd;
				_cameraDrag.AutoMove(_cameraDrag.MaxPosition, 0.02f);
			}
			else
			{
				ShowConfirmPanel();
			}

			OnEventShow?.Invoke();
		}

		public void ConfirmTapEvent()
		{
			StartTapEvent();
		}

		public void MoveToEntrance()
		{
			_cameraDrag.AutoMove(_cameraDrag.MaxPosition, 0.02f);
		}

		public void PlayTapEventEnd(TapEvent tapEvent)
		{
			for (int i = 0; i < _elementsToHideOnStartEvent.Length; i++)
			{
				_elementsToHideOnStartEvent[i].gameObject.SetActive(true);
			}

			ShowEndPanel(tapEvent);

			_tapEventsModule.Controller.CanChangeEvent = true;
		}

		/// <summary>
		/// Cancel path from the confirmation screen: it releases the camera and lets the controller
		/// change events again.
		/// </summary>
		public void TapEventHide()
		{
			_cameraDrag.MovementLocked = false;

			_tapEventsModule.Controller.CanChangeEvent = true;

			OnEventHide?.Invoke();
		}
	}
}
