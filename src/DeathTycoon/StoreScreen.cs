/*
 * Drives the store screen: it builds the items and premium tabs from the StoreView modules, slides
 * between the two tabs, and passes purchases on to static events or to the currency modules. Setup
 * stores the StoreView and starts DoSetup, which runs each panel-building coroutine in turn and
 * waits for it, creating one panel per frame inside the loops. The StoreView's enable flag is
 * mirrored into Enabled, which blocks tab switching and scrolling while it is off. Show and Hide
 * toggle visibility with a delayed slide-in of the character panel, and Hide also stops any setup
 * still running.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using com.RalleVel.GameFramework;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class StoreScreen : ScreenBehaviour
	{
		#region Static Events

		/// <summary>
		/// Raised by TimeJumpPurchase and TemporaryBoostPurchase with the chosen item; the screen
		/// itself does not apply the purchase.
		/// </summary>
		public static event Action<TimeJump> OnTimeJumpPurchase = null;
		public static event Action<TemporaryBoost> OnTimeBoostPurchase = null;

		#endregion



		#region Events

		/// <summary>
		/// Raised only when Show or Hide actually changes visibility.
		/// </summary>
		public override event Action OnShow = null;
		public override event Action OnHide = null;

		#endregion



		#region Serialize Fields

		[SerializeField, BoxGroup("Store")] private RectTransform _storePanel = null;
		[SerializeField, BoxGroup("Store")] private RectTransform _characterPanel = null;
		[SerializeField, BoxGroup("Store")] private Button _itemsButton = null;
		[SerializeField, BoxGroup("Store")] private Image _itemsButtonStroke = null;
		[SerializeField, BoxGroup("Store")] private Button _gemsButton = null;
		[SerializeField, BoxGroup("Store")] private Image _gemsButtonStroke = null;
		[SerializeField, BoxGroup("Store")] private RectTransform _storeTabs = null;

		[SerializeField, BoxGroup("Items")] private RectTransform _itemsTab = null;
		[SerializeField, BoxGroup("Items")] private ScrollRect _itemsScrollRect = null;
		[SerializeField, BoxGroup("Items")] private RectTransform _cardsPacksTitle = null;
		[SerializeField, BoxGroup("Items")] private RectTransform _cardsPacksContainer = null;
		/// <summary>
		/// Fixed scene panels, paired by index with the store manager's card packs in
		/// InitializeCardsPacks.
		/// </summary>
		[SerializeField, BoxGroup("Items")] private CardsPackPanel[] _cardsPackPanels = null;
		[SerializeField, BoxGroup("Items")] private RectTransform _timeJumpsContainer = null;
		[SerializeField, BoxGroup("Items")] private TimeJumpPanel _timeJumpPanelPrefab = null;
		[SerializeField, BoxGroup("Items")] private RectTransform _timeBoostsContainer = null;
		[SerializeField, BoxGroup("Items")] private TemporaryBoostPanel _temporaryBoostPanelPrefab = null;

		[SerializeField, BoxGroup("Premium")] private RectTransform _premiumTab = null;
		[SerializeField, BoxGroup("Premium")] private ScrollRect _premiumScrollRect = null;
		[SerializeField, BoxGroup("Premium")] private RectTransform _dealContainer = null;
		[SerializeField, BoxGroup("Premium")] private PiggyBankPanel _piggyBankPanel = null;
		[SerializeField, BoxGroup("Premium")] private RectTransform _gemsPackContainer = null;
		[SerializeField, BoxGroup("Premium")] private CurrencyPackPanel _gemsPackPanelPrefab = null;
		[SerializeField, BoxGroup("Premium")] private Image _premiumNotifyIcon = null;

		#endregion



		#region Private Fields

		/// <summary>
		/// Assigned by Setup; nearly every method dereferences it, so those methods must not run
		/// before Setup.
		/// </summary>
		private StoreView _context = null;
		/// <summary>
		/// Guards Show and Hide, so repeated calls do nothing and Show returns false.
		/// </summary>
		private bool _isVisible = false;
		/// <summary>
		/// The running tab slide, killed before any new slide starts so two tweens never move the
		/// tabs at once.
		/// </summary>
		private Tweener _tabsTweener = null;
		/// <summary>
		/// Filled by InitializeTimeJumps with one entry per time jump.
		/// </summary>
		private TimeJumpPanel[] _timeJumpPanels = null;
		/// <summary>
		/// Both handles are kept so Hide can stop the outer setup coroutine and whichever step it
		/// is waiting on.
		/// </summary>
		private CoroutineHandle _setupCoroutine = new CoroutineHandle();
		private CoroutineHandle _setupSubCoroutine = new CoroutineHandle();

		#endregion



		#region Properties

		public StoreView Context => _context;

		#endregion



		#region Fields

		/// <summary>
		/// Mirrors the StoreView's enable flag; the tab methods check the field directly.
		/// </summary>
		private bool _enabled = true;

		#endregion



		#region Properties

		private bool Enabled
		{
			get { return _enabled; }
			// Writes through only on a real change, so setting the same value twice leaves the
			// scroll rects untouched.
			set
			{
				if (value != _enabled)
				{
					_enabled = value;
					_itemsScrollRect.enabled = _enabled;
					_premiumScrollRect.enabled = _enabled;
				}
			}
		}

		#endregion



		#region MonoBehaviour Methods

		/// <summary>
		/// Each unsubscription is guarded by null checks on the context and its modules.
		/// </summary>
		private void OnDestroy()
		{
			if (_context != null && _context.DealsModule != null)
			{
				_context.DealsModule.Controller.OnCurrentDealChange -= DealsController_OnCurrentDealChange;
			}

			if (_context != null && _context.HardCurrencyPacksModule != null)
			{
				_context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownBegin -=
					GemsPacksController_OnGemsPackCountDownChange;
				_context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd -=
					GemsPacksController_OnGemsPackCountDownChange;
			}

			if (_context != null)
			{
				_context.OnEnableChange -= Context_OnEnableChange;
			}
		}

		#endregion



		#region Methods

		/// <summary>
		/// The premium icon follows the same free-pack availability flag that StoreNotification
		/// uses.
		/// </summary>
		private void SetNotifyIcons()
		{
			var showIconFlag = _context.HardCurrencyPacksModule.FreeController.FreeCurrencyPacksAvailable;
			_premiumNotifyIcon.gameObject.SetActive(showIconFlag);
		}

		private IEnumerator<float> InitializeCardsPacks()
		{
			// With card packs on, each scene panel gets a controller for the pack at the same
			// index. With them off, the title and container are destroyed rather than hidden.
			if (_context.CardsPacksEnabled == true)
			{
				for (int index = 0; index < _cardsPackPanels.Length; index++)
				{
					_cardsPackPanels[index].Setup(this, new CardsPackController(_context.CardsPacksModule.StoreManager.CardsPacks[index], _context.CardsPacksModule));
				}
			}
			else
			{
				Destroy(_cardsPacksTitle.gameObject);
				Destroy(_cardsPacksContainer.gameObject);
			}

			// A single yield makes this step finish after one frame.
			yield return 0;
		}

		private IEnumerator<float> InitializeTimeJumps()
		{
			// Panels stack downward with a 30 unit gap. With a prefab 120 high, height is 150, the
			// panels sit at y -30, -180 and -330, and the container grows to 210, 360 and 510,
			// leaving 30 units below the last panel.
			_timeJumpPanels = new TimeJumpPanel[_context.TimeJumpsModule.StoreManager.TimeJumps.Length];
			Vector3 position = new Vector3(0, -30, 0);
			float height = _timeJumpPanelPrefab.GetComponent<RectTransform>().sizeDelta.y + 30;

			for (int timeJumpIndex = 0; timeJumpIndex < _context.TimeJumpsModule.StoreManager.TimeJumps.Length; timeJumpIndex++)
			{
				TimeJumpPanel timeJumpPanel = Instantiate(_timeJumpPanelPrefab, position, Quaternion.identity, _timeJumpsContainer);
				timeJumpPanel.Setup(this, _context.TimeJumpsModule.StoreManager.TimeJumps[timeJumpIndex]);
				position.y -= height;
				_timeJumpPanels[timeJumpIndex] = timeJumpPanel;
				// Resizing after each panel keeps the container's height matched to the panels
				// created so far, since the loop yields between them.
				_timeJumpsContainer.sizeDelta = new Vector2(_timeJumpsContainer.sizeDelta.x, -position.y + 30);
				// Creates one panel per frame.
				yield return 0;
			}
		}

		/// <summary>
		/// Uses the same stacking as InitializeTimeJumps, but these panels are not kept in a field.
		/// </summary>
		private IEnumerator<float> InitializeTemporaryBoosts()
		{
			Vector3 position = new Vector3(0, -30, 0);
			float height = _temporaryBoostPanelPrefab.GetComponent<RectTransform>().sizeDelta.y + 30;

			for (int timeBoostIndex = 0; timeBoostIndex < _context.TemporaryBoostModule.StoreManager.TemporaryBoosts.Length; timeBoostIndex++)
			{
				TemporaryBoostPanel temporaryBoostPanel = Instantiate(_temporaryBoostPanelPrefab, position, Quaternion.identity, _timeBoostsContainer);
				temporaryBoostPanel.Setup(this, _context.TemporaryBoostModule.StoreManager.TemporaryBoosts[timeBoostIndex]);
				position.y -= height;
				_timeBoostsContainer.sizeDelta = new Vector2(_timeBoostsContainer.sizeDelta.x, -position.y + 30);
				yield return 0;
			}
		}

		private IEnumerator<float> InitializeDeal()
		{
			// The container takes the deal prefab's size before the panel is created in it and the
			// container is shown.
			_dealContainer.sizeDelta = _context.DealsModule.Controller.CurrentDeal.DealPanelPrefab.RectTransform.sizeDelta;
			DealPanel dealPanel = Instantiate(_context.DealsModule.Controller.CurrentDeal.DealPanelPrefab, _dealContainer);
			dealPanel.Setup(this, _context.DealsModule.Controller.CurrentDeal);
			_dealContainer.gameObject.SetActive(true);

			yield return 0;
		}

		/// <summary>
		/// Uses the same stacking again. Only after every pack panel exists does it set the notify
		/// icon and listen for countdown changes, which OnDestroy later removes.
		/// </summary>
		private IEnumerator<float> InitializeGemsPacks()
		{
			Vector3 position = new Vector3(0, -30, 0);
			float height = _gemsPackPanelPrefab.GetComponent<RectTransform>().sizeDelta.y + 30;

			for (int gemsPackIndex = 0; gemsPackIndex < _context.HardCurrencyPacksModule.StoreManager.CurrencyPacks.Length; gemsPackIndex++)
			{
				CurrencyPackPanel gemsPackPanel = Instantiate(_gemsPackPanelPrefab, position, Quaternion.identity, _gemsPackContainer);
				gemsPackPanel.Setup(this, _context.HardCurrencyPacksModule.StoreManager.CurrencyPacks[gemsPackIndex]);
				position.y -= height;
				_gemsPackContainer.sizeDelta = new Vector2(_gemsPackContainer.sizeDelta.x, -position.y + 30);
				yield return 0;
			}

			SetNotifyIcons();
			_context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownBegin +=
				GemsPacksController_OnGemsPackCountDownChange;
			_context.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd +=
				GemsPacksController_OnGemsPackCountDownChange;
		}

		/// <summary>
		/// Steps run strictly one after another because each is awaited through WaitUntilDone, and
		/// the stored handle lets Hide stop the active step. The piggy bank panel receives its
		/// screen first, before any yield.
		/// </summary>
		private IEnumerator<float> DoSetup()
		{
			_piggyBankPanel.Setup(this);

			_setupSubCoroutine = Timing.RunCoroutine(InitializeCardsPacks());
			yield return Timing.WaitUntilDone(_setupSubCoroutine);

			_setupSubCoroutine = Timing.RunCoroutine(InitializeTimeJumps());
			yield return Timing.WaitUntilDone(_setupSubCoroutine);

			_setupSubCoroutine = Timing.RunCoroutine(InitializeTemporaryBoosts());
			yield return Timing.WaitUntilDone(_setupSubCoroutine);

			// Without a current deal, the screen waits for the first deal change instead of
			// building an empty container.
			if (_context.DealsModule.Controller.CurrentDeal != null)
			{
				_setupSubCoroutine = Timing.RunCoroutine(InitializeDeal());
				yield return Timing.WaitUntilDone(_setupSubCoroutine);
			}
			else
			{
				_context.DealsModule.Controller.OnCurrentDealChange += DealsController_OnCurrentDealChange;
			}

			_setupSubCoroutine = Timing.RunCoroutine(InitializeGemsPacks());
			yield return Timing.WaitUntilDone(_setupSubCoroutine);
		}

		/// <summary>
		/// Unsubscribes before building, so this path creates only one deal panel; CancelWith ties
		/// the build to this GameObject.
		/// </summary>
		private void DealsController_OnCurrentDealChange()
		{
			_context.DealsModule.Controller.OnCurrentDealChange -= DealsController_OnCurrentDealChange;
			Timing.RunCoroutine(InitializeDeal().CancelWith(gameObject));
		}

		private void GemsPacksController_OnGemsPackCountDownChange(CurrencyPack gems)
		{
			SetNotifyIcons();
		}

		/// <summary>
		/// Goes through the property, so the scroll rects follow the new flag.
		/// </summary>
		private void Context_OnEnableChange()
		{
			Enabled = _context.Enabled;
		}

		public override bool Show()
		{
			return Show(false);
		}

		/// <summary>
		/// Returns true only on a hidden-to-visible change. The character panel is pushed down by
		/// its own height, then slides back to y 0 after 0.25 s over 0.2 s; the delayed call is
		/// tied to this GameObject. Both scroll views reset to the top, and the chosen tab is shown
		/// without animation.
		/// </summary>
		public bool Show(bool premiumTab)
		{
			if (_isVisible == false)
			{
				_isVisible = true;
				_characterPanel.anchoredPosition = new Vector2(_characterPanel.anchoredPosition.x,
					-_characterPanel.sizeDelta.y);
				_itemsScrollRect.verticalNormalizedPosition = 1f;
				_premiumScrollRect.verticalNormalizedPosition = 1f;
				_storePanel.gameObject.SetActive(true);

				Timing.CallDelayed(0.25f, () =>
				{
					_characterPanel.gameObject.SetActive(true);
					_characterPanel.DOAnchorPosY(0, 0.2f).SetEase(Ease.OutBack);
				}, gameObject);

				if (premiumTab)
				{
					ShowPremiumTab(false);
				}
				else
				{
					ShowItemsTab(false);
				}

				if (OnShow != null)
				{
					OnShow();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// HideStart runs before the panel is deactivated and setup is stopped, HideEnd runs after,
		/// and then OnHide listeners are notified.
		/// </summary>
		public override void Hide()
		{
			if (_isVisible == true)
			{
				_isVisible = false;
				_context.HideStart();
				_storePanel.gameObject.SetActive(false);
				// The current sub-step is killed first and then the outer coroutine, so no further
				// setup step starts; panels already built stay.
				Timing.KillCoroutines(_setupSubCoroutine);
				Timing.KillCoroutines(_setupCoroutine);
				_context.HideEnd();

				if (OnHide != null)
				{
					OnHide();
				}
			}
		}

		public void Setup(StoreView context)
		{
			_context = context;
			// Enabled is applied before subscribing, so the current value takes effect at once.
			Enabled = _context.Enabled;
			_context.OnEnableChange += Context_OnEnableChange;
			// Setup completes over later frames, not when this method returns.
			_setupCoroutine = Timing.RunCoroutine(DoSetup());
		}

		public void ShowItemsTab()
		{
			ShowItemsTab(true);
		}

		/// <summary>
		/// Does nothing while disabled, including the sound and screen change, so a tab chosen by
		/// Show is skipped too. The active tab's button is disabled and its stroke hidden. Both
		/// tabs stay active during the slide, and the premium tab is deactivated only when the
		/// tween completes.
		/// </summary>
		public void ShowItemsTab(bool animate)
		{
            if (_enabled)
            {
                Singleton<GameAudioController>.Instance.PlayTabButtonSound();
                ViewManager.ChangeScreen(ViewManager.EScreen.shop_items);
                _itemsScrollRect.verticalNormalizedPosition = 1f;
                _itemsButton.Enabled = false;
                _gemsButton.Enabled = true;
                _itemsButtonStroke.gameObject.SetActive(false);
                _gemsButtonStroke.gameObject.SetActive(true);
                _itemsTab.gameObject.SetActive(true);

                if (_tabsTweener != null)
                {
                    _tabsTweener.Kill();
                }

                if (animate == true)
                {
                    // Sliding the strip to x 0 brings the items tab into view; the tween clears
                    // its own reference when it completes.
                    _tabsTweener = _storeTabs.DOAnchorPosX(0, 0.2f).OnComplete(() =>
                    {
                        _premiumTab.gameObject.SetActive(false);
                        _tabsTweener = null;
                    });
                }
                else
                {
                    _tabsTweener = null;
                    _premiumTab.gameObject.SetActive(false);
                    _storeTabs.anchoredPosition = new Vector2(0, _storeTabs.anchoredPosition.y);
                }
            }
		}

		public void ShowPremiumTab()
		{
			ShowPremiumTab(true);
		}

		/// <summary>
		/// Mirrors ShowItemsTab: the strip moves to x -1440, and the items tab turns off after the
		/// slide, or at once when not animated.
		/// </summary>
		public void ShowPremiumTab(bool animate)
		{
            if (_enabled)
            {
                Singleton<GameAudioController>.Instance.PlayTabButtonSound();
                ViewManager.ChangeScreen(ViewManager.EScreen.shop_gems);
                _premiumScrollRect.verticalNormalizedPosition = 1f;
                _gemsButton.Enabled = false;
                _itemsButton.Enabled = true;
                _gemsButtonStroke.gameObject.SetActive(false);
                _itemsButtonStroke.gameObject.SetActive(true);
                _premiumTab.gameObject.SetActive(true);

                if (_tabsTweener != null)
                {
                    _tabsTweener.Kill();
                }

                if (animate == true)
                {
                    _tabsTweener = _storeTabs.DOAnchorPosX(-1440, 0.2f).OnComplete(() =>
                    {
                        _itemsTab.gameObject.SetActive(false);
                        _tabsTweener = null;
                    });
                }
                else
                {
                    _tabsTweener = null;
                    _itemsTab.gameObject.SetActive(false);
                    _storeTabs.anchoredPosition = new Vector2(-1440, _storeTabs.anchoredPosition.y);
                }
            }
		}

		/// <summary>
		/// Only relays the choice; with no listeners nothing happens.
		/// </summary>
		public void TimeJumpPurchase(TimeJump timeJump)
		{
			if (OnTimeJumpPurchase != null)
			{
				OnTimeJumpPurchase(timeJump);
			}
		}

		public void TemporaryBoostPurchase(TemporaryBoost temporaryBoost)
		{
			if (OnTimeBoostPurchase != null)
			{
				OnTimeBoostPurchase(temporaryBoost);
			}
		}

		/// <summary>
		/// Adds the pack's reward to the module's reward currency and plays the burst from the
		/// given position; no store transaction is made here.
		/// </summary>
		public void PurchaseCurrencyPack(CurrencyPack currencyPack, Vector3 originPosition)
		{
			_context.HardCurrencyPacksModule.RewardCurrency.Add(currencyPack.HardCurrencyReward);
			_context.EconomyView.HardCurrencyExplossion(currencyPack.HardCurrencyReward, originPosition);
		}

		/// <summary>
		/// Shrinks the container to size (1, 0) over 0.5 s and then deactivates it; the deal panel
		/// inside is not destroyed.
		/// </summary>
		public void HideDeal()
		{
			_dealContainer.DOSizeDelta(Vector2.right, 0.5f).OnComplete(() =>
			{
				_dealContainer.gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// An index at or past the end returns null instead of throwing.
		/// </summary>
		public CardsPackPanel GetCardPanel(int index)
		{
			if (index >= _cardsPackPanels.Length)
			{
				return null;
			}

			return _cardsPackPanels[index];
		}

		#endregion
	}
}
