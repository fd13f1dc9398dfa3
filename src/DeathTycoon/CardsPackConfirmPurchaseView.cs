/*
 * Owns the cards pack confirmation screen and builds it on first access to Screen, loading the
 * prefab from Resources and passing it this view as context. Show registers the screen with
 * ViewManager only when it actually becomes visible. While the screen hides, HideStart unregisters
 * it, and HideEnd destroys it and clears the reference so the next access builds a fresh instance.
 * The view also exposes the no-currency view, the pack-opening view and a cached currency view for
 * the module's purchase currency.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UI.Zones;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CardsPackConfirmPurchaseView : BetterBehaviour
    {
        [SerializeField] private NoHardCurrencyView _noHardCurrencyView;
        [SerializeField] private OpenCardsPacksView _openCardsPacksView;
        
        private CardsPackConfirmPurchaseScreen _screen;
        private CurrencyView _purchaseCurrencyView;
        
        public CardsPackConfirmPurchaseScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    var confirmPurchaseScreenPrefab =
                        Resources.Load<CardsPackConfirmPurchaseScreen>("CardsPackConfirmPurchaseScreen");
                    _screen = Instantiate(confirmPurchaseScreenPrefab, Transform);
                    _screen.Setup(this);
                    // Listeners added while no screen existed are held in _onShow and _onHide and
                    // attached to each new instance here.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }
        
        public NoHardCurrencyView NoHardCurrencyView => _noHardCurrencyView;
        public OpenCardsPacksView OpenCardsPacksView => _openCardsPacksView;
        public CurrencyView PurchaseCurrencyView
        {
            get
            {
                // Looked up once from the store's economy view for the module's purchase currency,
                // then reused.
                if (_purchaseCurrencyView == null)
                {
                    _purchaseCurrencyView =
                        _openCardsPacksView.StoreView.EconomyView.GetCurrencyView(_openCardsPacksView.CardsPackModule
                            .PurchaseCurrency);
                }

                return _purchaseCurrencyView;
            }
        }

        private event Action _onShow;
        private event Action _onHide;

        /// <summary>
        /// Each listener is stored for future screens and also added to the current screen if there
        /// is one, so it survives the screen being destroyed and rebuilt.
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
        
        public CardsPackConfirmPurchaseScreen Show(CardsPackController cardsPack)
        {
            // Going through Screen creates the instance if needed, so _screen is set by the time
            // it is returned.
            if (Screen.Show(cardsPack))
            {
                ViewManager.Add(_screen);
            }

            return _screen;
        }

        public void Hide()
        {
            if (_screen != null)
            {
                _screen.Hide();
            }
        }
        
        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }
        
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;
        }
    }
}
