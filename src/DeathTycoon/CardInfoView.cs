/*
 * Owns the card info screen's lifetime. The Screen getter loads and instantiates the screen from
 * Resources on demand, and Show registers it with ViewManager only when it actually opens.
 * HideStart and HideEnd, called back by the screen, unregister it and then destroy it. OnShow and
 * OnHide subscribers are kept here, so they can be reattached to each newly created screen. The
 * purchase currency view is resolved from the economy once the cards module has initialized.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class CardInfoView : BetterBehaviour
	{
		[SerializeField]
		[BoxGroup("Modules Dependencies", true, false, 0)]
		private CardsModule _cardsModule;

		[SerializeField]
		[BoxGroup("Views Dependencies", true, false, 0)]
		private CurrencyView _purchaseCurrencyView;

		[SerializeField]
		[BoxGroup("Views Dependencies", true, false, 0)]
		private NoHardCurrencyView _noHardCurrencyView;

		[SerializeField]
		[BoxGroup("Views Dependencies", true, false, 0)]
		private EconomyView _economy;

		private CardInfoScreen _screen;

		/// <summary>
		/// Loads the screen from Resources only when none exists, and attaches the stored handlers
		/// to it then.
		/// </summary>
		public CardInfoScreen Screen
		{
			get
			{
				if (_screen == null)
				{
					CardInfoScreen original = Resources.Load<CardInfoScreen>("CardInfoScreen");
					_screen = UnityEngine.Object.Instantiate(original, base.Transform);
					_screen.Setup(this);
					_screen.OnShow += this._onShow;
					_screen.OnHide += this._onHide;
				}
				return _screen;
			}
		}

		public CurrencyView PurchaseCurrencyView => _purchaseCurrencyView;

		public NoHardCurrencyView NoHardCurrencyView => _noHardCurrencyView;

		private event Action _onShow;

		private event Action _onHide;

		/// <summary>
		/// Adds the handler to the stored event and to any live screen; a screen created later
		/// receives it through the Screen getter.
		/// </summary>
		public event Action OnShow
		{
			add
			{
				_onShow += value;
				if (_screen != null)
				{
					_screen.OnShow += value;
				}
			}
			remove
			{
				_onShow -= value;
				if (_screen != null)
				{
					_screen.OnShow -= value;
				}
			}
		}

		public event Action OnHide
		{
			add
			{
				_onHide += value;
				if (_screen != null)
				{
					_screen.OnHide += value;
				}
			}
			remove
			{
				_onHide -= value;
				if (_screen != null)
				{
					_screen.OnHide -= value;
				}
			}
		}

		private void Start()
		{
			// If the module is not ready yet, the currency view is looked up in the initialize
			// callback, which unsubscribes itself so it runs once.
			if (_cardsModule.IsInitialized)
			{
				_purchaseCurrencyView = _economy.GetCurrencyView(_cardsModule.PurchaseCurrency);
			}
			else
			{
				_cardsModule.OnInitialize += PrestigeModule_OnInitialize;
			}
		}

		private void PrestigeModule_OnInitialize()
		{
			_cardsModule.OnInitialize -= PrestigeModule_OnInitialize;
			_purchaseCurrencyView = _economy.GetCurrencyView(_cardsModule.PurchaseCurrency);
		}

		public CardInfoScreen Show(Card card)
		{
			if (Screen.Show(card))
			{
				// Added only when Show returns true, so calling Show on an already visible screen
				// does not add it twice.
				ViewManager.Add(_screen);
			}
			return _screen;
		}

		public void HideStart()
		{
			_cardsModule.Persistence.Clear();
			ViewManager.Remove(_screen);
		}

		public void HideEnd()
		{
			// The next Screen access builds a fresh instance and reattaches the stored handlers.
			UnityEngine.Object.Destroy(_screen.gameObject);
			_screen = null;
		}
	}
}
