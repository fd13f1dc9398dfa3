/*
 * Popup that offers an in-app currency pack when the player lacks hard currency.
 * NoHardCurrencyView creates it, calls Setup(context) and then Show(needed). Setup(double) rounds
 * the needed amount up to a multiple of 100 as the deal's reward and fills in the text and the
 * price. Purchase disables the button, subscribes to the purchase result and starts the purchase.
 * On success it grants the currency and the time jump reward, saves and hides; on failure it
 * re-enables the button. Hide calls the view's HideStart at once and HideEnd after the exit
 * animation, and HideEnd destroys this screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.RalleVel.GameFramework;
using System;
using TMPro;
using I2.Loc;

namespace com.RalleVel.DeathTycoon
{
	public class NoHardCurrencyScreen : ScreenBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		private Image _overlayImage;

		[SerializeField]
		private RectTransform _gemsPanel;

		[SerializeField]
		private RectTransform _noHardCurrencyPanel;

		[SerializeField]
		private Image _characterImage;

		[SerializeField]
		private Button _purchaseButton;

		[SerializeField]
		private TMP_Text _noHardCurrencyText;

		[SerializeField]
		private TMP_Text _purchasePriceText;

		[SerializeField]
		private TimeJump _timeJumpDeal;
		#endregion

		/// <summary>
		/// This is static and raised on every Purchase tap with the reward amount and the deal,
		/// before the purchase result is known.
		/// </summary>
		public static event Action<double, TimeJump> OnInteract;

		private NoHardCurrencyView _context;

		private bool _isVisible;

		private double _currencyDealReward;

		#region Events
		public override event Action OnShow;

		public override event Action OnHide;
		#endregion

		#region Event Handlers
		private void InAppPurchasesController_OnConnect()
		{
			// The handler removes itself so that the price is refreshed only once per connection.
			_context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;
			_purchasePriceText.text = _context.InAppPurchasesModule.Controller.GetProductLocalizedPrice("Deal.NoHardCurrencyPack");
		}

		private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
		{
			// The handler removes itself first, so each Purchase call handles exactly one result.
			_context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;

			if (result.IsSuccess)
			{
				_context.DealsModule.RewardCurrency.Add(_currencyDealReward);

				// Rewards burst from the current touch point, converted from screen space to world
				// space by the view's camera.
				Vector3 position = _context.CameraDrag.Camera.ScreenToWorldPoint(Singleton<PointerInputController>.Instance.TouchPosition);

				_context.EconomyView.HardCurrencyExplossion(_currencyDealReward, position);

				// The amount returned by TakeReward is what the soft currency burst displays
				// below.
				double reward = _timeJumpDeal.TakeReward(_context.TimeJumpsModule);

				// The save comes after both the hard currency and the time jump reward have been
				// applied.
				_context.EconomyView.EconomyModule.Persistence.SaveAsync();

				_context.EconomyView.SoftCurrencyExplossion(reward, position);

				Hide();
			}
			else
			{
				Debug.Log("Error en transacción");
				// Re-enabling the button lets the player retry after a failed transaction.
				_purchaseButton.Enabled = true;
			}
		}
		#endregion

		#region Methods
		public void Setup(NoHardCurrencyView context)
		{
			_context = context;
		}

		public void Setup(double hardCurrencyNeeded)
		{
			// For example, a need of 250 gives ceil(2.5) × 100 = 300, a need of 300 stays 300, a
			// need of 1 gives 100 and a need of 0 gives 0.
			_currencyDealReward = Math.Ceiling(hardCurrencyNeeded / 100F) * 100F;

			// The format receives {0} the rounded currency reward, {1} the time jump duration and
			// {2} the soft currency that the jump yields.
			_noHardCurrencyText.text = string.Format(
				ScriptLocalization.Get("NoHardCurrency.Deal.Info"),
				BigNumbersHelper.FormatWithSuffix(_currencyDealReward),
				BigNumbersHelper.FormatAsTime(_timeJumpDeal.TimeReward, false, StoreView.SecondsString, StoreView.MinutesString, StoreView.HoursString, StoreView.DaysString),
				BigNumbersHelper.FormatWithSuffix(_timeJumpDeal.GetReward(_context.TimeJumpsModule))
			);

			// Before the store connects the price may be unavailable, so OnConnect rewrites it
			// once the connection is made.
			_purchasePriceText.text = _context.InAppPurchasesModule.Controller.GetProductLocalizedPrice("Deal.NoHardCurrencyPack");

			if (!_context.InAppPurchasesModule.Controller.IsConnected)
			{
				_context.InAppPurchasesModule.Controller.OnConnect += InAppPurchasesController_OnConnect;
			}

			_purchaseButton.Enabled = true;
		}

		/// <summary>
		/// Setup runs even when the screen is already visible, which refreshes the texts while Show
		/// returns false.
		/// </summary>
		public bool Show(double hardCurrencyNeeded)
		{
			Setup(hardCurrencyNeeded);
			return Show();
		}

		public override bool Show()
		{
			if (!_isVisible)
			{
				_isVisible = true;

                // The start positions are reset on every show, so each entry animation begins from
                // the same off-screen layout.
                _overlayImage.color = new Color(0, 0, 0, 0F);
                _gemsPanel.anchoredPosition = new Vector2(_gemsPanel.anchoredPosition.x, -1540f);
				_noHardCurrencyPanel.anchoredPosition = new Vector2(-1380f, 200f);
                _characterImage.rectTransform.anchoredPosition = new Vector2(_characterImage.rectTransform.anchoredPosition.x, -1060f);
                _purchaseButton.RectTransform.anchoredPosition = new Vector2(190f, 390f);
                // The button starts at zero scale and stays inactive here; it appears only after
                // the entry sequence completes.
                _purchaseButton.RectTransform.localScale = Vector3.zero;

                _overlayImage.gameObject.SetActive(true);
				_gemsPanel.gameObject.SetActive(true);
				_noHardCurrencyPanel.gameObject.SetActive(true);
				_characterImage.gameObject.SetActive(true);

				// The joined tweens run in parallel. The gems' X shake of 50 yoyo loops at 0.01 s
				// lasts about 0.5 s, matching their Y move, so OnComplete fires after about 0.5 s.
				DOTween.Sequence()
					.Append(_overlayImage.DOFade(0.8F, 0.2F))
					.Join(_gemsPanel.DOAnchorPosY(0f, 0.5F))
					.Join(_gemsPanel.DOAnchorPosX(30, 0.01F).SetEase(Ease.InSine).SetLoops(50, LoopType.Yoyo))
					.Join(_noHardCurrencyPanel.DOAnchorPos(new Vector2(0f, 265f), 0.3F).SetEase(Ease.OutBack))
					.Join(_characterImage.rectTransform.DOAnchorPosY(-30, 0.3F).SetEase(Ease.OutBack))
					.OnComplete
					(
						() =>
						{
							_purchaseButton.gameObject.SetActive(true);
							_purchaseButton.RectTransform.DOScale(1f, 0.2F).SetEase(Ease.OutBack);
						}
					);

				// OnShow is raised immediately, not after the animation.
				if (OnShow != null)
					OnShow();

				return true;
			}
			return false;
		}

		public override void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				// HideStart removes the screen from ViewManager before the exit animation begins.
				_context.HideStart();

				DOTween.Sequence()
					.Append(_overlayImage.DOFade(0, 0.2F))
					.Join(_gemsPanel.DOAnchorPosX(30, 0.01F).SetEase(Ease.InSine).SetLoops(20, LoopType.Yoyo))
					.Join(_gemsPanel.DOAnchorPosY(-1540f, 0.2F))
					.Join(_purchaseButton.RectTransform.DOAnchorPos(new Vector2(1570f, 370f), 0.2F))
					.Join(_noHardCurrencyPanel.DOAnchorPos(new Vector2(1380f, 330f), 0.2F))
					.Join(_characterImage.rectTransform.DOAnchorPosY(-1060f, 0.3F))
					.OnComplete
					(
						() =>
						{
							_overlayImage.gameObject.SetActive(false);
							_gemsPanel.gameObject.SetActive(false);
							_purchaseButton.gameObject.SetActive(false);
							_noHardCurrencyPanel.gameObject.SetActive(false);
							_characterImage.gameObject.SetActive(false);
							// HideEnd destroys this GameObject, and Unity defers the destruction
							// to the end of the frame, so OnHide below still runs.
							_context.HideEnd();

							if (OnHide != null)
								OnHide();
						}
					);
			}
		}

		public void Purchase()
		{
			if (OnInteract != null)
				OnInteract.Invoke(_currencyDealReward, _timeJumpDeal);

			// The button stays disabled until the purchase result handler either hides the screen
			// or re-enables it.
			_purchaseButton.Enabled = false;
			_context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd += InAppPurchaseController_OnInAppPurchaseEnd;
			_context.InAppPurchasesModule.Controller.PurchaseProduct("Deal.NoHardCurrencyPack");
		}
		#endregion
	}
}
