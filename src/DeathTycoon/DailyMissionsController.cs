/*
 * Runs the daily missions cycle. It keeps a fixed number of active missions picked at random from
 * the configured pool, replaces them at a set time of day, and grants a cards pack once all are
 * complete. Setup must come before Init, which restores missions from persisted data or generates
 * new ones. A MEC coroutine checks once a second whether the end time has passed. It is stopped
 * when every mission completes and restarted after the reward is claimed. The end time is kept on
 * the Time.time clock and becomes an absolute timestamp only in the save data.
 */
using System;
using System.Collections.Generic;
using com.RalleVel.GameFramework;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DailyMissionsController : MonoBehaviour
    {
        [SerializeField] private MissionModel[] _missions;
        /// <summary>
        /// Reset time in seconds after midnight of the date TimeHelper.GetDateTime returns; 3600
        /// means 01:00.
        /// </summary>
        [SerializeField, SuffixLabel("$ResetMissionsTimeEditor")] private int _resetMissionsTime;
        [SerializeField] private CardsPack _reward;

        /// <summary>
        /// Number of mission slots. The pool must hold enough unlocked, mutually compatible models
        /// for PickRandomMission to fill every slot.
        /// </summary>
        [SerializeField] private int _missionsCount = 3;

        private DailyMissionsModule _context;
        private Mission[] _currentMissions;
        /// <summary>
        /// End of the current missions on the Time.time clock, not a wall-clock timestamp.
        /// </summary>
        private float _currentMissionsEndTime;

        private bool _allDailyMissionsCompleted;
        private bool _rewardClaimed;

        private CoroutineHandle _checkDailyMissionsResetCoroutine;

        public DailyMissionsModule Context
        {
            get
            {
                return _context;
            }
        }
        public int ResetMissionsTime
        {
            get
            {
                return _resetMissionsTime;
            }
        }
        public Mission[] CurrentMissions
        {
            get
            {
                return _currentMissions;
            }
        }
        public float CurrentMissionsEndTime
        {
            get
            {
                return _currentMissionsEndTime;
            }
        }
        public bool AllDailyMissionsCompleted
        {
            get
            {
                return _allDailyMissionsCompleted;
            }
        }
        public CardsPack Reward
        {
            get
            {
                return _reward;
            }
        }
        public bool RewardClaimed
        {
            get
            {
                return _rewardClaimed;
            }
        }

        public event Action OnAllMissionsComplete;
        public event Action OnDailyMissionsReset;
        /// <summary>
        /// Static, so listeners can subscribe without a controller reference; it passes the pack
        /// and the quantity opened per card.
        /// </summary>
        public static event Action<CardsPack, Dictionary<CardModel, int>> OnRewardClaim;

        private void OnDestroy()
        {
            Mission.OnComplete -= Mission_OnMissionComplete;
            Timing.KillCoroutines(_checkDailyMissionsResetCoroutine);
        }

        /// <summary>
        /// Called each second by the coroutine; once the end time is reached it replaces the
        /// missions and notifies listeners.
        /// </summary>
        private void CheckDailyMissionsReset()
        {
            if (Time.time >= _currentMissionsEndTime)
            {
                EndDailyMissions();
                GenerateDailyMissions();

                OnDailyMissionsReset?.Invoke();
            }
        }
        private void EndDailyMissions()
        {
            // Assumes every slot up to _missionsCount holds a mission; Stop disposes its condition
            // controller before the slot is cleared.
            for (int i = 0; i < _missionsCount; i++)
            {
                _currentMissions[i].Stop();
                _currentMissions[i] = null;
            }
        }
        private void GenerateDailyMissions()
        {
            // Flags are reset so the new set starts incomplete and unclaimed.
            _rewardClaimed = false;
            _allDailyMissionsCompleted = false;

            for (int i = 0; i < _missionsCount; i++)
            {
                // Slots are filled in order, so PickRandomMission sees the missions already placed
                // in this loop and skips models incompatible with them; the still-empty slots are
                // ignored.
                _currentMissions[i] = new Mission(_context, PickRandomMission());
            }

            _currentMissionsEndTime = GetNextMissionEndTime();

            _context.Persistence.SaveAsync();
            _context.Persistence.Clear();
        }
        private float GetNextMissionEndTime()
        {
            var date = TimeHelper.GetDateTime();
            // Holds the seconds elapsed since midnight of the current date.
            var timeLeftUntilNextDay = date.Subtract(date.Date).TotalSeconds;

            // Past today's reset time, the next reset is tomorrow at that time; otherwise it is
            // later today. With a reset of 3600, at 10:00 the first branch gives 15 hours; at
            // 00:30 the second gives 30 minutes. The gap is added to Time.time.
            if (timeLeftUntilNextDay > _resetMissionsTime)
            {
                return Time.time + (float)TimeSpan.FromTicks(date.Date.AddDays(1).AddSeconds(_resetMissionsTime).Subtract(date).Ticks).TotalSeconds;
            }
            else
            {
                return Time.time + (float)TimeSpan.FromTicks(date.Date.AddSeconds(_resetMissionsTime).Subtract(date).Ticks).TotalSeconds;
            }
        }
        
        /// <summary>
        /// Mission.OnComplete is static, so this runs for any mission's completion. It returns at
        /// the first unfinished slot; otherwise it marks the set complete and stops the reset
        /// check, so the missions stay until the reward is claimed.
        /// </summary>
        private void Mission_OnMissionComplete(Mission mission)
        {
            for (int i = 0; i < _currentMissions.Length; i++)
            {
                if (!_currentMissions[i].Completed)
                {
                    return;
                }
            }

            _allDailyMissionsCompleted = true;
            OnAllMissionsComplete?.Invoke();
            Timing.KillCoroutines(_checkDailyMissionsResetCoroutine);
        }

        /// <summary>
        /// Must run before Init, which reads the module's persistence data.
        /// </summary>
        public void Setup(DailyMissionsModule context)
        {
            _context = context;
        }
        public void Init()
        {
            _currentMissions = new Mission[_missionsCount];
            var data = _context.Persistence.Data;

            // Saved missions exist. The stored absolute end timestamp is converted back to the
            // Time.time clock: a stored 5000, a current timestamp of 4900 and a Time.time of 20
            // give an end time of 120.
            if (data.CurrentMissions != null)
            {
                double timestamp = TimeHelper.GetTimestamp();
                _currentMissionsEndTime = Time.time + (float)(data.CurrentMissionsEndTimestamp - timestamp);
                _rewardClaimed = data.RewardClaimed;
                // Starts true and is cleared by any restored mission that is not complete.
                _allDailyMissionsCompleted = true;

                for (int i = 0; i < _currentMissions.Length; i++)
                {
                    _currentMissions[i] = new Mission(_context, data.CurrentMissions[i]);

                    if (!_currentMissions[i].Completed)
                    {
                        _allDailyMissionsCompleted = false;
                    }
                }

                // A complete but unclaimed set is kept, with no reset check running, until
                // ClaimReward. Otherwise an expired set is replaced, and a live one gets its end
                // time recomputed from the reset time.
                if (!_allDailyMissionsCompleted || _rewardClaimed)
                {
                    if (Time.time >= _currentMissionsEndTime)
                    {
                        EndDailyMissions();
                        GenerateDailyMissions();
                    }
                    else
                    {
                        _currentMissionsEndTime = GetNextMissionEndTime();
                    }

                    // Checks for a reset once a second, with no time limit.
                    _checkDailyMissionsResetCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckDailyMissionsReset);
                }
            }
            else
            {
                GenerateDailyMissions();
                _checkDailyMissionsResetCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckDailyMissionsReset);
            }

            Mission.OnComplete += Mission_OnMissionComplete;
        }
        
        public int GetNextDailyMissionsTimeLeft()
        {
            // Whole seconds left, truncated toward zero. It can be negative when the end time
            // passed while no reset check was running, as while an unclaimed reward waits.
            return (int)(_currentMissionsEndTime - Time.time);
        }

        /// <summary>
        /// Opens the reward pack and returns the pack controller and card quantities through the
        /// out parameters. If the end time passed while the reward waited, the missions are
        /// replaced at once; otherwise the claimed state is saved.
        /// </summary>
        public void ClaimReward(out CardsPackController cardsPackController, out Dictionary<CardModel, int> cardsQuantity)
        {
            cardsPackController = new CardsPackController(_reward, _context.CardsPackModule);
            cardsQuantity = cardsPackController.OpenPack();
            _rewardClaimed = true;
            OnRewardClaim?.Invoke(_reward, cardsQuantity);

            if (Time.time >= _currentMissionsEndTime)
            {
                EndDailyMissions();
                GenerateDailyMissions();

                OnDailyMissionsReset?.Invoke();
            }
            else
            {
                _context.Persistence.SaveAsync();
                _context.Persistence.Clear();
            }

            // The reset check was stopped when all missions completed, so it is started again for
            // the current or new set.
            _checkDailyMissionsResetCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckDailyMissionsReset);
        }
        /// <summary>
        /// Linear search of the configured pool; returns null when no model has the key.
        /// </summary>
        public MissionModel GetMissionByKey(string key)
        {
            for (int i = 0; i < _missions.Length; i++)
            {
                if (key == _missions[i].Key)
                {
                    return _missions[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Collects the models that have no unlock condition or whose condition passes, and whose
        /// complete-condition type differs from every current mission's. It then picks one of them
        /// at random.
        /// </summary>
        public MissionModel PickRandomMission()
        {
            List<MissionModel> pickedMissions = new List<MissionModel>();

            for (int i = 0; i < _missions.Length; i++)
            {
                bool isUnlocked = _missions[i].UnlockCondition == null;

                if (!isUnlocked)
                {
                    // A temporary controller is built just for this check and disposed right
                    // after.
                    IConditionController unlockController = _missions[i].UnlockCondition.GetController(_context.ModulesManager);
                    isUnlocked = unlockController.Check();
                    unlockController.Dispose();
                }

                if (isUnlocked)
                {
                    bool isCompatible = true;

                    for(int j = 0; j < _missionsCount; j++)
                    {
                        // Empty slots and missions without a model are skipped, so the set of
                        // slots filled so far decides compatibility.
                        if(_currentMissions[j] != null && _currentMissions[j].Model != null && _missions[i].IsNotCompatibleWith(_currentMissions[j].Model))
                        {
                            isCompatible = false;
                            break;
                        }
                    }

                    if (isCompatible)
                    {
                        pickedMissions.Add(_missions[i]);
                    }
                }
            }

            // The integer Random.Range excludes its maximum, so any list index can be chosen. An
            // empty list gives index 0, and the indexer throws ArgumentOutOfRangeException.
            return pickedMissions[UnityEngine.Random.Range(0, pickedMissions.Count)];
        }
    }
}
