/*
 * Tracks cooldowns of claimed free gem packs and ticks them through UpdateManager only while at
 * least one is running. Initialize counts the free packs and restores saved timers as remaining
 * time, and FreeGemsPackClaim starts a new cooldown. Each update lowers every timer by real delta
 * time and reports the new value. Finished timers are then removed, and their end events raised,
 * after the loop, so the list is not changed while it is being walked. Save data reads the live
 * list to persist end timestamps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GemsPacksController : Singleton<GemsPacksController>, IUpdatable
    {
        #region Nested Classes
        /// <summary>
        /// Mutable remaining time for one pack; the controller owns it and decrements it.
        /// </summary>
        public class GemsPackCountdown
        {
            #region Variables
            private GemsPack _gemsPack;
            private float _timeLeft;
            #endregion

            #region Constructors
            public GemsPackCountdown(GemsPack gemsPack, float timeLeft)
            {
                _gemsPack = gemsPack;
                _timeLeft = timeLeft;
            }
            #endregion

            #region Properties
            public GemsPack GemsPack { get => _gemsPack; }
            public float TimeLeft { get => _timeLeft; set => _timeLeft = value; }
            #endregion
        }
        #endregion

        #region Events
        public event Action<GemsPack, float> OnGemsPackCountDownTimeLeftChange = default;
        public event Action<GemsPack> OnGemsPackCountDownBegin = default;
        public event Action<GemsPack> OnGemsPackCountDownEnd = default;
        /// <summary>
        /// Raised before the cooldown is added, so listeners still see the old FreeGemsAvailable
        /// value.
        /// </summary>
        public static event Action<GemsPack> OnFreeGemsPackClaim = null;
        public static event Action<GemsPack> OnGemsPackPurchase = null;
        #endregion

        #region Variables
        UpdateNodeInfo _updateNode = null;
        private int _countFreeGemsPacks = 0;
        private List<GemsPackCountdown> _gemsPacksCountdown = new List<GemsPackCountdown>();
        #endregion

        #region Properties
        public UpdateNodeInfo UpdateNode { get => _updateNode; set => _updateNode = value; }
        public List<GemsPackCountdown> GemsPacksCountdown { get => _gemsPacksCountdown; }
        /// <summary>
        /// True while fewer cooldowns run than there are free packs; for example, 2 free packs with
        /// 1 cooldown gives true, and 2 with 2 gives false.
        /// </summary>
        public bool FreeGemsAvailable { get => _countFreeGemsPacks > _gemsPacksCountdown.Count; }
        #endregion

        #region Pre-Registered
        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }
        #endregion

        #region Methods
        public void OnUpdate()
        {
            List<GemsPackCountdown> countdownCompleted = new List<GemsPackCountdown>();
            for (int i = 0; i < _gemsPacksCountdown.Count; ++i)
            {
                // Clamped at 0, so a timer restored from an end time that has already passed,
                // which is negative, finishes on the first update.
                float newtimeLeft = Mathf.Max(0, _gemsPacksCountdown[i].TimeLeft - Singleton<UpdateManager>.Instance.RealDeltaTime);
                _gemsPacksCountdown[i].TimeLeft = newtimeLeft;
                OnGemsPackCountDownTimeLeftChange?.Invoke(_gemsPacksCountdown[i].GemsPack, newtimeLeft);
                if (newtimeLeft <= 0)
                {
                    countdownCompleted.Add(_gemsPacksCountdown[i]);
                }
            }
            for (int i = 0; i < countdownCompleted.Count; ++i)
            {
                // Removed before the end event fires, so handlers that read GemsPacksCountdown or
                // FreeGemsAvailable already see the pack as available.
                _gemsPacksCountdown.Remove(countdownCompleted[i]);
                OnGemsPackCountDownEnd?.Invoke(countdownCompleted[i].GemsPack);
            }
            // Unregisters once no cooldown remains; FreeGemsPackClaim or Initialize registers it
            // again.
            if (_gemsPacksCountdown.Count <= 0)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void Initialize()
        {
            CurrencyPackData[] savedGemsPackTimers = FindObjectOfType<CurrencyPacksModule>().Persistence.Data.CurrencyPacksTimers;
            // _countFreeGemsPacks is only ever added to and never reset, so Initialize is meant to
            // run once.
            for (int i = 0; i < Singleton<StoreManager>.Instance.GemsPacks.Length; ++i)
            {
                if (Singleton<StoreManager>.Instance.GemsPacks[i].IsFree)
                {
                    ++_countFreeGemsPacks;
                }
            }
            if (savedGemsPackTimers != null)
            {
                double timestampNow = TimeHelper.GetTimestamp();
                for (int i = 0; i < savedGemsPackTimers.Length; ++i)
                {
                    GemsPack gemsPack = Singleton<StoreManager>.Instance.GetGemsPackByKey(savedGemsPackTimers[i].Key);
                    if (gemsPack != null)
                    {
                        // Remaining time is the saved end timestamp minus now; for example, end
                        // 1000 and now 940 gives 60. Keys with no matching pack are skipped.
                        _gemsPacksCountdown.Add(new GemsPacksController.GemsPackCountdown(gemsPack, (float)(savedGemsPackTimers[i].EndTimestamp - timestampNow)));
                    }
                }

                // Registers only when something was restored; with no saved timers the update loop
                // stays off.
                if (_gemsPacksCountdown.Count > 0)
                {
                    Singleton<UpdateManager>.Instance.Add(this);
                }
            }
        }

        public void FreeGemsPackClaim(GemsPack gemsPack)
        {
            OnFreeGemsPackClaim?.Invoke(gemsPack);
            _gemsPacksCountdown.Add(new GemsPackCountdown(gemsPack, gemsPack.CountdownTime));
            // Registers only when the list goes from empty to one entry, because otherwise the
            // loop is already running.
            if (_gemsPacksCountdown.Count == 1)
            {
                Singleton<UpdateManager>.Instance.Add(this);
            }
            OnGemsPackCountDownBegin?.Invoke(gemsPack);
        }
        #endregion
    }
}
