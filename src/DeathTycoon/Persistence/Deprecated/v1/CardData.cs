/*
 * Snapshot of one card's saved state: its model key, level, quantity, viewed flag and level-up
 * notification counter. The Card constructor copies these values from a live card. The
 * parameterless one leaves every field at its default for deserializers, and MessagePack writes
 * the five properties at keys 0 to 4.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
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

        [Key(0)] public string Key { get { return _key; } set { _key = value; } }
        [Key(1)] public byte Level { get { return _level; } set { _level = value; } }
        [Key(2)] public int Quantity { get { return _quantity; } set { _quantity = value; } }
        [Key(3)] public bool Viewed { get { return _viewed; } set { _viewed = value; } }
        [Key(4)] public int LevelUpgradeNotified { get { return _levelUpgradeNotified; } set { _levelUpgradeNotified = value; } }

        public CardData() { }
        /// <summary>
        /// Reads card.Model.Key, so both card and its Model must be non-null.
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
