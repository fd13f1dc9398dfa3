/*
 * Drives a time-limited event that hands out one cards pack per day. Init compares the current
 * timestamp with the event window and does one of three things: it schedules the first reward,
 * restores the countdown from saved data, or removes the component once the window has passed. A
 * once-per-second check then raises OnNewDailyReward each time the daily reset moment comes round.
 * ClaimReward opens the pack and saves. The countdown is held as a Time.time value, and the save
 * data converts it back to a timestamp.
 */
using System;
using UnityEngine;
using MEC;
using System.Collections.Generic;

namespace com.RalleVel.DeathTycoon
{
	public class EventDailyRewardController : MonoBehaviour
	{
        /// <summary>
        /// Seconds after the start of the day at which the reward resets; GetNextRewardEndTime
        /// compares it with the seconds elapsed since TimeHelper's current date began.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.SuffixLabel("$ResetTimeEditor", overlay: false)]
		private int _resetTime;

        [SerializeField]
		private CardsPack _cardsPackReward;

        [SerializeField]
        private int _badgePosition;

        public event Action<CardsPack> OnNewDailyReward;

		private readonly double _beginTimestamp = TimeHelper.GetTimestamp(new DateTime(2018, 10, 4, 10, 0, 0));
		private readonly double _endTimestamp = TimeHelper.GetTimestamp(new DateTime(2018, 10, 8, 10, 0, 0));
		private EventDailyRewardModule _context;
		/// <summary>
		/// Game time (Time.time) at which the next reward is due, not a wall-clock timestamp.
		/// </summary>
		private float _nextRewardEndTime;
		private CoroutineHandle _checkDailyRewardResetCoroutine;

		public float NextRewardEndTime
		{
			get
			{
				return _nextRewardEndTime;
			}
		}

		public CardsPack CardsPackReward
		{
			get
			{
				return _cardsPackReward;
			}
			set
			{
				_cardsPackReward = value;
			}
		}

		public double BeginTimestamp
		{
			get
			{
				return _beginTimestamp;
			}
		}

		public double EndTimestamp
		{
			get
			{
				return _endTimestamp;
			}
		}

		private void OnDestroy()
		{
			Timing.KillCoroutines(_checkDailyRewardResetCoroutine);
		}

		private void CheckDailyRewardReset()
		{
			if (Time.time >= _nextRewardEndTime)
			{
				double currentTimestamp = TimeHelper.GetTimestamp();

				// Past the event end the reward is no longer raised and the periodic check is
				// stopped.
				if(currentTimestamp < _endTimestamp)
				{
					OnNewDailyReward?.Invoke(_cardsPackReward);
				}
				else
				{
					Timing.KillCoroutines(_checkDailyRewardResetCoroutine);
				}

				_nextRewardEndTime = GetNextRewardEndTime();
			}
		}
		
		/// <summary>
		/// Converts the next wall-clock reset into a Time.time value. With _resetTime 36000, at
		/// 15:30 (55800 s into the day) the reset has passed, so the target is tomorrow at 10:00,
		/// 66600 s ahead. At 08:00 (28800 s) the target is today at 10:00, 7200 s ahead.
		/// </summary>
		private float GetNextRewardEndTime()
		{
			DateTime now = TimeHelper.GetDateTime();
			double secondsOfDay = now.Subtract(now.Date).TotalSeconds;

			if (secondsOfDay > _resetTime)
			{
				return Time.time + (float)TimeSpan.FromTicks(now.Date.AddDays(1d).AddSeconds(_resetTime).Subtract(now).Ticks).TotalSeconds;
			}
			else
			{
				return Time.time + (float)TimeSpan.FromTicks(now.Date.AddSeconds(_resetTime).Subtract(now).Ticks).TotalSeconds;
			}
		}

		public void Setup(EventDailyRewardModule context)
		{
			_context = context;
		}

		/// <summary>
		/// Reads _context, so Setup must have run first.
		/// </summary>
		public void Init()
		{
			double currentTimestamp = TimeHelper.GetTimestamp();

			if (currentTimestamp < _beginTimestamp)
			{
				// Before the event starts, the first check succeeds once Time.time reaches the
				// begin moment, and CheckDailyRewardReset then raises the first reward.
				_nextRewardEndTime = Time.time + (float)(_beginTimestamp - currentTimestamp);
				_checkDailyRewardResetCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckDailyRewardReset);
			}
			else if (currentTimestamp < _endTimestamp)
			{
				// Add badge flag if is not setupped
				if(_badgePosition >= _context.Badges.Persistence.Flags.Length)
				{
					_context.Badges.Persistence.Flags.Length = _badgePosition + 1;
				}

				if (_context.Badges.Persistence.Flags[_badgePosition] == false)
				{
					_context.Badges.Persistence.Flags[_badgePosition] = true;
					_context.Badges.Persistence.SaveAsync();
				}

				EventDailyRewardSaveData dailyRewardData = _context.Persistence.Data;
				double now = TimeHelper.GetTimestamp();

				// A saved timestamp from inside this event is turned back into a Time.time value.
				// For example, a reward due 3 s ago with Time.time at 5 gives 2, which the first
				// periodic check treats as already due.
				if (dailyRewardData.NextRewardTimestamp > 0 && dailyRewardData.NextRewardTimestamp > _beginTimestamp)
				{
					_nextRewardEndTime = Time.time + (float)(dailyRewardData.NextRewardTimestamp - now);
				}

				// A missing or pre-event saved timestamp, or one so far in the past that the
				// converted value is not positive, means a reward is due now.
				if (dailyRewardData.NextRewardTimestamp < _beginTimestamp || _nextRewardEndTime <= 0)
				{
					OnNewDailyReward?.Invoke(_cardsPackReward);
					_nextRewardEndTime = GetNextRewardEndTime();
				}

				_checkDailyRewardResetCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckDailyRewardReset);
			}
			else
			{
				Destroy(this);
			}
		}

		/// <summary>
		/// Builds a CardsPackController for the reward pack, opens it and returns both the
		/// controller and the card counts to the caller, then saves.
		/// </summary>
		public void ClaimReward(out CardsPackController cardsPackController, out Dictionary<CardModel, int> cardsQuantity)
		{
			cardsPackController = new CardsPackController(_cardsPackReward, _context.CardsPacks);
			cardsQuantity = cardsPackController.OpenPack();
			_context.Persistence.SaveAsync();
		}
	}
}
