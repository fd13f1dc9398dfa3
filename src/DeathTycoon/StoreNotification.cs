/*
 * Keeps a notification marker visible only while the store's hard currency packs module reports
 * free packs available. If the module is not initialized at Start, the marker hides itself and
 * waits for OnInitialize before its first check. After that, the start and the end of every free
 * pack countdown re-evaluate visibility.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class StoreNotification : BetterBehaviour
    {
        #region Serialize Fields

        [BoxGroup("Views Dependencies"), SerializeField]
        private StoreView _storeView = null;

        #endregion



        #region Properties

        public StoreView StoreView => _storeView;

        #endregion



        #region MonoBehaviour Methods

        /// <summary>
        /// Removes the countdown listeners added in SetStoreNotification; the OnInitialize listener
        /// is removed only by its own handler.
        /// </summary>
        private void OnDestroy()
        {
            if (_storeView.HardCurrencyPacksModule != null)
            {
                _storeView.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownBegin -=
                    GemsPacksController_OnGemsPackCountDownChange;
                _storeView.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd -=
                    GemsPacksController_OnGemsPackCountDownChange;
            }
        }

        private void Start()
        {
            if (_storeView.HardCurrencyPacksModule.IsInitialized)
            {
                SetStoreNotification();
            }
            else
            {
                // The object is hidden until initialization. Its handler still runs, because the
                // subscription is held by the module's event and does not depend on this object
                // being active.
                gameObject.SetActive(false);
                _storeView.HardCurrencyPacksModule.OnInitialize += HardCurrencyPacksController_OnInitialize;
            }
        }

        #endregion



        #region Methods

        private void SetStoreNotification()
        {
            gameObject.SetActive(_storeView.HardCurrencyPacksModule.FreeController.FreeCurrencyPacksAvailable);
            _storeView.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownBegin +=
                GemsPacksController_OnGemsPackCountDownChange;
            _storeView.HardCurrencyPacksModule.FreeController.OnCurrencyPackCountDownEnd +=
                GemsPacksController_OnGemsPackCountDownChange;
        }

        /// <summary>
        /// Detaches itself first, so the countdown handlers are attached only once.
        /// </summary>
        private void HardCurrencyPacksController_OnInitialize()
        {
            _storeView.HardCurrencyPacksModule.OnInitialize -= HardCurrencyPacksController_OnInitialize;
            SetStoreNotification();
        }

        /// <summary>
        /// The pack argument is ignored; visibility is recomputed from the controller's current
        /// availability.
        /// </summary>
        private void GemsPacksController_OnGemsPackCountDownChange(CurrencyPack gemsPack)
        {
            gameObject.SetActive(_storeView.HardCurrencyPacksModule.FreeController.FreeCurrencyPacksAvailable);
        }

        #endregion
    }
}
