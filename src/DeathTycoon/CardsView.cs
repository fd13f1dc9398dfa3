/*
 * Entry point for the deck screen, which is loaded from Resources on demand and destroyed on hide.
 * The Screen property instantiates CardsScreen under _screenContainer, runs its Setup, and
 * attaches the stored OnShow/OnHide handlers. Show registers the screen with ViewManager only when
 * it actually became visible. CardsScreen.Hide calls HideStart and then HideEnd; HideEnd destroys
 * the screen and drops the cached card prefabs, so the next access loads everything again.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CardsView : BetterBehaviour
    {
        [SerializeField, BoxGroup("Modules Dependencies")] private CardsModule _cardsModule;
        [SerializeField, BoxGroup("Modules Dependencies")] private PrestigeLocationsModule _prestigeLocationsModule;

        [SerializeField, BoxGroup("Views Dependencies")] private CardInfoView _cardInfoView;

        [SerializeField, BoxGroup("UI")] private RectTransform _screenContainer;
        private static CardPanel _cardPanelPrefab;
        private static CardPanel _legendaryCardPanelPrefab;

        private event Action _onShow;
        private event Action _onHide;
        public event Action OnShow
        {
            // Handlers are kept in _onShow/_onHide as well as on a live screen, so subscribers
            // added before the screen exists, or after it was destroyed, are attached when Screen
            // next creates it. Removal mirrors this.
            add { _onShow += value; if (_screen != null) { _screen.OnShow += value; } }
            remove { _onShow -= value; if (_screen != null) { _screen.OnShow -= value; } }
        }
        public event Action OnHide
        {
            add { _onHide += value; if (_screen != null) { _screen.OnHide += value; } }
            remove { _onHide -= value; if (_screen != null) { _screen.OnHide -= value; } }
        }
        public event Action OnEnableChange;

        private CardsScreen _screen;
        private bool _enabled;

        public CardsModule CardsModule => _cardsModule;
        public PrestigeLocationsModule PrestigeLocationsModule => _prestigeLocationsModule;

        /// <summary>
        /// Lazy uses Resources.Load to load it one time
        /// is unloaded when the cards screen is closed
        /// </summary>
        public static CardPanel CardPanelPrefab
        {
            get
            {
                // Uses Unity's null check; after UnloadCardsPanelsPrefabs clears the field, the
                // next read loads the prefab again.
                if (_cardPanelPrefab == null)
                {
                    _cardPanelPrefab = Resources.Load<CardPanel>("CardPanel");
                }

                return _cardPanelPrefab;
            }
        }
        /// <summary>
        /// Lazy uses Resources.Load to load it one time
        /// is unloaded when the cards screen is closed
        /// </summary>
        public static CardPanel LegendaryCardPanelPrefab
        {
            get
            {
                if (_legendaryCardPanelPrefab == null)
                {
                    _legendaryCardPanelPrefab = Resources.Load<CardPanel>("legendaryCardPanel");
                }

                return _legendaryCardPanelPrefab;
            }
        }
        public CardInfoView CardInfoView => _cardInfoView;
        /// <summary>
        /// Lazy loading of the view, loads the screen only when it's needed
        /// </summary>
        public CardsScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    var screenPrefab = Resources.Load<CardsScreen>("CardsScreen");
                    _screen = Instantiate(screenPrefab, _screenContainer);

                    _screen.Setup(this);

                    // Attaches the handlers stored so far to the new instance; later subscriptions
                    // reach it through the event accessors.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }
        public bool Enabled
        {
            get => _enabled;
            set
            {
                // OnEnableChange fires only on an actual change of value, never when the same
                // value is set again.
                if (value != _enabled)
                {
                    _enabled = value;
                    if (OnEnableChange != null)
                    {
                        OnEnableChange();
                    }
                }
            }
        }
        /// <summary>
        /// Reports false when the screen has never been loaded or was destroyed, without forcing it
        /// to load.
        /// </summary>
        public bool IsVisible => _screen != null && _screen.IsVisible;

        /// <summary>
        /// Show the deck screen.
        /// </summary>
        /// <returns>The screen</returns>
        public CardsScreen Show()
        {
            // Reading Screen creates the screen if needed. The screen is returned whether or not
            // this call showed it.
            if (Screen.Show())
            {
                ViewManager.Add(_screen, ViewManager.EScreen.deck);
            }

            return _screen;
        }

        /// <summary>
        /// Removes the deck screen from the view manager.
        /// </summary>
        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            // Clearing the reference makes IsVisible return false and makes the next Screen access
            // instantiate a fresh copy.
            _screen = null;

            UnloadCardsPanelsPrefabs();
        }

        /// <summary>
        /// Free Lazy loaded prefabs.
        /// </summary>
        public static void UnloadCardsPanelsPrefabs()
        {
            // Only drops the static references; both prefabs are loaded again on their next
            // access.
            _cardPanelPrefab = null;
            _legendaryCardPanelPrefab = null;
        }
    }
}
