/*
 * Holds the saved card list for MessagePack and Unity serialization; Fill rebuilds the list from
 * the cards module, and GetCardDataByKey finds an entry by model key.
 */
using System.Collections.Generic;
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	[MessagePackObject(false)]
	public class CardsSaveData : ISaveData<CardsModule>
	{
		[SerializeField]
		private List<CardData> _cards;

		[Key(0)]
		public List<CardData> Cards
		{
			get
			{
				return _cards;
			}
			set
			{
				_cards = value;
			}
		}

		public void Fill(CardsModule context)
		{
			_cards = new List<CardData>();
			int currentLocationIndex = context.PrestigeLocations.Manager.CurrentLocationIndex;
			// Scans every set up to and including the current location index, saving regular cards
			// and then the legendary, and only cards above level 0. Example: index 1 scans sets 0
			// and 1.
			for (int i = 0; i <= currentLocationIndex; i++)
			{
				CardsSet cardsSet = context.Manager.CardsLocationSets[i];
				for (int j = 0; j < cardsSet.Cards.Length; j++)
				{
					CardModel key = cardsSet.Cards[j];
					Card card = context.Controller.Cards[key];
					if (card.Level > 0)
					{
						_cards.Add(new CardData(card));
					}
				}
				CardModel legendaryCard = cardsSet.LegendaryCard;
				Card legendary = context.Controller.Cards[legendaryCard];
				if (legendary.Level > 0)
				{
					_cards.Add(new CardData(legendary));
				}
			}
		}

		public CardData GetCardDataByKey(string key)
		{
			// Linear search that returns the first match, or null when the key is absent.
			for (int i = 0; i < _cards.Count; i++)
			{
				if (_cards[i].Key == key)
				{
					return _cards[i];
				}
			}
			return null;
		}
	}
}
