/*
 * A store entry for a single currency pack. Setup must run first; it fills the title, reward,
 * icon, tag and either a "free" label or the store price, and subscribes to the end of the
 * free-pack countdown. Purchase either claims a free pack directly through StoreScreen and the
 * free-pack controller, or starts an in-app purchase and waits for its result event before
 * granting the pack. Countdown events from the free controller disable the button and show the
 * time left, and re-enable it when the countdown ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
	public class CurrencyPackPanel : BetterBehaviour
	{
		[SerializeField]
		private Localize _titleTextLocalize;
		[SerializeField]
		private Button _purchaseButton;
		[SerializeField]
		private TMP_Text _purchaseButtonText;
		[SerializeField]
		private Image _iconImage;
		[SerializeField]
		private TMP_Text _infoText;
		[SerializeField]
		private RectTransform _tagPanel;
		[SerializeField]
		private TMP_Text _tagText;
		[SerializeField]
		private Image _notifyIcon;

		private StoreScreen _screen;
		private CurrencyPack _currencyPack;

		/// <summary>
		/// The last time shown, in tenths of a second; the label is only rewritten when this value
		/// changes.
		/// </summary>
		private int _lastTimeLeft10;

		/// <summary>
		/// Static, so one subscription covers every panel; it is raised when a paid purchase
		/// starts.
		/// </summary>
		public static event Action<CurrencyPack> OnInteract;

		/// <summary>
		/// Removes every handler this panel may have added, skipping any module that is null.
		/// </summary>
		private void OnDestroy()
		{
			if(_screen.Context.HardCurrencyPacksModule != null)
			{
				_screen.Context.HardCurrencyPacksModule.FreeController.OnGemsPackCountDownTimeLeftChange -= GemsPacksController_OnGemsPackCountDownTimeLeftChange;
				_screen.Context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd -= GemsPacksController_OnGemsPackCountDownEnd;
			}

			if(_screen.Context.InAppPurchasesModule != null)
			{
				_screen.Context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;
				_screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;
			}
		}

		/// <summary>
		/// The time-left handler is attached only while the panel is enabled, so a hidden panel
		/// doesn't rebuild its text on every tick. The countdown-end handler stays attached from
		/// Setup until destroy, so a panel that was hidden during the countdown is still reset.
		/// </summary>
		private void OnDisable()
		{
			if(_screen.Context.HardCurrencyPacksModule != null)
			{
				_screen.Context.HardCurrencyPacksModule.FreeController.OnGemsPackCountDownTimeLeftChange -= GemsPacksController_OnGemsPackCountDownTimeLeftChange;
			}
		}

		private void OnEnable()
		{
			_screen.Context.HardCurrencyPacksModule.FreeController.OnGemsPackCountDownTimeLeftChange += GemsPacksController_OnGemsPackCountDownTimeLeftChange;
		}

		private void GemsPacksController_OnGemsPackCountDownTimeLeftChange(CurrencyPack gemsPack, float timeLeft)
		{
			// The events are raised for every pack, so each panel reacts only to its own pack,
			// compared by reference.
			if(gemsPack == _currencyPack)
			{
				_notifyIcon.gameObject.SetActive(false);

				_purchaseButton.Enabled = false;

				// Example: timeLeft 12.37 gives time10 = 123, which is shown as 12.3 seconds; this
				// limits rewrites to about ten per second.
				int time10 = Mathf.FloorToInt(timeLeft * 10);

				if(time10 != _lastTimeLeft10)
				{
					_purchaseButtonText.text = string.Format(ScriptLocalization.Get("Store.TimeLeft"), BigNumbersHelper.FormatAsTime(time10 / 10f));

					_lastTimeLeft10 = time10;
				}
			}
		}

		private void GemsPacksController_OnGemsPackCountDownEnd(CurrencyPack gemsPack)
		{
			if(gemsPack == _currencyPack)
			{
				// Reset so the first tick of the next countdown is redrawn.
				_lastTimeLeft10 = 0;

				_purchaseButton.Enabled = true;

				_notifyIcon.gameObject.SetActive(true);
				
				_purchaseButtonText.text = ScriptLocalization.Get("Store.Free");
			}
		}

		private void InAppPurchasesController_OnConnect()
		{
			// One-shot: the handler removes itself, then refreshes the price now that the store
			// has connected.
			_screen.Context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;

			_purchaseButtonText.text = _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice(_currencyPack.ProductId);
		}

		private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
		{
			// One-shot: the handler is removed before the result is checked, and each Purchase
			// call adds it again.
			_screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;

			if(result.IsSuccess)
			{
				// The reward effect starts from the position of the button text.
				_screen.PurchaseCurrencyPack(_currencyPack, _purchaseButtonText.transform.position);
			}
			else
			{
				Debug.Log("Error en transacción");
			}
		}

		public void Setup(StoreScreen screen, CurrencyPack GemsPack)
		{
			_screen = screen;

			_currencyPack = GemsPack;

			_titleTextLocalize.SetTerm(_currencyPack.Term);

			_infoText.text = string.Format("<sprite name=HardCurrency>{0}", _currencyPack.HardCurrencyReward);

			_iconImage.sprite = _currencyPack.Icon;

			if(_currencyPack.IsFree)
			{
				// The free label is a Localize component, so it follows language changes; the
				// countdown handlers later overwrite the text directly.
				Localize purchaseButtonTextLocalize = _purchaseButtonText.gameObject.AddComponent<Localize>();
				purchaseButtonTextLocalize.SetTerm("Store.Free");

				_notifyIcon.gameObject.SetActive(true);
			}
			else
			{
				// The price is shown right away; if the store isn't connected yet, the OnConnect
				// handler refreshes it once.
				_purchaseButtonText.text = _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice(_currencyPack.ProductId);

				if(!_screen.Context.InAppPurchasesModule.Controller.IsConnected)
				{
					_screen.Context.InAppPurchasesModule.Controller.OnConnect += InAppPurchasesController_OnConnect;
				}
			}

			if(_currencyPack.Tag != CurrencyPack.ETag.None)
			{
				_tagPanel.gameObject.SetActive(true);
				// The tag key is the enum value's name under the "GemsPack.Tag." prefix.
				_tagText.text = ScriptLocalization.Get(string.Format("GemsPack.Tag.{0}", _currencyPack.Tag));
			}

			_screen.Context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd += GemsPacksController_OnGemsPackCountDownEnd;
		}

		public void Purchase()
		{
			GameAudioController.Instance.PlayGenericButtonSound();

			if(_currencyPack.IsFree)
			{
				// The button and the notify icon are turned off before the reward is granted,
				// which blocks a second claim.
				_purchaseButton.Enabled = false;

				_notifyIcon.gameObject.SetActive(false);

				// The reward effect starts at the world point under the current touch, converted
				// through the drag camera.
				_screen.PurchaseCurrencyPack(_currencyPack, _screen.Context.CameraDrag.Camera.ScreenToWorldPoint(PointerInputController.Instance.TouchPosition));

				_screen.Context.HardCurrencyPacksModule.FreeController.FreeCurrencyPackClaim(_currencyPack);
			}
			else
			{
				if(OnInteract != null)
				{
					OnInteract(_currencyPack);
				}

				// The handler is subscribed before PurchaseProduct so that a result raised during
				// that call is not missed.
				_screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd += InAppPurchaseController_OnInAppPurchaseEnd;

				_screen.Context.InAppPurchasesModule.Controller.PurchaseProduct(_currencyPack.ProductId);
			}
		}
	}
}
