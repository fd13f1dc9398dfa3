/*
 * Owns the card pack opening screen, loading its prefab from Resources on first use and destroying
 * it in HideEnd. Show and hide subscribers are kept in this view and forwarded to the screen.
 * Handlers added before the screen exists, or before it is destroyed and loaded again, therefore
 * still reach each new instance. The card and pack modules are reached through the store view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class OpenCardsPacksView : BetterBehaviour
    {
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
        private StoreView _storeView;

        private OpenCardsPacksScreen _screen;

        /// <summary>
        /// First access loads the "OpenCardsPacksScreen" prefab, creates it under this view, and
        /// attaches every handler stored so far.
        /// </summary>
        public OpenCardsPacksScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    var prefab = Resources.Load<OpenCardsPacksScreen>("OpenCardsPacksScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        /// <summary>
        /// Reads _screen rather than Screen, so checking visibility never creates the screen.
        /// </summary>
        public bool IsVisible => _screen != null && _screen.IsVisible;
        public CardsModule CardsModule => _storeView.CardsPacksModule.CardsModule;
        public CardsPacksModule CardsPackModule => _storeView.CardsPacksModule;
        public StoreView StoreView => _storeView;

        private event Action _onShow;
        private event Action _onHide;

        /// <summary>
        /// Each handler is stored here and, when a screen exists, attached to it directly; the
        /// stored handlers cover screens created later.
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

        public OpenCardsPacksScreen Show(Dictionary<CardsPackController, Dictionary<CardModel, int>> cardsPacks)
        {
            Screen.Show(cardsPacks);
            // Returns the instance that Screen just created or reused.
            return _screen;
        }

        public void HideStart()
        {
        }

        /// <summary>
        /// After this, the next Screen access builds a new instance.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;
        }
    }
}
