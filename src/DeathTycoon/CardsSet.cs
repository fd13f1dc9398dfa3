/*
 * Asset describing one location's cards: regular models plus one legendary. Setup must run before
 * Location is read, since it stores the module and passes this set to every card model.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class CardsSet : ScriptableObject
	{
		[SerializeField]
		private int _locationIndex;

		[SerializeField]
		private CardModel _legendaryCard;

		[SerializeField]
		private CardModel[] _cards;

		private CardsModule _context;

		public int LocationIndex => _locationIndex;

		public Location Location => _context.PrestigeLocations.Manager.GetLocation(_locationIndex);

		public CardModel LegendaryCard => _legendaryCard;

		public CardModel[] Cards => _cards;

		public void Setup(CardsModule context)
		{
			_context = context;
			for (int i = 0; i < _cards.Length; i++)
			{
				_cards[i].Setup(this);
			}
			_legendaryCard.Setup(this);
		}

		/// <summary>
		/// Appends the legendary and then the regular cards to the lists of rarities already
		/// present as keys; cards of any other rarity are skipped, and no new keys are added.
		/// </summary>
		public void GetCards(ref Dictionary<CardRarity, List<CardModel>> rarityCards)
		{
			if (rarityCards.ContainsKey(_legendaryCard.Rarity))
			{
				rarityCards[_legendaryCard.Rarity].Add(_legendaryCard);
			}
			for (int i = 0; i < _cards.Length; i++)
			{
				if (rarityCards.ContainsKey(_cards[i].Rarity))
				{
					rarityCards[_cards[i].Rarity].Add(_cards[i]);
				}
			}
		}
	}
}
