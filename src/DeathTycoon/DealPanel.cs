/*
 * A store panel for the current limited-time deal. Setup fills in the price and the widgets for
 * each reward the deal holds: hard currency, temporary boost, time jump and the guaranteed card
 * rarities. While the panel is enabled and the deal is running, it is registered with
 * UpdateManager so the countdown text refreshes on every update. A successful in-app purchase ends
 * the deal, disables the button and grants the rewards. If the deal includes a card pack, the
 * pack-opening view is shown and the currency effects wait until it hides; otherwise they play at
 * once. In both cases the screen hides the deal and the panel is destroyed one second later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using MEC;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
	public class DealPanel : BetterBehaviour, IUpdatable
	{
		/// <summary>
		/// Binds one rarity to its quantity and name texts; Set does nothing unless both texts are
		/// assigned.
		/// </summary>
		[Serializable]
		public class RarityInfo
		{
			[SerializeField]
			private CardRarity _rarity;
			[SerializeField]
			private TMP_Text _cardQuantityText;
			[SerializeField]
			private TMP_Text _cardRarityText;

			public void Set(int quantity)
			{
				if(_cardQuantityText != null && _cardRarityText != null)
				{
					// For example, a quantity of 3 shows as "x3", drawn with that rarity's text
					// material.
					_cardQuantityText.text = string.Format("x{0}", quantity);
					_cardQuantityText.fontMaterial = _rarity.TextMaterial;
					_cardRarityText.text = _rarity.Name;
				}
			}
		}

		[SerializeField]
		private RarityInfo _rareInfo;
		[SerializeField]
		private RarityInfo _epicInfo;
		[SerializeField]
		private RarityInfo _legendaryInfo;
		[SerializeField]
		private TMP_Text _hardCurrencyText;
		[SerializeField]
		private Image _timeBoostImage;
		[SerializeField]
		private TMP_Text _timeBoostDescriptionText;
		[SerializeField]
		private Image _timeJumpImage;
		[SerializeField]
		private TMP_Text _timeJumpDescriptionText;
		[SerializeField]
		private TMP_Text _timeInfoText;
		[SerializeField]
		private TMP_Text _priceText;
		[SerializeField]
		private Button _purchaseButton;
		
		private StoreScreen _screen;
		private UpdateNodeInfo _updateNode;
		private Deal _deal;
		/// <summary>
		/// The soft currency returned by the time-jump reward, kept so that
		/// OpenCardsPacksView_OnHide can play its effect later.
		/// </summary>
		private double _timeJumpReward;

		public UpdateNodeInfo UpdateNode
		{
			get
			{
				return _updateNode;
			}
			set
			{
				_updateNode = value;
			}
		}

		public static event Action<Deal> OnInteract;

		private void OnDestroy()
		{
			// The HasInstance check skips the removal when no UpdateManager exists.
			if(Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Remove(this);
			}
		}

		private void OnDisable()
		{
			if(Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Remove(this);
			}
		}

		private void OnEnable()
		{
			SetTimeInfo();

			// The text is set once either way, but per-update refreshes are registered only while
			// the deal has time left.
			if(Time.time < _screen.Context.DealsModule.Controller.CurrentDealEndTime && Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Add(this);
			}
		}

		public void OnUpdate()
		{
			SetTimeInfo();
		}

		private void SetTimeInfo()
		{
			if(Time.time < _screen.Context.DealsModule.Controller.CurrentDealEndTime)
			{
				// Example: an end time of 500 at Time.time 380 gives 120 seconds, formatted as a
				// time.
				_timeInfoText.text = string.Format(ScriptLocalization.Get("Deal.TimeInfo"), BigNumbersHelper.FormatAsTime(_screen.Context.DealsModule.Controller.CurrentDealEndTime - Time.time));
			}
			else
			{
				_timeInfoText.text = ScriptLocalization.Get("Deal.TimeInfo.End");
			}
		}

		private void GetReward()
		{
			if(_deal.CardsPackReward != null)
			{
				// The pack is opened here; the view receives a dictionary with this single
				// controller mapped to the cards it drew.
				CardsPackController controller = new CardsPackController(_deal.CardsPackReward, _screen.Context.CardsPacksModule);

				System.Collections.Generic.Dictionary<CardModel, int> cards = controller.OpenPack();

				System.Collections.Generic.Dictionary<CardsPackController, System.Collections.Generic.Dictionary<CardModel, int>> cardPacksCards = new System.Collections.Generic.Dictionary<CardsPackController, System.Collections.Generic.Dictionary<CardModel, int>>();
				cardPacksCards.Add(controller, cards);

				// The handler is subscribed before Show so the rest of the reward sequence runs
				// once the card view closes.
				_screen.Context.OpenCardsPacksView.OnHide += OpenCardsPacksView_OnHide;

				_screen.Context.OpenCardsPacksView.Show(cardPacksCards);
			}
			if(_deal.CurrencyReward > 0)
			{
				_screen.Context.DealsModule.RewardCurrency.Add(_deal.CurrencyReward);

				// When the deal includes a card pack, the currency effects are deferred to
				// OpenCardsPacksView_OnHide so they play after the cards are revealed.
				if(_deal.CardsPackReward == null)
				{
					_screen.Context.EconomyView.HardCurrencyExplossion(_deal.CurrencyReward, _timeBoostImage.transform.position);
				}
			}
			if(_deal.TimeJumpReward != null)
			{
				_timeJumpReward = _deal.TimeJumpReward.TakeReward(_screen.Context.TimeJumpsModule);

				if(_deal.CardsPackReward == null && _timeJumpReward > 0)
				{
					_screen.Context.EconomyView.SoftCurrencyExplossion(_timeJumpReward, _timeJumpImage.transform.position);
				}
			}
			if(_deal.TemporaryBoostReward != null)
			{
				_screen.Context.TemporaryBoostModule.Controller.AddActiveBoost(_deal.TemporaryBoostReward.Duration);
			}

			// The save runs after all rewards have been applied.
			_screen.Context.EconomyView.EconomyModule.Persistence.SaveAsync();

			// Without a card pack the panel closes here after one second; with one,
			// OpenCardsPacksView_OnHide does it. The delayed call is tied to this panel's
			// GameObject.
			if(_deal.CardsPackReward == null)
			{
				Timing.CallDelayed(1, () => 
				{
					_screen.HideDeal();

					Destroy(gameObject);
				}, gameObject);
			}
		}

		private void DealController_OnCurrentDealEndTimeChange()
		{
			SetTimeInfo();

			if(Time.time >= _screen.Context.DealsModule.Controller.CurrentDealEndTime)
			{
				Singleton<UpdateManager>.Instance.Remove(this);
			}
		}

		private void OpenCardsPacksView_OnHide()
		{
			// One-shot: the handler is removed so that later pack views don't call back into this
			// panel.
			_screen.Context.OpenCardsPacksView.OnHide -= OpenCardsPacksView_OnHide;

			if(_deal.CurrencyReward > 0)
			{
				_screen.Context.EconomyView.HardCurrencyExplossion(_deal.CurrencyReward, _hardCurrencyText.transform.position);
			}
			if(_timeJumpReward > 0)
			{
				_screen.Context.EconomyView.SoftCurrencyExplossion(_timeJumpReward, _timeJumpImage.transform.position);
			}

			Timing.CallDelayed(1, () => 
			{
				Destroy(gameObject);

				_screen.HideDeal();
			}, gameObject);
		}

		private void InAppPurchasesController_OnConnect()
		{
			// One-shot: the handler removes itself, then refreshes the price after the store
			// connects.
			_screen.Context.InAppPurchasesModule.Controller.OnConnect -= InAppPurchasesController_OnConnect;

			_priceText.text = _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice(_deal.ProductId);
		}

		private void InAppPurchaseController_OnInAppPurchaseEnd(InAppPurchaseResult result)
		{
			_screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd -= InAppPurchaseController_OnInAppPurchaseEnd;

			// The deal is ended and the button disabled before the rewards are granted, which
			// blocks a repeat purchase.
			if(result.IsSuccess)
			{
				_screen.Context.DealsModule.Controller.EndCurrentDeal();

				_purchaseButton.Enabled = false;

				GetReward();
			}
			else
			{
				Debug.Log("Error en transacción");
			}
		}

		public void Setup(StoreScreen screen, Deal deal)
		{
			_screen = screen;
			_deal = deal;
			
			// The price is shown now; if the store isn't connected yet, the OnConnect handler
			// refreshes it once.
			_priceText.text = _screen.Context.InAppPurchasesModule.Controller.GetProductLocalizedPrice(_deal.ProductId);

			if(!_screen.Context.InAppPurchasesModule.Controller.IsConnected)
			{
				_screen.Context.InAppPurchasesModule.Controller.OnConnect += InAppPurchasesController_OnConnect;
			}

			// Only the widgets for rewards this deal holds are filled; the rest keep their prefab
			// content.
			if(deal.CurrencyReward > 0)
			{
				_hardCurrencyText.text = BigNumbersHelper.FormatWithSuffix(deal.CurrencyReward);
			}
			if(deal.TemporaryBoostReward != null)
			{
				_timeBoostImage.sprite = deal.TemporaryBoostReward.Icon;
				_timeBoostDescriptionText.text = deal.TimeBoostDescription;
			}
			if(deal.TimeJumpReward != null)
			{
				_timeJumpImage.sprite = deal.TimeJumpReward.Icon;
				_timeJumpDescriptionText.text = deal.TimeJumpDescription;
			}
			if(deal.CardsPackReward != null)
			{
				// A rarity row is set only when the pack guarantees at least one card of that
				// rarity and the row exists.
				if(deal.CardsPackReward.AtLeastContainsRares > 0 && _rareInfo != null)
				{
					_rareInfo.Set(deal.CardsPackReward.AtLeastContainsRares);
				}
				if(deal.CardsPackReward.AtLeastContainsEpics > 0 && _epicInfo != null)
				{
					_epicInfo.Set(deal.CardsPackReward.AtLeastContainsEpics);
				}
				if(deal.CardsPackReward.AtLeastContainsLegendaries > 0 && _legendaryInfo != null)
				{
					_legendaryInfo.Set(deal.CardsPackReward.AtLeastContainsLegendaries);
				}
			}
		}

		public void Purchase()
		{
			GameAudioController.Instance.PlayGenericButtonSound();

			if(OnInteract != null)
			{
				OnInteract(_deal);
			}

			// The result handler is attached before PurchaseProduct so that a result raised during
			// that call is handled.
			_screen.Context.InAppPurchasesModule.Controller.OnInAppPurchaseEnd += InAppPurchaseController_OnInAppPurchaseEnd;

			_screen.Context.InAppPurchasesModule.Controller.PurchaseProduct(_deal.ProductId);
		}
	}
}
