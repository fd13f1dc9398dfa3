/*
 * Shows and dismisses the confirmation popup for a tap event: it fills the texts from the event,
 * animates an overlay, panel, character and confirm button into view, and animates them out again.
 * `Show(TapEvent)` stores the event and fills the texts before the shared `Show()` runs. `Close`
 * is the single exit path for both `Confirm` and `Hide`. It calls back into the owning
 * `StartTapEventView` at the start and end of the exit animation, and into `TapEventsView` to
 * either start the event or cancel it. `_isVisible` makes repeated show or close calls do nothing
 * while the popup is already in that state.
 */
namespace com.RalleVel.DeathTycoon
{
	using System;
	using DG.Tweening;
	using I2.Loc;
	using TMPro;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class StartTapEventScreen : ScreenBehaviour
	{
		[SerializeField] private Image _overlayImage;
		[SerializeField] private EventTrigger _hideTrigger;
		[SerializeField] private Image _characterImage;
		[SerializeField] private RectTransform _tapEventConfirmPanel;
		[SerializeField] private TMP_Text _titleText;
		[SerializeField] private TMP_Text _tapValueText;
		[SerializeField] private TMP_Text _durationText;
		[SerializeField] private Button _confirmButton;
		/// <summary>
		/// Set by `Setup(StartTapEventView)`; `Close` and `Hide` use it without a null check, so it
		/// must be assigned before either runs.
		/// </summary>
		private StartTapEventView _context;
		private bool _isVisible;

		protected TapEvent _tapEvent;

		public override event Action OnShow;
		public override event Action OnHide;

		private void SetTapEventValues()
		{
			// Puts the event name on the first line at size 70 in yellow, then the description
			// after a line break.
			_titleText.text = string.Format("<size=70><color=#F7DA00FF>{0}</color></size><br>{1}", _tapEvent.Model.Name, _tapEvent.Model.Description);
			_tapValueText.text = _tapEvent.TapValueDescription;
			// The localized "TapEvent.Duration" string is used as a format pattern, with the event
			// duration filling its {0} slot.
			_durationText.text = string.Format(ScriptLocalization.Get("TapEvent.Duration"), _tapEvent.Model.EventDuration);
		}


		private void ClearTapEventValues()
		{
			_titleText.text = string.Empty;
			_tapValueText.text = string.Empty;
			_durationText.text = string.Empty;
		}

		private void Close(bool confirm)
		{
			// Guards against a second close while the exit animation is still running.
			if (_isVisible == true)
			{
				_isVisible = false;

				_context.HideStart();

				// Turning the hide trigger off at once stops a tap on the background from starting
				// another close during the animation.
				_hideTrigger.gameObject.SetActive(false);

				if (confirm == true)
				{
					GameAudioController.Instance.PlayCloseButtonSound();
					GameAudioController.Instance.StopMusic();
				}

				Sequence sequence = DOTween.Sequence();
				// Only a cancel fades the overlay out; on confirm the overlay is left visible.
				if (confirm == false)
				{
					sequence.Join(_overlayImage.DOFade(0f, 0.2f));
				}

				sequence.Join(_confirmButton.RectTransform.DOAnchorPos(new Vector2(1570f, 390f), 0.2f));

				sequence.Join(_tapEventConfirmPanel.DOAnchorPos(new Vector2(1380f, 330f), 0.2f));


				sequence.Join(_characterImage.rectTransform.DOAnchorPosY(-1230f, 0.3f));
				// Runs after the longest tween (0.3 s for the character) finishes. `HideEnd`
				// destroys this screen and clears the view's reference, so the next `Show` on the
				// view builds a fresh instance.
				sequence.OnComplete(() =>
				{
					_confirmButton.gameObject.SetActive(false);

					_tapEventConfirmPanel.gameObject.SetActive(false);
					_characterImage.gameObject.SetActive(false);
					if (confirm == true)
					{
						ClearTapEventValues();
						_context.TapEventsView.ConfirmTapEvent();
					}
					else
					{
						_overlayImage.gameObject.SetActive(false);

						ClearTapEventValues();
						_context.TapEventsView.TapEventHide();
					}

					_context.HideEnd();

					OnHide?.Invoke();
				});
			}
		}

		public void Setup(StartTapEventView context)
		{
			_context = context;
		}

		protected void Setup(TapEvent tapEvent)
		{
			_tapEvent = tapEvent;
			SetTapEventValues();
		}

		/// <summary>
		/// Entry point for the view; the parameterless `Show` reads `_tapEvent`, so an event must
		/// have been set first.
		/// </summary>
		public bool Show(TapEvent tapEvent)
		{
			Setup(tapEvent);
			return Show();
		}

		public override bool Show()
		{
			if (_isVisible == false)
			{
				_isVisible = true;
				// Resets every element to its hidden start state: transparent overlay, panel off
				// to the left, character below, button at scale zero.
				_overlayImage.color = new Color(0f, 0f, 0f, 0f);

				_tapEventConfirmPanel.anchoredPosition = new Vector2(-1380f, 200f);

				_characterImage.sprite = _tapEvent.Model.CharacterSprite;
				_characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1230f);

				_confirmButton.RectTransform.anchoredPosition = new Vector2(190f, 325f);
				_confirmButton.RectTransform.localScale = Vector3.zero;

				_overlayImage.gameObject.SetActive(true);

				_tapEventConfirmPanel.gameObject.SetActive(true);
				_characterImage.gameObject.SetActive(true);

				// Fades the overlay to 0.8 while the panel slides to (0, 265) and the character
				// rises to -30, both with an overshoot ease.
				DOTween.Sequence()
						.Append(_overlayImage.DOFade(0.8f, 0.2f))
						.Join(_tapEventConfirmPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3f).SetEase(Ease.OutBack))
						.Join(_characterImage.rectTransform.DOAnchorPosY(-30f, 0.3f).SetEase(Ease.OutBack))
						.OnComplete(() =>
						{
							// The confirm button and the tap-to-hide trigger appear only after the
							// intro ends, so the popup cannot be closed mid-animation.
							_confirmButton.gameObject.SetActive(true);
							_confirmButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);

							_hideTrigger.gameObject.SetActive(true);
						});

				OnShow?.Invoke();
				return true;
			}

			return false;
		}

		public override void Hide()
		{
			// When `TapEventsView` has closing disabled, a hide request is ignored.
			if (_context.TapEventsView.CloseEnabled == true)
			{
				Close(false);
			}
		}

		public void Confirm()
		{
			Close(true);
		}
	}
}
