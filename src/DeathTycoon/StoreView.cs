/*
 * Holds the store's module and view references set in the inspector and owns the store screen's
 * lifetime. The screen is created lazily on first access to Screen from a Resources prefab,
 * parented under the screen container and given this view through Setup. Show adds it to the
 * ViewManager, HideStart removes it, and HideEnd destroys it so the next access builds a fresh
 * one. Show and hide listeners are stored here as well as on the live screen, so they are
 * reattached whenever the screen is rebuilt. Enabled broadcasts changes through OnEnableChange,
 * which the store panels use to toggle their purchase buttons.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Store view controller.
    /// </summary>
    public class StoreView : BetterBehaviour
    {
        /// <summary>
        /// Module and view references are assigned in the inspector and exposed read-only through
        /// the properties below for the screen and its panels.
        /// </summary>
        [SerializeField] [BoxGroup("Module Dependencies")]
        private CurrencyPacksModule _hardCurrencyPacksModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private CardsPacksModule _cardsPacksModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private TemporaryBoostModule _temporaryBoostModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private TimeJumpsModule _timeJumpsModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private InAppPurchasesModule _inAppPurchasesModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private DealsModule _dealsModule;

        [SerializeField] [BoxGroup("Module Dependencies")]
        private PiggyBankModule _piggyBankModule;

        [SerializeField] [BoxGroup("Views Dependencies")]
        private ConfirmPurchaseView _confirmPurchaseView;

        [SerializeField] [BoxGroup("Views Dependencies")]
        private CardsPackConfirmPurchaseView _cardsPackConfirmPurchaseView;

        [SerializeField] [BoxGroup("Views Dependencies")]
        private OpenCardsPacksView _openCardsPacksView;

        [SerializeField] [BoxGroup("Views Dependencies")]
        private NoHardCurrencyView _noHardCurrencyView;

        [SerializeField] [BoxGroup("Views Dependencies")]
        private EconomyView _economyView;

        /// <summary>
        /// Parent under which the lazily created store screen is instantiated.
        /// </summary>
        [SerializeField] [BoxGroup("UI")]
        private RectTransform _screenContainer;

        /// <summary>
        /// Exposed to panels, which use its camera to place reward effects at the touch point.
        /// </summary>
        [SerializeField] [BoxGroup("UI")]
        private VerticalDraggableCamera _cameraDrag;

        /// <summary>
        /// Cached localized time suffixes shared by every instance; each is loaded on first use by
        /// its static property.
        /// </summary>
        private static string _secondsString;

        private static string _minutesString;

        private static string _hoursString;

        private static string _daysString;

        /// <summary>
        /// Current screen instance; null until first accessed through Screen and again after
        /// HideEnd.
        /// </summary>
        private StoreScreen _screen;

        private bool _enabled = true;

        private bool _cardsPacksEnabled = true;

        /// <summary>
        /// Gets the store screen, creating it when needed.
        /// </summary>
        public StoreScreen Screen
        {
            get
            {
                // Rebuilds when no instance exists, including after HideEnd cleared the field;
                // Unity's overloaded equality also treats a destroyed screen as null here.
                if (_screen == null)
                {
                    StoreScreen prefab = Resources.Load<StoreScreen>("StoreScreen");
                    _screen = Instantiate(prefab, _screenContainer);
                    _screen.Setup(this);
                    // Listeners registered through OnShow and OnHide before the screen existed are
                    // attached here from the stored events.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        /// <summary>
        /// Get the hard currency packs module.
        /// </summary>
        public CurrencyPacksModule HardCurrencyPacksModule
        {
            get
            {
#pragma warning disable CS0618 // Type or member is obsolete
                return _hardCurrencyPacksModule;
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        public CardsPacksModule CardsPacksModule
        {
            get
            {
                return _cardsPacksModule;
            }
        }

        /// <summary>
        /// Get the temporary boost module.
        /// </summary>
        public TemporaryBoostModule TemporaryBoostModule
        {
            get
            {
                return _temporaryBoostModule;
            }
        }

        public DealsModule DealsModule
        {
            get
            {
                return _dealsModule;
            }
        }

        /// <summary>
        /// Get the time jumps module.
        /// </summary>
        public TimeJumpsModule TimeJumpsModule
        {
            get
            {
                return _timeJumpsModule;
            }
        }

        public PiggyBankModule PiggyBankModule
        {
            get
            {
                return _piggyBankModule;
            }
        }

        /// <summary>
        /// Get the in-app purchases module.
        /// </summary>
        public InAppPurchasesModule InAppPurchasesModule
        {
            get
            {
                return _inAppPurchasesModule;
            }
        }

        /// <summary>
        /// Get the General confirm purchase view.
        /// </summary>
        public ConfirmPurchaseView ConfirmPurchaseView
        {
            get
            {
                return _confirmPurchaseView;
            }
        }

        public OpenCardsPacksView OpenCardsPacksView
        {
            get
            {
                return _openCardsPacksView;
            }
        }

        public CardsPackConfirmPurchaseView CardsPackConfirmPurchaseView
        {
            get
            {
                return _cardsPackConfirmPurchaseView;
            }
        }

        /// <summary>
        /// Get the No hard currency view.
        /// </summary>
        public NoHardCurrencyView NoHardCurrencyView
        {
            get
            {
                return _noHardCurrencyView;
            }
        }

        /// <summary>
        /// Get the <see cref="EconomyView"/>.
        /// </summary>
        public EconomyView EconomyView
        {
            get
            {
                return _economyView;
            }
        }

        /// <summary>
        /// Gets or sets whether store interactions are enabled.
        /// Raises <see cref="OnEnableChange"/> when the value changes.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                // Setting the same value again raises nothing, so listeners only run on a real
                // change.
                if (value != _enabled)
                {
                    _enabled = value;
                    OnEnableChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Gets the draggable camera.
        /// </summary>
        public VerticalDraggableCamera CameraDrag
        {
            get
            {
                return _cameraDrag;
            }
        }

        /// <summary>
        /// Unlike Enabled, setting this raises no event.
        /// </summary>
        public bool CardsPacksEnabled
        {
            get
            {
                return _cardsPacksEnabled;
            }

            set
            {
                _cardsPacksEnabled = value;
            }
        }

        public static string SecondsString
        {
            get
            {
                // A null or empty cache triggers a lookup, so a term that localizes to an empty
                // string is looked up again on every access.
                if (string.IsNullOrEmpty(_secondsString))
                {
                    _secondsString = I2.Loc.ScriptLocalization.Get("TimeSuffix.Seconds.Large");
                }

                return _secondsString;
            }
        }

        public static string MinutesString
        {
            get
            {
                if (string.IsNullOrEmpty(_minutesString))
                {
                    _minutesString = I2.Loc.ScriptLocalization.Get("TimeSuffix.Minutes.Large");
                }

                return _minutesString;
            }
        }

        public static string HoursString
        {
            get
            {
                if (string.IsNullOrEmpty(_hoursString))
                {
                    _hoursString = I2.Loc.ScriptLocalization.Get("TimeSuffix.Hours.Large");
                }

                return _hoursString;
            }
        }

        public static string DaysString
        {
            get
            {
                if (string.IsNullOrEmpty(_daysString))
                {
                    _daysString = I2.Loc.ScriptLocalization.Get("TimeSuffix.Days.Large");
                }

                return _daysString;
            }
        }

        /// <summary>
        /// Backing stores for OnShow and OnHide listeners, kept so they can be attached to each
        /// newly created screen.
        /// </summary>
        private event Action _onShow;

        private event Action _onHide;

        /// <summary>
        /// Subscribe when the screen is showed.
        /// </summary>
        public event Action OnShow
        {
            // Adds to the stored list and, if a screen already exists, to that screen directly;
            // otherwise the Screen getter attaches it on creation.
            add
            {
                _onShow += value;
                if (_screen != null)
                {
                    _screen.OnShow += value;
                }
            }

            // Removal mirrors add, so a listener is detached from both the stored list and the
            // live screen.
            remove
            {
                _onShow -= value;
                if (_screen != null)
                {
                    _screen.OnShow -= value;
                }
            }
        }

        /// <summary>
        /// Subscribe when the screen is hidden.
        /// </summary>
        public event Action OnHide
        {
            add
            {
                // Same pattern as OnShow, for the screen's hide event.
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

        /// <summary>
        /// Shows the store screen.
        /// </summary>
        /// <returns>Returns the instance of the screen.</returns>
        public StoreScreen Show()
        {
            // Opens on the default tab by passing false.
            return Show(false);
        }

        /// <summary>
        /// Shows the store screen, optionally on the premium tab.
        /// </summary>
        /// <returns>Returns the instance of the screen.</returns>
        public StoreScreen Show(bool premiumTab)
        {
            // Accessing Screen creates the instance if needed; it is added to the ViewManager only
            // when the screen's own Show returns true, and the instance is returned either way.
            if (Screen.Show(premiumTab))
            {
                ViewManager.Add(_screen);
            }

            return _screen;
        }

        /// <summary>
        /// Removes the screen from the view manager.
        /// </summary>
        public void HideStart()
        {
            // Only unregisters from the ViewManager; the screen object stays until HideEnd is
            // called, so both calls are needed to fully close the store.
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Destroys the screen.
        /// </summary>
        public void HideEnd()
        {
            // Expects a screen to exist, so call it only after Show; clearing the field makes the
            // next Screen access build a new instance from the prefab.
            Destroy(_screen.gameObject);
            _screen = null;
        }
    }
}
