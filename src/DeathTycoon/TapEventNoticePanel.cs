/*
 * Shows a sliding notice when a tap event becomes active and hides it when any tap event times
 * out, starts or ends. On the boxing_bag and drum screens the notice waits until the view manager
 * reports a switch to another screen. Show slides the message panel in to x 32 and Hide slides it
 * out to x 342, each over 0.2 s; the event data is cleared once the panel is out. OnNotice reports
 * true when the player followed the notice and false when it was dismissed automatically.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace com.RalleVel.DeathTycoon
{
	public class TapEventNoticePanel : BetterBehaviour
	{
		#region CUSTOM_TYPES
		#endregion

		#region EVENTS
		public event Action<TapEvent, bool> OnNotice;
		#endregion

		#region EDITOR_CONFIGS
		#endregion

		#region CONSTS
		#endregion

		#region FIELDS_&_PROPERTIES
		[SerializeField]
		[BoxGroup("Views Dependencies")]
		private TapEventsView _tapEventsView;
		[SerializeField]
		[BoxGroup("UI")]
		private RectTransform _noticePanel;
		[SerializeField]
		[BoxGroup("UI")]
		private RectTransform _noticeMessagePanel;
		[SerializeField]
		[BoxGroup("UI")]
		private TMP_Text _messageText;
		[SerializeField]
		[BoxGroup("UI")]
		private Image _iconImage;

		/// <summary>
		/// Event currently advertised; set when an event activates and cleared when the hide tween
		/// finishes.
		/// </summary>
		private TapEvent _tapEvent;
		/// <summary>
		/// True from the start of Show until Hide runs; it stops either tween from replaying and
		/// gates GoToTapEvent and AutoHide.
		/// </summary>
		private bool _isVisible;
		/// <summary>
		/// Slide tween in progress, or null when idle; it is killed before a new slide starts, so a
		/// half-finished hide cannot deactivate the panel after a new show.
		/// </summary>
		private Tweener _panelTweener;
		#endregion

		#region MONOBEHAVIOUR
		private void OnDestroy()
		{
			// The controller may already be gone during teardown, so that unsubscription is
			// guarded; the static and ViewManager events are always removed.
			if (_tapEventsView != null &&
				_tapEventsView.TapEventsModule != null &&
				_tapEventsView.TapEventsModule.Controller != null)
			{
				_tapEventsView.TapEventsModule.Controller.OnEventActive -= TapEventsController_OnEventActive;
				_tapEventsView.TapEventsModule.Controller.OnEventTimeout -= TapEventsController_OnEventTimeout;
			}

			TapEvent.OnEventStart -= TapEvent_OnEventStart;
			TapEvent.OnEventEnd -= TapEvent_OnEventEnd;

			ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
		}

		private void Start()
		{
			_tapEventsView.TapEventsModule.Controller.OnEventActive += TapEventsController_OnEventActive;
			_tapEventsView.TapEventsModule.Controller.OnEventTimeout += TapEventsController_OnEventTimeout;
			TapEvent.OnEventStart += TapEvent_OnEventStart;
			TapEvent.OnEventEnd += TapEvent_OnEventEnd;
		}
		#endregion

		#region INIT_STUFFS
		private void Setup(TapEvent tapEvent)
		{
			_tapEvent = tapEvent;
		}
		#endregion

		#region UPDATE_STUFFS
		private void AutoHide()
		{
			// Drops any deferred show first, so a notice waiting for a screen change never appears
			// after its event is over.
			ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
			if (_isVisible)
			{
				OnNotice?.Invoke(_tapEvent, false);
				Hide();
			}
		}
		#endregion

		#region CALLBACKS
		private void TapEventsController_OnEventTimeout(TapEvent tapEvent)
		{
			AutoHide();
		}

		private void TapEvent_OnEventStart(TapEvent tapEvent)
		{
			AutoHide();
		}

		private void TapEvent_OnEventEnd(TapEvent tapEvent)
		{
			AutoHide();
		}

		private void TapEventsController_OnEventActive(TapEvent tapEvent)
		{
			Setup(tapEvent);
			if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag ||
				ViewManager.CurrentScreen == ViewManager.EScreen.drum)
			{
				ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
			}
			else
			{
				Show();
			}
		}

		private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
		{
			// Stays subscribed while moving between boxing_bag and drum, and unsubscribes before
			// showing so the notice appears only once.
			if (nextScreen != ViewManager.EScreen.boxing_bag &&
				nextScreen != ViewManager.EScreen.drum)
			{
				ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
				Show();
			}
		}
		#endregion

		#region METHODS
		public void Show()
		{
			// Content is refreshed even when the panel is already visible, so a new event replaces
			// the icon and text in place without a second slide.
			_iconImage.sprite = _tapEvent.Model.NoticeIcon;
			_messageText.text = _tapEvent.Model.Name;

			if (!_isVisible)
			{
				_isVisible = true;
				if (_panelTweener != null)
				{
					_panelTweener.Kill();
				}
				_noticePanel.gameObject.SetActive(true);
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(32f, 0.2f).OnComplete(() =>
				{
					_panelTweener = null;
				});
			}
		}

		public void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				if (_panelTweener != null)
				{
					_panelTweener.Kill();
				}
				// Fields are reset only after the slide-out finishes, so the panel keeps its
				// content while leaving.
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f).OnComplete(() =>
				{
					_panelTweener = null;
					_noticePanel.gameObject.SetActive(false);
					_tapEvent = null;
					_iconImage.sprite = null;
					_messageText.text = null;
				});
			}
		}

		public void GoToTapEvent()
		{
			if (_isVisible)
			{
				// Raised before Hide, while _tapEvent is still set.
				OnNotice?.Invoke(_tapEvent, true);
				ViewManager.HideAll();
				_tapEventsView.MoveToEntrance();
				Hide();
			}
		}
		#endregion
	}
}
