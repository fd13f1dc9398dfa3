/*
 * Holds the inspector-assigned catalog of currency packs and finds a pack by key with a linear
 * scan.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CurrencyPacksStoreManager : MonoBehaviour
    {
        [SerializeField]
        private CurrencyPack[] _currencyPacks;

        public CurrencyPack[] CurrencyPacks => _currencyPacks;

        /// <summary>
        /// Returns the first pack whose Key matches, so with duplicate keys the later packs are
        /// never returned; returns null when nothing matches.
        /// </summary>
        public CurrencyPack GetCurrencyPackByKey(string key)
        {
            for (int i = 0; i < _currencyPacks.Length; i++)
            {
                if (_currencyPacks[i].Key == key)
                {
                    return _currencyPacks[i];
                }
            }

            return null;
        }
    }
}
