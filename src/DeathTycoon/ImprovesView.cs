/*
 * Tracks which improvements of the current progression the player can afford and publishes that
 * through properties and change events for an improvements screen. Start waits until the improve
 * module is initialized. Init then looks up the view for the module's purchase currency and
 * subscribes to it, so each currency change, and each change of Enabled, reruns
 * SetImproveAllValues. That method recomputes CanPurchase, the global index of the furthest
 * affordable improvement and the in-order purchase-all cost, raising each event only when its
 * value changes. Screen builds the screen on first use, Show registers it with ViewManager, and
 * HideStart followed by HideEnd tears it down.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Generators.Improves;

using Debug = UnityEngine.Debug;

#endregion //Namespaces

namespace com.RalleVel.DeathTycoon
{
	public class ImprovesView : BetterBehaviour 
	{
		#region Inspector Variables
		[SerializeField, BoxGroup("Modules Dependencies")]
		private ImproveGeneratorsModule _improveGeneratorsModule = null;
		[SerializeField, BoxGroup("Views Dependencies")]
		private GeneratorsView _generatorsView = null;
		[SerializeField, BoxGroup("Views Dependencies")]
		private EconomyView _economyView = null;
		[SerializeField, BoxGroup("UI")]
		private RectTransform _screenContainer = null;
		#endregion //Inspector Variables

		#region Member Variables
		/// <summary>
		/// View for the module's purchase currency; null until Init runs, and OnDestroy only
		/// unsubscribes when it was set.
		/// </summary>
		private CurrencyView _purchaseCurrencyView = null;
		private ImprovesScreen _screen = null;
		/// <summary>
		/// Whether the first improvement of the current progression is affordable; written through
		/// CanPurchase so that OnCanPurchaseChange fires only on a real change.
		/// </summary>
		private bool _canPurchase = false;
		private bool _enabled = true;

		/// <summary>
		/// Only raised, never lowered, in HideStart, to the last affordable index at that moment;
		/// stays -1 until a hide happens with something affordable.
		/// </summary>
		private int _newImproveGlobalIndex = -1;
		/// <summary>
		/// Global index of the furthest affordable improvement, or -1 when the first improvement is
		/// not affordable.
		/// </summary>
		private int _lastAffordableImproveGlobalIndex = -1;
		/// <summary>
		/// The purchase price to buy all improves in order, stops at at (and including) the last we can purchase
		/// </summary>
		private double _purchaseAllImprovesCost;
		#endregion //Member Variables

		#region Properties
		public ImproveGeneratorsModule ImproveGeneratorsModule
		{
			get { return _improveGeneratorsModule; }
		}

		public GeneratorsView GeneratorsView
		{
			get { return _generatorsView; }
		}

		public CurrencyView PurchaseCurrencyView
		{
			get { return _purchaseCurrencyView; }
		}

		public ImprovesScreen Screen
		{
			get 
			{ 
				// Built on first access: the prefab named ImprovesScreen is loaded from Resources,
				// parented to _screenContainer and given this view, and the handlers collected so
				// far in _onShow and _onHide are attached. After HideEnd clears _screen, the next
				// access builds a new one.
				if (_screen == null)
				{
					ImprovesScreen improvesScreenPrefab = Resources.Load<ImprovesScreen>("ImprovesScreen");
					_screen = Instantiate<ImprovesScreen>(improvesScreenPrefab, _screenContainer);
					_screen.Setup(this);
					_screen.OnShow += _onShow;
					_screen.OnHide += _onHide;
				}

				return _screen;
			}
		}

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (value != _enabled)
				{
					_enabled = value;
					// Values are recomputed right after the flag changes; while disabled,
					// SetImproveAllValues returns at once, so the stored values stay as they were
					// until the view is enabled again.
					SetImproveAllValues();
					if (OnEnableChange != null)
					{
						OnEnableChange();
					}
				}
			}
		}

		public bool CanPurchase
		{
			get { return _canPurchase; }
			private set
			{
				if (value != _canPurchase)
				{
					_canPurchase = value;
					if (OnCanPurchaseChange != null)
					{
						OnCanPurchaseChange();
					}
				}
			}
		}

		public int LastAffordableImproveGlobalIndex
		{
			get { return _lastAffordableImproveGlobalIndex; }
		}

		public double PurchaseAllImprovesCost
		{
			get { return _purchaseAllImprovesCost; }
		}

		public int NewImproveGlobalIndex
		{
			get { return _newImproveGlobalIndex; }
		}

		/// <summary>
		/// Is any improvement recipe visible ?
		/// </summary>
		public bool IsVisible
		{
			get { return _screen != null && _screen.IsVisible; }
		}
		#endregion //Properties

		#region Events
		private event Action _onShow;
		private event Action _onHide;

		public event Action OnShow
		{
			add
			{
				_onShow += value;
				// Handlers are kept in _onShow so that a screen created later gets them, and they
				// are also forwarded to a screen that already exists.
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

		public event Action OnEnableChange;
		public event Action OnCanPurchaseChange;
		public event Action OnLastAffordableImproveChange;
		public event Action OnPurchaseAllImprovesCostChange;
		#endregion //Events

		#region Monobehaviour Methods
		private void OnDestroy()
		{
			if (_purchaseCurrencyView != null)
			{
				_purchaseCurrencyView.OnCurrencyChange -= PurchaseCurrencyView_OnCurrencyChange;
			}
		}
		#endregion //Monobehaviour Methods

		#region Methods
		private void Start()
		{
			// If the module is not ready yet, Init is deferred to the module's OnInitialize event.
			if (_improveGeneratorsModule.IsInitialized)
			{
				Init();
			}
			else
			{
				_improveGeneratorsModule.OnInitialize += ImproveGeneratorsModule_OnInitialize;
			}
		}

		private void Init()
		{
			_purchaseCurrencyView = _economyView.GetCurrencyView(_improveGeneratorsModule.PurchaseCurrency);
			_purchaseCurrencyView.OnCurrencyChange += PurchaseCurrencyView_OnCurrencyChange;
		}

		/// <summary>
		/// Requires that Init has run and that CurrentImprovements has at least one entry, because
		/// index 0 is read unconditionally. The furthest affordable index moves to any later entry
		/// whose own price can be spent, while the purchase-all cost grows only as long as the
		/// running total stays affordable. Example with a balance of 40 and costs 10, 35, 20: 10 is
		/// affordable; 35 is too, so the index moves to entry 1, but 45 is not, so accumulation
		/// stops; 20 moves the index to entry 2. Result: the index of entry 2 and a cost of 10.
		/// </summary>
		private void SetImproveAllValues()
		{
			if (!_enabled)
			{
				return;
			}

			double firstImprovementCost = _improveGeneratorsModule.Progression.CurrentImprovements[0].PurchaseCost;
			CanPurchase = _purchaseCurrencyView.CanSpend(firstImprovementCost);

			if (_canPurchase)
			{
				double accumulatedCost = firstImprovementCost;
				int lastAffordableImproveGlobalIndex = _improveGeneratorsModule.Progression.CurrentImprovements[0].GlobalIndex;
				// Once one improvement breaks the running total, accumulation stays off for the
				// rest of the loop, even if cheaper entries follow.
				bool accumulate = true;
				for (int improvesIndex = 1; improvesIndex < _improveGeneratorsModule.Progression.CurrentImprovements.Length; improvesIndex++)
				{
					if (_purchaseCurrencyView.CanSpend(_improveGeneratorsModule.Progression.CurrentImprovements[improvesIndex].PurchaseCost))
					{
						lastAffordableImproveGlobalIndex = _improveGeneratorsModule.Progression.CurrentImprovements[improvesIndex].GlobalIndex;

						if (accumulate)
						{
							double accumulatedCostTest =
								accumulatedCost + _improveGeneratorsModule.Progression.CurrentImprovements[improvesIndex].PurchaseCost;
							if (_purchaseCurrencyView.CanSpend(accumulatedCostTest))
							{
								accumulatedCost = accumulatedCostTest;
							}
							else
							{
								accumulate = false;
							}
						}
					}
				}

				if (lastAffordableImproveGlobalIndex != _lastAffordableImproveGlobalIndex)
				{
					_lastAffordableImproveGlobalIndex = lastAffordableImproveGlobalIndex;

					if (OnLastAffordableImproveChange != null)
					{
						OnLastAffordableImproveChange();
					}
				}

				if (accumulatedCost != _purchaseAllImprovesCost)
				{
					_purchaseAllImprovesCost = accumulatedCost;

					if (OnPurchaseAllImprovesCostChange != null)
					{
						OnPurchaseAllImprovesCostChange();
					}
				}
			}
			else
			{
				// When nothing is affordable, the index goes back to -1 and the reported cost
				// falls back to the first improvement's price.
				if (_lastAffordableImproveGlobalIndex >= -1)
				{
					_lastAffordableImproveGlobalIndex = -1;

					if (OnLastAffordableImproveChange != null)
					{
						OnLastAffordableImproveChange();
					}
				}

				if (_purchaseAllImprovesCost != firstImprovementCost)
				{
					_purchaseAllImprovesCost = firstImprovementCost;

					if (OnPurchaseAllImprovesCostChange != null)
					{
						OnPurchaseAllImprovesCostChange();
					}
				}
			}
		}
		#endregion //Methods

		#region Event Handlers
		private void ImproveGeneratorsModule_OnInitialize()
		{
			Init();
		}

		private void PurchaseCurrencyView_OnCurrencyChange()
		{
			SetImproveAllValues();
		}
		#endregion //Event Handlers

		#region Controller
		public ImprovesScreen Show()
		{
			// ViewManager registration happens only when the screen's own Show reports true.
			if (Screen.Show())
			{
				ViewManager.Add(_screen, ViewManager.EScreen.recipes);
			}

			return _screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(_screen);

			// The new-improve marker only moves forward: a later hide with fewer affordable items
			// keeps the older, higher value.
			if(_lastAffordableImproveGlobalIndex > _newImproveGlobalIndex)
			{
				_newImproveGlobalIndex = _lastAffordableImproveGlobalIndex;
			}
		}

		public void HideEnd()
		{
			// Meant to follow HideStart; destroying the instance and clearing the field makes the
			// next Show build a fresh screen through the Screen property.
			Destroy(_screen.gameObject);
			_screen = null;
		}
		#endregion //Controller
	}
}
