using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// One line of a pack's guarantees in the purchase confirmation, for example "x2 Epic".
    /// </summary>
    public class AtLeastCardsPanel : BetterBehaviour
    {
        [SerializeField]
        private TMP_Text _cardQuantityText;
        [SerializeField]
        private TMP_Text _cardRarityText;

        /// <summary>
        /// The count takes the rarity's text material, as the deal panel's rarity lines do.
        /// </summary>
        public void Initialize(CardRarity rarity, int quantity)
        {
            _cardQuantityText.text = string.Format("x{0}", quantity);
            _cardQuantityText.fontMaterial = rarity.TextMaterial;
            _cardRarityText.text = rarity.Name;
        }
    }
}
