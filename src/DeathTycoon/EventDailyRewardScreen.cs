/*
 * Plays the pop-up that presents the daily event's reward. Show sets up a fresh chest from the
 * reward pack, scales the panel in and starts the chest animation; the confirm button appears only
 * after the chest's drop ends. Confirm claims the reward, passes the opened pack to the cards-pack
 * view and hides. Hide reports to the owning view, which unregisters and destroys this screen.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class EventDailyRewardScreen : ScreenBehaviour
	{
		public override event Action OnShow;
		public override event Action OnHide;

		[SerializeField]
		private Image _overlayImage;

		[SerializeField]
		private RectTransform _eventDailyRewardPanel;

		[SerializeField]
		private RectTransform _contentPanel;

		[SerializeField]
		private Button _confirmButton;

		[SerializeField]
		private RectTransform _chestContainer;

		[SerializeField]
		private RectTransform _halo;

		private EventDailyRewardView _context;
		private Boolean _isVisible = false;

		public void Setup(EventDailyRewardView context)
		{
			_context = context;
		}

		/// <summary>
		/// Returns true only on the hidden-to-visible transition, which tells the view to register
		/// the screen and lock the camera. OnShow is raised at once, not when the tweens finish.
		/// </summary>
		public override bool Show()
		{
            if (!_isVisible)
			{
                Singleton<GameAudioController>.Instance.PlayTapEventMusic();
				_isVisible = true;
                // A Y scale of 0 collapses the panel, so the OutBack scale to 1 below opens it
                // vertically.
                _contentPanel.localScale = new Vector3(1f, 0f, 1f);
                _chestContainer.gameObject.SetActive(false);
				_confirmButton.gameObject.SetActive(false);
				_overlayImage.gameObject.SetActive(true);
				_eventDailyRewardPanel.gameObject.SetActive(true);
				_halo.gameObject.SetActive(false);

                // A new chest is instantiated on each Show, centred in its container.
                CardsPackAnimationController chest = Instantiate(_context.EventDailyRewardModule.Controller.CardsPackReward.CardsPackPrefab, _chestContainer);
				chest.RectTransform.anchoredPosition = Vector2.zero;

				_overlayImage.DOFade(0.8f, 0.2f);
				_contentPanel.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(()=> 
				{
                    _chestContainer.gameObject.SetActive(true);
					chest.OnDropEnd += () =>
					{
						_halo.localScale = Vector3.zero;
						_halo.gameObject.SetActive(false);

						// This first 0.15 s tween runs on the still-inactive button, whose scale
						// is then reset to zero, so it only delays the button's pop-in.
						_confirmButton.RectTransform.DOScale(1f, 0.15f).OnComplete(() =>
						{
							_confirmButton.RectTransform.localScale = Vector3.zero;
							_confirmButton.gameObject.SetActive(true);
							_confirmButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
						});
					};

					chest.StartAnimation();
				});

                if (OnShow != null)
                {
                    OnShow();
                }

				return true;
			}

			return false;
		}

		public void Confirm()
		{
			_context.EventDailyRewardModule.Controller.ClaimReward(out CardsPackController cardsPackController, out Dictionary<CardModel, int> cardsQuantity);
			// The cards-pack view takes a dictionary of packs, so the single claimed pack is
			// wrapped in one.
			Dictionary<CardsPackController, Dictionary<CardModel, int>> cardsPacksAndQuantities = new Dictionary<CardsPackController, Dictionary<CardModel, int>>();
			cardsPacksAndQuantities.Add(cardsPackController, cardsQuantity);
			_context.OpenCardsPacksView.Show(cardsPacksAndQuantities);

			Hide();
		}

		/// <summary>
		/// Hides instantly with no tween. HideEnd destroys this object at the end of the frame;
		/// OnHide is raised after it, as the other screens do.
		/// </summary>
		public override void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				_context.HideStart();

				_overlayImage.gameObject.SetActive(false);
				_eventDailyRewardPanel.gameObject.SetActive(false);

                _context.HideEnd();

                if (OnHide != null)
                {
                    OnHide();
                }
			}
		}
	}
}
