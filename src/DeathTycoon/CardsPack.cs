using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Asset describing one chest of cards: how many cards it holds, how many of them are distinct,
    /// the rarities it guarantees and what it costs in the store.
    /// </summary>
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Cards Pack")]
    public class CardsPack : ScriptableObject
    {
        [SerializeField]
        private string _key;
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private Sprite _thumbnail;
        [SerializeField]
        private Sprite _closeIcon;
        [SerializeField]
        private Sprite _openIcon;
        /// <summary>
        /// TextMeshPro font material for the pack's name, like CardRarity's text material.
        /// </summary>
        [SerializeField]
        private Material _textMaterial;
        [SerializeField]
        private CardsPackAnimationController _cardsPackPrefab;
        [SerializeField]
        [Tooltip("Total cards in the pack, copies included")]
        private int _quantity;
        [SerializeField]
        [Tooltip("Distinct cards in the pack; the opening summary shows at most 9")]
        private int _uniqueCards;
        [SerializeField]
        private int _purchaseCost;
        [SerializeField]
        private int _atLeastContainsRares;
        [SerializeField]
        private int _atLeastContainsEpics;
        [SerializeField]
        private int _atLeastContainsLegendaries;

        private string _name;

        #region Properties

        public string Key { get { return _key; } }

        /// <summary>
        /// Localization term built from the key, for example "CardsPack.Gold.Name" when the key is
        /// "Gold".
        /// </summary>
        public string Term { get { return string.Format("CardsPack.{0}.Name", _key); } }

        /// <summary>
        /// Cached after the first lookup; a language change drops the cache so the next read
        /// fetches the new text.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get(Term);
                    I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
                }

                return _name;
            }
        }

        public Sprite Icon { get { return _icon; } }
        public Sprite Thumbnail { get { return _thumbnail; } }
        public Sprite CloseIcon { get { return _closeIcon; } }
        public Sprite OpenIcon { get { return _openIcon; } }
        public Material TextMaterial { get { return _textMaterial; } }
        public CardsPackAnimationController CardsPackPrefab { get { return _cardsPackPrefab; } }
        public int Quantity { get { return _quantity; } }
        public int UniqueCards { get { return _uniqueCards; } }
        public int PurchaseCost { get { return _purchaseCost; } }

        #region Guarantees

        public int AtLeastContainsRares { get { return _atLeastContainsRares; } }
        public int AtLeastContainsEpics { get { return _atLeastContainsEpics; } }
        public int AtLeastContainsLegendaries { get { return _atLeastContainsLegendaries; } }

        #endregion
        #endregion

        #region Event Functions

        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        private void LocalizationManager_OnLocalizeEvent()
        {
            _name = null;
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        #endregion
    }
}
