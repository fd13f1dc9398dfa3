/*
 * Stores the saved card list under MessagePack key 0 and looks up one entry by its card key.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class CardsSaveData
    {
        [SerializeField]
        private List<CardData> _cards;

        [Key(0)] public List<CardData> Cards { get => _cards; set => _cards = value; }

        public void FillData()
        {
        }

        /// <summary>
        /// Scans in list order and returns the first entry whose Key equals key by string value, or
        /// null if none does. With duplicate keys the earlier entry wins, and _cards must be
        /// non-null or reading Count throws.
        /// </summary>
        public CardData GetCardDataByKey(string key)
        {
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
