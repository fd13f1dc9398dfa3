/*
 * Store entry for one cards pack: Setup stores the store screen and pack and shows the thumbnail
 * and hard-currency cost. Purchase plays the button sound, raises the static OnInteract and opens
 * the confirmation view through the store screen's context.
 */
using System;
using Sirenix.OdinInspector;
using TMPro;
using UI.Zones;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.RalleVel.DeathTycoon
{
    public class CardsPackPanel : BetterBehaviour
    {
        [SerializeField] private Image _cardsPackImage;
        [SerializeField] private TMP_Text _purchaseCostText;
        [SerializeField] private Button _purchaseButton;

        private StoreScreen _screen;
        private CardsPackController _cardsPack;
        public static event Action<CardsPackController> OnInteract;
        
        public Button PurchaseButton => _purchaseButton;

        public void Setup(StoreScreen screen, CardsPackController cardsPack)
        {
            _screen = screen;
            _cardsPack = cardsPack;

            _cardsPackImage.sprite = _cardsPack.Thumbnail;
            _purchaseCostText.text = $"<sprite name=HardCurrency>{_cardsPack.PurchaseCost}";
        }

        /// <summary>
        /// Setup must run first, since both stored fields are read here.
        /// </summary>
        public void Purchase()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
            OnInteract?.Invoke(_cardsPack);
            _screen.Context.CardsPackConfirmPurchaseView.Show(_cardsPack);
        }
    }
}
