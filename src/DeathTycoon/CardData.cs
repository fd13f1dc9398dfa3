/*
 * Holds a serializable snapshot of one card's saved state: its model key, level, owned quantity,
 * viewed flag and notified upgrade level. The Key attributes fix the MessagePack field order 0 to
 * 4, while SerializeField lets Unity serialize the same private fields.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	[MessagePackObject(false)]
	public class CardData
	{
		[SerializeField]
		private string _key;

		[SerializeField]
		private byte _level;

		[SerializeField]
		private int _quantity;

		[SerializeField]
		private bool _viewed;

		[SerializeField]
		private int _levelUpgradeNotified;

		/// <summary>
		/// Keys must stay stable, since renumbering changes how stored data maps to these
		/// properties.
		/// </summary>
		[Key(0)]
		public string Key
		{
			get
			{
				return _key;
			}
			set
			{
				_key = value;
			}
		}

		[Key(1)]
		public byte Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

		[Key(2)]
		public int Quantity
		{
			get
			{
				return _quantity;
			}
			set
			{
				_quantity = value;
			}
		}

		[Key(3)]
		public bool Viewed
		{
			get
			{
				return _viewed;
			}
			set
			{
				_viewed = value;
			}
		}

		[Key(4)]
		public int LevelUpgradeNotified
		{
			get
			{
				return _levelUpgradeNotified;
			}
			set
			{
				_levelUpgradeNotified = value;
			}
		}

		public CardData()
		{
		}

		/// <summary>
		/// Copies the card's current state; the model's Key is what CardsSaveData.GetCardDataByKey
		/// later matches on.
		/// </summary>
		public CardData(Card card)
		{
			_key = card.Model.Key;
			_level = card.Level;
			_quantity = card.Quantity;
			_viewed = card.Viewed;
			_levelUpgradeNotified = card.LevelUpgradeNotified;
		}
	}
}
