/*
 * Schedules rotating store deals on the Time.time clock. Setup restores the deal from save data,
 * or starts the starter deal on first boot. Init either starts a random deal right away, if the
 * waiting gap has already passed, or registers for updates until it does. Each deal lasts its
 * DealDuration, and the next deal time is always set to its end time plus TimeBetweenDeals. End
 * times are saved as wall-clock timestamps by DealSaveData.Fill and converted back to Time.time
 * offsets in Setup.
 */
using System;
using I2.Loc;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DealsController : MonoBehaviour, IUpdatable
    {
        [SerializeField]
        private Deal _starterDeal;
        [SerializeField]
        private Deal[] _deals;
        [SerializeField, SuffixLabel("$DealDurationDescriptionEditor", false)]
        private int _timeBetweenDeals = 86400;

        private DealsModule _context;
        private UpdateNodeInfo _updateNode;
        private Deal _currentDeal;
        /// <summary>
        /// Seconds on the Time.time clock, not wall-clock time.
        /// </summary>
        private float _currentDealEndTime;
        /// <summary>
        /// Always set to the end time plus _timeBetweenDeals whenever the end time is set.
        /// </summary>
        private float _nextDealTime;

        #region Properties

        /// <summary>
        /// Current deal. If is null there is no deal running.
        /// </summary>
        public Deal CurrentDeal { get { return _currentDeal; } }
        public int TimeBetweenDeals { get { return _timeBetweenDeals; } }
        public float CurrentDealEndTime { get { return _currentDealEndTime; } }
        public float NextDealTime { get { return _nextDealTime; } }

        public UpdateNodeInfo UpdateNode
        {
            get
            {
                return _updateNode;
            }

            set
            {
                _updateNode = value;
            }
        }

        #endregion

        #region Events

        public event Action OnCurrentDealChange;

        #endregion

        #region BetterBehaviours

        private void OnDestroy()
        {
            if (Singleton<UpdateManager>.HasInstance)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Checks every update. Once the time is reached, the controller unregisters before
        /// starting, so StartDeal runs only once per registration.
        /// </summary>
        public void OnUpdate()
        {
            if (Time.time >= _nextDealTime)
            {
                Singleton<UpdateManager>.Instance.Remove(this);
                StartDeal();
            }
        }

        #endregion

        #region Setup

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so any array index can be chosen;
        /// the starter deal is never picked here. The change event fires, then the save, whose Fill
        /// reads the new deal, then Clear. Example: Time.time 100 and duration 86400 give end 86500
        /// and next deal 172900.
        /// </summary>
        private void StartDeal()
        {
            _currentDeal = _deals[UnityEngine.Random.Range(0, _deals.Length)];
            _currentDealEndTime = Time.time + _currentDeal.DealDuration;
            _nextDealTime = _currentDealEndTime + _timeBetweenDeals;

            if (OnCurrentDealChange != null)
            {
                OnCurrentDealChange.Invoke();
            }


            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }

        /// <summary>
        /// Checks the starter deal first, then the array. Returns null if no deal has this key.
        /// </summary>
        private Deal GetDealByKey(string key)
        {
            if (key == _starterDeal.Key)
            {
                return _starterDeal;
            }

            for (int i = 0; i < _deals.Length; i++)
            {
                if (key == _deals[i].Key)
                {
                    return _deals[i];
                }
            }

            return null;
        }

        #endregion

        #region API

        /// <summary>
        /// Reads Persistence.Data, so it must run after the persistence Setup; DealsModule keeps
        /// that order.
        /// </summary>
        public void Setup(DealsModule context)
        {
            _context = context;

            DealSaveData saveData = _context.Persistence.Data;

            // First boot.
            if (saveData.CurrendDealEndTimestamp == 0)
            {
                _currentDeal = _starterDeal;
                _currentDealEndTime = Time.time + _currentDeal.DealDuration;
                _nextDealTime = _currentDealEndTime + _timeBetweenDeals;
                _context.Persistence.SaveAsync();
            }
            else
            {
                double currentTimestamp = TimeHelper.GetTimestamp();
                // Converts the saved wall-clock end to Time.time. Example: end 1000s after now at
                // Time.time 5 gives 1005. An end already in the past gives a value below the
                // current Time.time.
                _currentDealEndTime = Time.time + (float)(saveData.CurrendDealEndTimestamp - currentTimestamp);
                _nextDealTime = _currentDealEndTime + _timeBetweenDeals;

                // A deal is restored only when the end time is positive and a key is saved.
                // Otherwise _currentDeal stays null and Init decides what happens next.
                if (_currentDealEndTime > 0 && !String.IsNullOrEmpty(saveData.CurrentDealKey))
                {
                    _currentDeal = GetDealByKey(saveData.CurrentDealKey);

                    // Caps the restored end time at the deal's DealDuration value.
                    if (_currentDeal != null && _currentDealEndTime > _currentDeal.DealDuration)
                    {
                        _currentDealEndTime = _currentDeal.DealDuration;
                    }
                }
            }
        }

        /// <summary>
        /// Called by DealsModule.InitComponents. If a deal is running it does nothing. Otherwise it
        /// starts a deal if the next deal time has passed, or registers for OnUpdate until it does.
        /// </summary>
        public void Init()
        {
            if (_currentDeal == null)
            {
                if (Time.time > _nextDealTime)
                {
                    StartDeal();
                }
                else
                {
                    Singleton<UpdateManager>.Instance.Add(this);
                }
            }
        }

        /// <summary>
        /// Clears the deal and saves a null key. _nextDealTime is left unchanged.
        /// </summary>
        public void EndCurrentDeal()
        {
            _currentDeal = null;

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }

        #endregion
    }
}
