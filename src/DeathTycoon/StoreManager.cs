/*
 * Scene singleton holding the store's configured catalogs of card packs, time jumps, time boosts
 * and gem packs as inspector arrays, exposed by reference without setters. GetGemsPackByKey is the
 * lookup the gem-pack controller uses to resolve saved keys.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class StoreManager : Singleton<StoreManager>
    {
        #region Variables
        [SerializeField] private CardsPack[] _cardsPacks = default;
        [SerializeField] private TimeJump[] _timeJumps = default;
        [SerializeField] private TimeBoost[] _timePowerUps = default;
        [SerializeField] private GemsPack[] _gemsPacks = default;
        #endregion

        #region Properties
        public CardsPack[] CardsPacks { get => _cardsPacks; }
        public TimeJump[] TimeJumps { get => _timeJumps; }
        public TimeBoost[] TimeBoosts { get => _timePowerUps; }
        public GemsPack[] GemsPacks { get => _gemsPacks; }
        #endregion

        #region Methods
        /// <summary>
        /// Linear scan that returns the first pack with the key, or null, which the controller
        /// treats as an unknown pack and skips.
        /// </summary>
        public GemsPack GetGemsPackByKey(string key)
        {
            for (int i = 0; i < _gemsPacks.Length; ++i)
            {
                if (_gemsPacks[i].Key == key)
                {
                    return _gemsPacks[i];
                }
            }
            return null;
        }
        #endregion
    }
}
