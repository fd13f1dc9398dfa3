/*
 * Drives the prestige reset screen, which shows the prestige currency, the progress toward the
 * next reset and a map of location entrances with a pointer on the current one. Show and Hide
 * slide the panels in and out with DOTween sequences and lock camera dragging while the screen is
 * open. ShowConfirmReset swaps the progress panel for a confirmation panel, and HideConfirmReset
 * swaps it back. When the reset will move the player to the next location, the confirmation also
 * flies in that location's entrance image. Reset calls Prestige() first and then runs a chain of
 * callbacks: currency count-up, location progress, and the unlock of a new entrance with a pointer
 * move. It then fades to black and loads the game scene. _isVisible and _isConfirmResetVisible
 * guard against repeated calls, and _currentEntranceIndex records which entrance the map last
 * showed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Prestige;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using I2.Loc;

namespace com.RalleVel.DeathTycoon
{
	public class ResetView : ScreenBehaviour
	{
		[SerializeField, BoxGroup("Screen")]
		private CanvasGroup _resetPanel;

		[SerializeField, BoxGroup("Screen")]
		private TMP_Text _resetCurrencyText;

		[SerializeField, BoxGroup("Screen")]
		private TMP_Text _bonusText;

		[SerializeField, BoxGroup("Map")]
		private LocationView[] _entrances;

		[SerializeField, BoxGroup("Map")]
		private RectTransform _currentEntrancePointer;

		[SerializeField, BoxGroup("Map")]
		private CyclicMove _pointerCyclicMove;

		[SerializeField, BoxGroup("Reset Panel")]
		private RectTransform _resetProgressPanel;

		[SerializeField, BoxGroup("Reset Panel")]
		private TMP_Text _resetProgressText;

		[SerializeField, BoxGroup("Reset Panel")]
		private Button _resetButton;

		[SerializeField, BoxGroup("Reset Panel")]
		private TMP_Text _resetButtonText;

		[SerializeField, BoxGroup("Reset Panel")]
		private Image _characterImage;

		[SerializeField, BoxGroup("Reset Panel")]
		private Button _closeButton;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private Image _overlayImage;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private RectTransform _confirmResetPanel;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private TMP_Text _titleText;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private TMP_Text _rewardText;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private Button _confirmResetButton;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private Button _confirmResetCloseButton;

		[SerializeField, BoxGroup("On Reset Panel")]
		private RectTransform _onResetPanel;

		[SerializeField, BoxGroup("Confirm Reset Panel")]
		private Image _entranceImage;

		[SerializeField, BoxGroup("On Reset Panel")]
		private Image _fade;

		[SerializeField, BoxGroup("Misc")]
		private Image _notifyIcon;

		/// <summary>
		/// Guards Show and Hide, so a second call in the same state returns without replaying
		/// sounds or tweens.
		/// </summary>
		private bool _isVisible;
		/// <summary>
		/// Guards the confirm panel's show and hide, and tells Reset whether the confirm panel must
		/// be slid away first.
		/// </summary>
		private bool _isConfirmResetVisible;

		/// <summary>
		/// The location index the map last displayed. After a reset, ShowResetMapAnimation compares
		/// it with the manager's index to tell whether the player moved to a new location.
		/// </summary>
		private int _currentEntranceIndex;

		// The current prestige, its locations and its currency, which this screen shows.
		private PrestigeController Prestige => FindObjectOfType<PrestigeModule>().Controller;
		private PrestigeLocationsManager Locations => FindObjectOfType<PrestigeLocationsModule>().Manager;
		private CurrencyController PrestigeCurrency => FindObjectOfType<EconomyModule>().PrestigeCurrency;

		#region ScreenBehaviour Implementation
		#pragma warning disable
		public override event Action OnShow;
		public override event Action OnHide;

		/// <summary>
		/// LocalizationManager.OnLocalizeEvent is a static event, so without this removal it would
		/// keep calling into a destroyed view.
		/// </summary>
		private void OnDestroy()
		{
			if (FindObjectOfType<PrestigeModule>() != null)
			{
				Prestige.OnPrestigeAvailable -= Prestige_OnPrestigeAvailable;
			}

			LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
		}
		#endregion

		/// <summary>
		/// Refreshes every text and the pointer position from the current prestige state. When no
		/// prestige is available, the button is disabled and shows the shortfall. For example,
		/// needing 1000 with 250 collected shows 750 left, in the smaller 40pt font.
		/// </summary>
		private void SetResetValues()
		{
			_resetCurrencyText.text = string.Format("<sprite name=ResetCurrency>{0}", PrestigeCurrency.Value.FormatWithSuffix());
			_resetProgressText.text = string.Format(ScriptLocalization.Get("Reset.ProgressInfo"), Prestige.CurrentPrestigeCurrency.FormatWithSuffix());
			_currentEntrancePointer.position = _entrances[_currentEntranceIndex].PointerPosition;

			if (!Prestige.PrestigeAvailable)
			{
				_resetButton.Interactable = false;
				_resetButtonText.fontSize = 40f;
				_resetButtonText.text = string.Format(ScriptLocalization.Get("Reset.ResetCurrencyLeft"), (Prestige.MinPrestigeCurrencyNeeded - Prestige.CurrentPrestigeCurrency).FormatWithSuffix());
			}
			else
			{
				_resetButton.Interactable = true;
				_resetButtonText.fontSize = 70f;
				_resetButtonText.text = ScriptLocalization.Get("Reset.OpenNew");
			}
		}

		/// <summary>
		/// Only turns the notification icon on. Initialize sets the icon from the current state.
		/// </summary>
		private void Prestige_OnPrestigeAvailable()
		{
			_notifyIcon.gameObject.SetActive(true);
		}

		/// <summary>
		/// Rebuilds the bonus text when the language changes. The factor is shown as a truncated
		/// whole percent, so 0.255 becomes 25.
		/// </summary>
		private void LocalizationManager_OnLocalizeEvent()
		{
			_bonusText.text = string.Format(ScriptLocalization.Get("Reset.ResetCurrencyToMultiplier"), (int)(Prestige.PrestigeCurrencyMultiplierFactor * 100));
		}

		/// <summary>
		/// Sets up the entrances, records the current location index and subscribes to both events.
		/// Show and the reset animation rely on _currentEntranceIndex being set here.
		/// </summary>
		public void Initialize()
		{
			_bonusText.text = string.Format(ScriptLocalization.Get("Reset.ResetCurrencyToMultiplier"), (int)(Prestige.PrestigeCurrencyMultiplierFactor * 100));

			for (var i = 0; i < _entrances.Length; i++)
			{
				_entrances[i].Initialize(FindObjectOfType<PrestigeView>(), i);
			}

			_currentEntranceIndex = Locations.CurrentLocationIndex;
			_notifyIcon.gameObject.SetActive(Prestige.PrestigeAvailable);
			// Both subscriptions are removed in OnDestroy. PrestigeModule is checked first
			// because it may already be destroyed at that point.
			Prestige.OnPrestigeAvailable += Prestige_OnPrestigeAvailable;
			LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
		}

		#pragma warning restore
		/// <summary>
		/// Returns true only when the screen was hidden before the call. The screen is always shown
		/// animated.
		/// </summary>
		public override bool Show()
		{
			bool shown = !_isVisible;
			Show(true);
			return shown;
		}

		/// <summary>
		/// Registers the screen with ViewManager under the map screen and locks the camera. It then
		/// moves each element to its off-screen or zero-scale start pose before the sequence brings
		/// it in. The panel becomes interactable only when the sequence completes, but OnShow fires
		/// at once.
		/// </summary>
		public void Show(bool animate)
		{
			if (_isVisible) return;

			GameAudioController.Instance.PlayGenericButtonSound();
			_isVisible = true;
			ViewManager.Add(this, ViewManager.EScreen.map);
			Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = true;
			SetResetValues();
			_resetPanel.gameObject.SetActive(true);

			if (animate)
			{
				_resetPanel.alpha = 0;
				_resetProgressPanel.anchoredPosition = new Vector2(-1380, 30);
				_characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060);
				_resetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
				_resetButton.RectTransform.localScale = Vector3.zero;
				_closeButton.RectTransform.anchoredPosition = new Vector2(480f, 535f);
				_closeButton.RectTransform.localScale = Vector3.zero;
				_resetProgressPanel.gameObject.SetActive(true);
				_characterImage.gameObject.SetActive(true);
				_resetButton.gameObject.SetActive(true);
				_closeButton.gameObject.SetActive(true);

				DOTween.Sequence()
					.Append(_resetPanel.DOFade(1, 0.2f))
					.Append(_resetProgressPanel.DOAnchorPos(new Vector2(0, 95), 0.3f).SetEase(Ease.OutBack))
					.Join(_characterImage.rectTransform.DOAnchorPosY(-30, 0.3f).SetEase(Ease.OutBack))
					.Append(_resetButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack))
					.Append(_closeButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack))
					.OnComplete(() =>
					{
						_resetPanel.interactable = true;
					});
			}
			else
			{
				_resetPanel.alpha = 1;
				_resetPanel.interactable = true;
			}

			if (OnShow != null)
				OnShow();
		}

		/// <summary>
		/// Input is blocked immediately so nothing can be pressed during the slide-out. Objects are
		/// deactivated and the camera unlocked only when the sequence completes, while OnHide fires
		/// right away.
		/// </summary>
		public override void Hide()
		{
			if (!_isVisible) return;

			_isVisible = false;
			ViewManager.Remove(this);
			GameAudioController.Instance.PlayCloseButtonSound();
			_resetPanel.interactable = false;

			DOTween.Sequence()
				.Append(_characterImage.rectTransform.DOAnchorPosY(-1060, 0.3f))
				.Join(_resetProgressPanel.DOAnchorPos(new Vector2(1380, 160), 0.2f))
				.Join(_resetButton.RectTransform.DOAnchorPos(new Vector2(1560, 220), 0.2f))
				.Join(_closeButton.RectTransform.DOAnchorPos(new Vector2(1860, 600), 0.2f))
				.Append(_resetPanel.DOFade(0, 0.2f))
				.OnComplete(() =>
				{
					_resetPanel.gameObject.SetActive(false);
					_characterImage.gameObject.SetActive(false);
					_resetProgressPanel.gameObject.SetActive(false);
					_resetButton.gameObject.SetActive(false);
					_closeButton.gameObject.SetActive(false);

					Camera.main.GetComponent<VerticalDraggableCamera>().MovementLocked = false;
				});

			if (OnHide != null)
				OnHide();
		}

		public void ConfirmResetWarning()
		{
			GameAudioController.Instance.PlayWarningSound();
		}

		/// <summary>
		/// A location change is predicted when a later location exists and this reset earns the
		/// last star the current one needs. For example, with PrestigesToComplete 3 and 2 stars, 2
		/// + 1 == 3.
		/// </summary>
		public void ShowConfirmReset()
		{
			var nextLocationIndex = Locations.CurrentLocationIndex + 1;
			var hasNextLocation = nextLocationIndex < Locations.Locations.Length &&
			                      Locations.CurrentLocationStars + 1 ==
			                      Locations.CurrentLocation.PrestigesToComplete;

			if (hasNextLocation)
			{
				_entranceImage.rectTransform.anchoredPosition = new Vector2(0, 100 + 50);
				_entranceImage.sprite = Locations.Locations[nextLocationIndex].EntranceSprite;
				_titleText.text = ScriptLocalization.Get("Reset.Confirm.ChangeLocationTitle");
				_rewardText.text = string.Format(ScriptLocalization.Get("Reset.Confirm.ChangeLocationReward"),
					Prestige.CurrentPrestigeCurrency.FormatWithSuffix(),
					(Prestige.CurrentPrestigeMultiplier *
				     Prestige.PrestigeCurrencyMultiplierFactor * 100).FormatWithSuffix());
			}
			else
			{
				_titleText.text = ScriptLocalization.Get("Reset.Confirm.Title");
				_rewardText.text = string.Format(ScriptLocalization.Get("Reset.Confirm.Reward"),
					Prestige.CurrentPrestigeCurrency.FormatWithSuffix(),
					(Prestige.CurrentPrestigeMultiplier *
				     Prestige.PrestigeCurrencyMultiplierFactor * 100).FormatWithSuffix());
			}

			// The texts above are refreshed before this guard, so a repeated call updates the
			// content without replaying the animation.
			if (_isConfirmResetVisible) return;

			_isConfirmResetVisible = true;
			GameAudioController.Instance.PlayGenericButtonSound();

			// Start poses for the confirm panel: off to the left, with both buttons at zero scale.
			_confirmResetPanel.anchoredPosition = new Vector2(-1380, 30);
			_confirmResetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
			_confirmResetButton.RectTransform.localScale = Vector3.zero;
			_confirmResetCloseButton.RectTransform.anchoredPosition = new Vector2(480f, 1220f);
			_confirmResetCloseButton.RectTransform.localScale = Vector3.zero;

			// Slides the reset panel's parts out to the right, swaps which objects are active,
			// then fades the overlay to 0.8 alpha while the confirm panel springs in.
			var s = DOTween.Sequence()
				.Append(_resetProgressPanel.DOAnchorPos(new Vector2(1380, 160), 0.2f))
				.Join(_resetButton.RectTransform.DOAnchorPos(new Vector2(1560, 220), 0.2f))
				.Join(_closeButton.RectTransform.DOAnchorPos(new Vector2(1860, 600), 0.2f))
				.AppendCallback(() =>
				{
					_resetProgressPanel.gameObject.SetActive(false);
					_resetButton.gameObject.SetActive(false);
					_closeButton.gameObject.SetActive(false);
					_overlayImage.gameObject.SetActive(true);
					_confirmResetPanel.gameObject.SetActive(true);
					_confirmResetButton.gameObject.SetActive(true);
					_confirmResetCloseButton.gameObject.SetActive(true);
				})
				.Append(_overlayImage.DOFade(0.8f, 0.2f))
				.Join(_confirmResetPanel.DOAnchorPos(new Vector2(0, 95), 0.3f).SetEase(Ease.OutBack));


			// The entrance image rises to y 1090 while a joined 0.01s X tween yoyos 50 times, a
			// shake of about 0.5s. Because 50 is even, the shake ends back at x 0, and the
			// following Append waits for this longer tween.
			if (hasNextLocation)
			{
				s.AppendCallback(() =>
					{
						_entranceImage.rectTransform.anchoredPosition = new Vector2(0, 100 + 50);
						_entranceImage.gameObject.SetActive(true);
					})
					.Append(_entranceImage.rectTransform.DOAnchorPosY(1090, 0.3f))
					.Join(_entranceImage.rectTransform.DOAnchorPosX(30, 0.01f)
						.SetEase(Ease.InOutSine).SetLoops(50, LoopType.Yoyo));
			}

			s.Append(_confirmResetButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack))
				.Append(_confirmResetCloseButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack));
		}

		/// <summary>
		/// Recomputes hasNextLocation with the same test as ShowConfirmReset, because no reset has
		/// happened. The entrance image is slid out only in the case where it was shown.
		/// </summary>
		public void HideConfirmReset()
		{
			if (!_isConfirmResetVisible) return;

			_isConfirmResetVisible = false;
			GameAudioController.Instance.PlayCloseButtonSound();

			// Returns the reset panel's parts to their off-screen, zero-scale start poses so they
			// can animate back in.
			_resetProgressPanel.anchoredPosition = new Vector2(-1380, 30);
			_resetButton.RectTransform.anchoredPosition = new Vector2(180f, 155f);
			_resetButton.RectTransform.localScale = Vector3.zero;
			_closeButton.RectTransform.anchoredPosition = new Vector2(480f, 535f);
			_closeButton.RectTransform.localScale = Vector3.zero;

			var nextLocationIndex = Locations.CurrentLocationIndex + 1;
			var hasNextLocation = nextLocationIndex < Locations.Locations.Length &&
			                      Locations.CurrentLocationStars + 1 == Locations.CurrentLocation.PrestigesToComplete;

			var s = DOTween.Sequence()
				.Append(_confirmResetPanel.DOAnchorPos(new Vector2(1380, 160), 0.2f))
				.Join(_confirmResetButton.RectTransform.DOAnchorPos(new Vector2(1560, 220), 0.2f))
				.Join(_confirmResetCloseButton.RectTransform.DOAnchorPos(new Vector2(1860, 1285f), 0.2f));

			if (hasNextLocation)
			{
				s.Join(_entranceImage.rectTransform.DOAnchorPos(new Vector2(1380, 1155), 0.2f));
			}

			s.AppendCallback(() =>
				{
					_confirmResetPanel.gameObject.SetActive(false);
					_confirmResetButton.gameObject.SetActive(false);
					_confirmResetCloseButton.gameObject.SetActive(false);
					_entranceImage.gameObject.SetActive(false);
					_resetProgressPanel.gameObject.SetActive(true);
					_resetButton.gameObject.SetActive(true);
					_closeButton.gameObject.SetActive(true);
				})
				.Append(_overlayImage.DOFade(0, 0.2f))
				.Join(_resetProgressPanel.DOAnchorPos(new Vector2(0, 95), 0.3f).SetEase(Ease.OutBack))
				.Append(_resetButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack))
				.Append(_closeButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack))
				.OnComplete(() =>
				{
					// The overlay is deactivated only after its fade to 0 has finished.
					_overlayImage.gameObject.SetActive(false);
				});
		}

		/// <summary>
		/// The confirm button is disabled first so a second press cannot prestige twice. Prestige()
		/// runs before any animation, so every later read of currency and location state sees the
		/// post-reset values.
		/// </summary>
		public void Reset()
		{
			GameAudioController.Instance.PlayGenericButtonSound();
			_confirmResetButton.Interactable = false;
			Prestige.Prestige();

			_onResetPanel.anchoredPosition = new Vector2(-1380, 30);
			var s = DOTween.Sequence();

			if (_isConfirmResetVisible)
			{
				_isConfirmResetVisible = false;
				// Reset() has already run, so the location state is read after the reset. Zero
				// stars here means the reset moved the player into a new location, the same case
				// ShowConfirmReset predicted as stars + 1 == PrestigesToComplete. That is when the
				// entrance image was shown and needs to slide out.
				var hasNextLocation = Locations.CurrentLocationIndex < Locations.Locations.Length &&
									  Locations.CurrentLocationStars == 0;

				// Slides the confirm panel and its buttons off to the right, the same way
				// HideConfirmReset does.
				s.Append(_confirmResetPanel.DOAnchorPos(new Vector2(1380, 160), 0.2f))
					.Join(_confirmResetButton.RectTransform.DOAnchorPos(new Vector2(1560, 220), 0.2f))
					.Join(_confirmResetCloseButton.RectTransform.DOAnchorPos(new Vector2(1860, 1285f), 0.2f));

				if (hasNextLocation)
				{
					s.Join(_entranceImage.rectTransform.DOAnchorPos(new Vector2(1380, 1155), 0.2f));
				}

				s.AppendCallback(() =>
					{
						_confirmResetPanel.gameObject.SetActive(false);
						_confirmResetButton.gameObject.SetActive(false);
						_confirmResetCloseButton.gameObject.SetActive(false);
						_entranceImage.gameObject.SetActive(false);
						_onResetPanel.gameObject.SetActive(true);
					})
					.Append(_overlayImage.DOFade(0, 0.2f));
			}
			else
			{
				_confirmResetButton.RectTransform.DOScale(0, 0.2f).SetEase(Ease.OutBack);
			}

			// In the confirm path this slide-in is joined with the overlay fade. Once it ends, the
			// map animation runs, then a 1s fade to black, then the game scene loads.
			s.Join(_onResetPanel.DOAnchorPos(new Vector2(0, 95), 0.3f).SetEase(Ease.OutBack))
				.OnComplete(() =>
				{
					_overlayImage.gameObject.SetActive(false);
					ShowResetMapAnimation(() =>
					{
						_fade.gameObject.SetActive(true);
						_fade.DOFade(1, 1).OnComplete(() =>
						{
							ScenesManager.Instance.LoadScene(ScenesManager.Scene.GameScene);
						});
					});
				});
		}

		/// <summary>
		/// Always animates the currency count-up and the current location's progress. Only when the
		/// location index changed does it also move _currentEntranceIndex to the new location and
		/// then unlock that entrance, move the pointer, show the unlock panel and prepare the next
		/// entrance, in that order.
		/// </summary>
		private void ShowResetMapAnimation(Action onComplete)
		{
			SetCurrentClients(() =>
			{
				SetCurrentLocationResetProgress(() =>
				{
					if (_currentEntranceIndex == Locations.CurrentLocationIndex)
					{
						onComplete();
					}
					else
					{
						_currentEntranceIndex = Locations.CurrentLocationIndex;
						SetUnlockEntrance(() =>
						{
							MovePointerToCurrentLocation(() =>
							{
								ShowCurrentEntranceUnlockPanel(() =>
								{
									SetNextEntrance(onComplete);
								});
							});
						});
					}
				});
			});
		}

		/// <summary>
		/// Animates the prestige currency text up to its current value, advancing by Time.deltaTime
		/// each step.
		/// </summary>
		private IEnumerator<float> DoSetCurrentClients(Action onComplete)
		{
			// Starts the count-up at the balance before the reset's reward, so only the reward
			// portion is animated. PrestigeCurrency is read after Prestige() has run, so it already
			// includes the reward.
			double resetCurrency = PrestigeCurrency.Value - Prestige.LastPrestigeCurrency;

			// Duration is the reward divided by 15, capped at 2s, and the rate is the reward
			// divided by that duration. A reward of 15 counts up in 1s at 15 per second, while a
			// reward of 300 is capped at 2s, or 150 per second. A reward of 0 skips the count-up
			// and calls onComplete straight away.
			if (Prestige.LastPrestigeCurrency > 0)
			{
				var duration = Mathf.Min((float)Prestige.LastPrestigeCurrency / 15, 2f);
				var currencyPerSecond = (float)Prestige.LastPrestigeCurrency / duration;

				while (resetCurrency < PrestigeCurrency.Value)
				{
					// Math.Min clamps the final step so the text lands exactly on the balance and
					// the loop ends.
					resetCurrency = Math.Min(PrestigeCurrency.Value, resetCurrency + currencyPerSecond * Time.deltaTime);
					_resetCurrencyText.text = string.Format("<sprite name=ResetCurrency> {0}", resetCurrency.FormatWithSuffix());

					yield return 0;
				}
			}

			onComplete();
		}

		/// <summary>
		/// Runs the count-up as a MEC coroutine, which calls onComplete when it finishes.
		/// </summary>
		private void SetCurrentClients(Action onComplete)
		{
			Timing.RunCoroutine(DoSetCurrentClients(onComplete));
		}

		/// <summary>
		/// The entrance shows reset progress only once at least one prestige has happened.
		/// Otherwise the chain continues at once.
		/// </summary>
		private void SetCurrentLocationResetProgress(Action onComplete)
		{
			if (Prestige.PrestigesCount > 0)
			{
				_entrances[_currentEntranceIndex].SetResetProgress(onComplete);
			}
			else
			{
				onComplete();
			}
		}

		/// <summary>
		/// Acts on _currentEntranceIndex, which ShowResetMapAnimation has already moved to the new
		/// location.
		/// </summary>
		public void SetUnlockEntrance(Action onComplete)
		{
			_entrances[_currentEntranceIndex].SetUnlockEntrance(onComplete);
		}

		/// <summary>
		/// Stops the pointer's cyclic motion and snaps its Y to 47 while the pointer travels to the
		/// new entrance over 0.2s. The cyclic motion resumes on arrival, before the chain
		/// continues.
		/// </summary>
		private void MovePointerToCurrentLocation(Action onComplete)
		{
			_pointerCyclicMove.Stop();
			_pointerCyclicMove.RectTransform.DOAnchorPosY(47, 0.1f);
			var target = _entrances[_currentEntranceIndex].PointerPosition;

			_currentEntrancePointer.DOMove(target, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
			{
				_pointerCyclicMove.Play();
				onComplete();
			});
		}

		public void ShowCurrentEntranceUnlockPanel(Action onComplete)
		{
			_entrances[_currentEntranceIndex].ShowUnlockPanel(onComplete);
		}

		/// <summary>
		/// Delegates to the current entrance only when a later entrance exists. On the last
		/// entrance, onComplete runs at once.
		/// </summary>
		public void SetNextEntrance(Action onComplete)
		{
			var nextIndex = _currentEntranceIndex + 1;

			if (nextIndex < _entrances.Length)
			{
				_entrances[_currentEntranceIndex].SetNextEntrance(onComplete);
			}
			else
			{
				onComplete();
			}
		}
	}
}
