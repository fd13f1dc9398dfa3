/*
 * Module that gives the time-jump store its store manager, the generators module whose output
 * TimeJump rewards are based on, and a currency controller exposed as PurchaseCurrency.
 */
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class TimeJumpsModule : GameFramework.Module
    {
        [SerializeField]
        [BoxGroup("Components")]
        private TimeJumpsStoreManager  _storeManager;
        /// <summary>
        /// TimeJump reads total power per second from this module's controller and adds rewards to
        /// its collect currency.
        /// </summary>
        [SerializeField]
        [BoxGroup("Dependencies")]
        private GeneratorsModule       _generators;
        [SerializeField]
        [BoxGroup("Dependencies")]
        private CurrencyController     _purchaseCurrency;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public GeneratorsModule Generators
        {
            get { return _generators; }
        }
        public TimeJumpsStoreManager StoreManager
        {
            get { return _storeManager; }
        }
        public CurrencyController PurchaseCurrency
        {
            get { return _purchaseCurrency; }
        }
    }
}
