/*
 * Tracks cooldowns for free currency packs: claiming a pack starts a countdown measured against
 * Time.time, and each update reports the time left for every pack and drops the finished ones.
 * Setup counts the free packs in the store catalog and rebuilds countdowns from saved absolute
 * timestamps, and Init then registers with UpdateManager if any exist. The controller registers
 * itself when its first countdown starts and unregisters once none remain. Every change to the
 * countdown list is followed by a save through the module's persistence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class FreeCurrencyPacksController : MonoBehaviour, IUpdatable
    {
        public event Action<CurrencyPack, float> OnGemsPackCountDownTimeLeftChange;
        public event Action<CurrencyPack> OnCurrencyPackCountDownBegin;
        public event Action<CurrencyPack> OnCurrencyPackCountDownEnd;
        /// <summary>
        /// Static, so listeners receive claims from any instance without needing a reference to it.
        /// </summary>
        public static event Action<CurrencyPack> OnFreeGemsPackClaim;

        private CurrencyPacksModule _context;

        private UpdateNodeInfo _updateNode;
        private List<CurrencyPackCountdown> _currencyPacksCountdown = new List<CurrencyPackCountdown>();
        private int _countFreeCurrencyPacks;

        public UpdateNodeInfo UpdateNode { get => _updateNode; set => _updateNode = value; }
        public List<CurrencyPackCountdown> CurrencyPacksCountdown => _currencyPacksCountdown;
        /// <summary>
        /// True while fewer countdowns run than there are free packs; for example, three free packs
        /// with two countdowns running gives true.
        /// </summary>
        public bool FreeCurrencyPacksAvailable => _countFreeCurrencyPacks > _currencyPacksCountdown.Count;

        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void OnUpdate()
        {
            List<CurrencyPackCountdown> completedCountDown = new List<CurrencyPackCountdown>();
            for (int i = 0; i < _currencyPacksCountdown.Count; i++)
            {
                // Time left is clamped at zero, so an overdue countdown reports 0 and completes in
                // the same frame.
                float currencyPackCountdownTimeLeft = Mathf.Max(0, _currencyPacksCountdown[i].EndTime - Time.time);
                OnGemsPackCountDownTimeLeftChange?.Invoke(_currencyPacksCountdown[i].CurrencyPack, currencyPackCountdownTimeLeft);

                if (currencyPackCountdownTimeLeft <= 0)
                {
                    // Finished entries are collected here and removed after the loop, because
                    // removing inside the index loop would skip the entry that follows.
                    completedCountDown.Add(_currencyPacksCountdown[i]);
                }
            }

            if(completedCountDown.Count > 0)
            {
                for (int i = 0; i < completedCountDown.Count; i++)
                {
                    _currencyPacksCountdown.Remove(completedCountDown[i]);
                    OnCurrencyPackCountDownEnd?.Invoke(completedCountDown[i].CurrencyPack);
                }
                _context.Persistence.SaveAsync();
                _context.Persistence.Clear();
            }

            // Unregisters once the list is empty; FreeCurrencyPackClaim registers again when a new
            // first countdown starts.
            if(_currencyPacksCountdown.Count <= 0)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void Setup(CurrencyPacksModule context)
        {
            _context = context;

            CurrencyPacksSaveData saveData = _context.Persistence.Data;

            for (int i = 0; i < _context.StoreManager.CurrencyPacks.Length; i++)
            {
                if(_context.StoreManager.CurrencyPacks[i].IsFree)
                {
                    _countFreeCurrencyPacks++;
                }
            }

            if(saveData.CurrencyPacksTimers != null)
            {
                double currentTimestamp = TimeHelper.GetTimestamp();
                for (int i = 0; i < saveData.CurrencyPacksTimers.Length; i++)
                {
                    // Saved timers whose key is no longer in the catalog are dropped.
                    CurrencyPack currencyPack = _context.StoreManager.GetCurrencyPackByKey(saveData.CurrencyPacksTimers[i].Key);
                    if (currencyPack != null)
                    {
                        // Saved end times are absolute timestamps, so the seconds still remaining
                        // are added to Time.time. For example, saved end 1000, current timestamp
                        // 880 and Time.time 5 give an end time of 125. A timer already past comes
                        // out below Time.time and completes on the first update.
                        _currencyPacksCountdown.Add(new CurrencyPackCountdown(currencyPack, Time.time + (float)(saveData.CurrencyPacksTimers[i].EndTimestamp - currentTimestamp)));
                    }
                }
            }
        }

        public void Init()
        {
            if(_currencyPacksCountdown.Count > 0) 
            {
                Singleton<UpdateManager>.Instance.Add(this);
            }
        }

        public void FreeCurrencyPackClaim(CurrencyPack currencyPack)
        {
            OnFreeGemsPackClaim?.Invoke(currencyPack);

            _currencyPacksCountdown.Add(new CurrencyPackCountdown(currencyPack, Time.time + currencyPack.CountdownTime));
            // Registers only on the change from zero to one countdown, since the controller is
            // already registered while others run.
            if (_currencyPacksCountdown.Count == 1)
            {
                Singleton<UpdateManager>.Instance.Add(this);
            }
            OnCurrencyPackCountDownBegin?.Invoke(currencyPack);

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }

        /// <summary>
        /// Pairs a pack with its end time, in Time.time seconds.
        /// </summary>
        public class CurrencyPackCountdown
        {
            private CurrencyPack _currencyPack;
            private float _endTime = 0;

            public CurrencyPackCountdown(CurrencyPack currencyPack, float endTime)
            {
                _currencyPack = currencyPack;
                _endTime = endTime;
            }

            public CurrencyPack CurrencyPack => _currencyPack;
            public float EndTime { get => _endTime; set => _endTime = value; }
        }
    }
}
