using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Wires the card packs to the cards they are drawn from, the currency they are bought with and
    /// the rarities a pack can guarantee. It keeps no save data of its own: opened cards are saved
    /// by the cards module and the spent currency by the economy.
    /// </summary>
    public class CardsPacksModule : Module
    {
        [SerializeField, BoxGroup("Components")]
        private CardsPacksStoreManager _storeManager;
        [SerializeField, BoxGroup("Dependencies")]
        private CardsModule _cardsModule;
        [SerializeField, BoxGroup("Dependencies")]
        private CurrencyController _purchaseCurrency;
        /// <summary>
        /// Every rarity a pack can draw must be here: the unlocked cards are collected only for
        /// these rarities, and cards of any other rarity are never drawn.
        /// </summary>
        [SerializeField, BoxGroup("Rarities")]
        private CardRarity _commonRarity;
        [SerializeField, BoxGroup("Rarities")]
        private CardRarity _rareRarity;
        [SerializeField, BoxGroup("Rarities")]
        private CardRarity _epicRarity;
        [SerializeField, BoxGroup("Rarities")]
        private CardRarity _legendaryRarity;

        #region Properties

        public CardsPacksStoreManager StoreManager => _storeManager;
        public CardsModule CardsModule => _cardsModule;
        public CurrencyController PurchaseCurrency => _purchaseCurrency;
        public CardRarity CommonRarity => _commonRarity;
        public CardRarity RareRarity => _rareRarity;
        public CardRarity EpicRarity => _epicRarity;
        public CardRarity LegendaryRarity => _legendaryRarity;

        #endregion
    }
}
