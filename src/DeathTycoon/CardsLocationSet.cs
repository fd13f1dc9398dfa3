/*
 * A ScriptableObject that holds one location's cards, identified by index, with a single legendary
 * card kept apart from the regular list. Initialize links every card, the legendary one included,
 * back to this set, and GetCards filters the cards by rarity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "[Death Tycoon] Cards/Card World Set")]
    public class CardsLocationSet : ScriptableObject
    {
        [SerializeField] private int _locationIndex;
        [SerializeField] private CardModel _legendaryCard;
        [SerializeField] private CardModel[] _cards;

        public int LocationIndex { get { return _locationIndex; } }
        /// <summary>
        /// The location is looked up through ResetLocationsManager on every access, not stored.
        /// </summary>
        public Location Location { get { return ResetLocationsManager.Instance.GetLocation(_locationIndex); } }
        public CardModel LegendaryCard { get { return _legendaryCard; } }
        public CardModel[] Cards { get { return _cards; } }

        public void Initialize()
        {
            for (var i = 0; i < _cards.Length; i++)
            {
                _cards[i].Initialize(this);
            }

            _legendaryCard.Initialize(this);
        }

        /// <summary>
        /// For Legendary this returns a one-item list with the legendary card and skips _cards. For
        /// other rarities it scans _cards and returns an empty list when none match.
        /// </summary>
        public List<CardModel> GetCards(CardModel.CardRarity rarity)
        {
            var rarityCardsArray = new List<CardModel>();

            if (rarity == CardModel.CardRarity.Legendary)
            {
                rarityCardsArray.Add(_legendaryCard);
                return rarityCardsArray;
            }

            for (int i = 0; i < _cards.Length; i++)
            {
                if (_cards[i].Rarity == rarity)
                {
                    rarityCardsArray.Add(_cards[i]);
                }
            }

            return rarityCardsArray;
        }
    }
}
