/*
 * Schedules the game's local notifications through the manager of a NotificationsModule context,
 * using the state of generators, daily missions, deals and event rewards to decide which ones to
 * send. Setup must supply the context first, and Init then loads the three player-toggled
 * categories from PlayerPrefs. On each pause and on destroy, every pending notification is
 * cancelled and SetAllNotifications rebuilds the full set, so each scheduler only decides whether
 * its notification applies at that moment. Changing a category through its property saves the new
 * value and raises the matching change event.
 */
using System;
using UnityEngine;
using I2.Loc;
using Sirenix.OdinInspector;
using SaveData;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
	public class NotificationsController : MonoBehaviour
	{
		#region CUSTOM_TYPES
		#endregion

		#region EVENTS
		public event Action<bool> OnOfflineNotificationsEnabledChange;
		public event Action<bool> OnMissionsNotificationsEnabledChange;
		public event Action<bool> OnDealsNotificationsEnabledChange;
		#endregion

		#region EDITOR_CONFIGS
		#endregion

		#region CONSTS

		#region PUBLIC
		/// <summary>
		/// Each notification kind has its own fixed ID, grouped in tens by category: reminders 1x,
		/// offline 2x, missions 3x, deals 4x, event gifts 5x.
		/// </summary>
		public const int SHORT_TIME_REMINDER_NOTIFICATION_ID = 10;
		public const int MEDIUM_TIME_REMINDER_NOTIFICATION_ID = 11;
		public const int LONG_TIME_REMINDER_NOTIFICATION_ID = 12;
		public const int OFFLINE_REWARD_NOTIFICATION_ID = 20;
		public const int NEW_MISSIONS_NOTIFICATION_ID = 30;
		public const int MISSIONS_INCOMPLETE_NOTIFICATION_ID = 31;
		public const int MISSIONS_CLAIM_REWARD_NOTIFICATION_ID = 32;
		public const int NEW_DEAL_NOTIFICATION_ID = 40;
		public const int DEAL_OVER_SOON_NOTIFICATION_ID = 41;
		public const int NEW_EVENT_GIFT_NOTIFICATION_ID = 50;
		#endregion

		#endregion

		#region FIELDS_&_PROPERTIES
		/// <summary>
		/// Module that owns this controller, set by Setup; it supplies the notification manager and
		/// the optional game modules, any of which may be null.
		/// </summary>
		private NotificationsModule _context;

		[SerializeField]
		[SuffixLabel("$InstantNotificationDelayEditor", Overlay = false)]
		private int _instantNotificationDelay = 60;
		/// <summary>
		/// Lead time in seconds before the current deal ends: 3 * 3600 = 10800, which is three
		/// hours.
		/// </summary>
		[SerializeField]
		[SuffixLabel("$DealOverSoonNotificationDelay", Overlay = false)]
		private int _dealOverSoonNotificationDelay = 3 * 3600;
		/// <summary>
		/// Reminder delays are in seconds and default to 3, 7 and 30 days; for example, the short
		/// one is 3 * 24 * 3600 = 259200.
		/// </summary>
		[SerializeField]
		[SuffixLabel("$ShortTimeReminderNotificationDelay", Overlay = false)]
		private int _shortTimeReminderNotificationDelay = 3 * 24 * 3600;
		[SerializeField]
		[SuffixLabel("$MediumTimeReminderNotificationDelay", Overlay = false)]
		private int _mediumTimeReminderNotificationDelay = 7 * 24 * 3600;
		[SerializeField]
		[SuffixLabel("$LongTimeReminderNotificationDelay", Overlay = false)]
		private int _longTimeReminderNotificationDelay = 30 * 24 * 3600;
		[SerializeField]
		[SuffixLabel("$LongTimeReminderNotificationRepeatingTime", Overlay = false)]
		private int _longTimeReminderNotificationRepeatingTime = 15 * 24 * 3600;

		private bool _offlineNotificationsEnabled = true;
		public bool OfflineNotificationsEnabled
		{
			get => _offlineNotificationsEnabled;
			set
			{
				// The equality check stops redundant sets from writing PlayerPrefs or raising the
				// event; it stores 1 for enabled and 0 for disabled, matching how Init reads the
				// value back.
				if (value != _offlineNotificationsEnabled)
				{
					_offlineNotificationsEnabled = value;
					PlayerPrefs.SetInt("OfflineNotifications", _offlineNotificationsEnabled ? 1 : 0);
					OnOfflineNotificationsEnabledChange?.Invoke(_offlineNotificationsEnabled);
				}
			}
		}

		private bool _missionsNotificationsEnabled = true;
		public bool MissionsNotificationsEnabled
		{
			get => _missionsNotificationsEnabled;
			set
			{
				if (value != _missionsNotificationsEnabled)
				{
					_missionsNotificationsEnabled = value;
					PlayerPrefs.SetInt("MissionsNotifications", _missionsNotificationsEnabled ? 1 : 0);
					OnMissionsNotificationsEnabledChange?.Invoke(_missionsNotificationsEnabled);
				}
			}
		}

		private bool _dealsNotificationsEnabled = true;
		public bool DealsNotificationsEnabled
		{
			get => _dealsNotificationsEnabled;
			set
			{
				if (value != _dealsNotificationsEnabled)
				{
					_dealsNotificationsEnabled = value;
					PlayerPrefs.SetInt("DealsNotifications", _dealsNotificationsEnabled ? 1 : 0);
					OnDealsNotificationsEnabledChange?.Invoke(_dealsNotificationsEnabled);
				}
			}
		}
		#endregion

		#region MONOBEHAVIOUR
		private void OnDestroy()
		{
			_context.Manager.CancelAllNotifications();
			SetAllNotifications();
		}

		private void OnApplicationPause(bool pause)
		{
			// Runs only when pausing, not resuming, and only after the module is initialised;
			// cancelling first clears whatever an earlier pause scheduled before the full set is
			// scheduled again.
			if (_context != null && _context.IsInitialized && pause)
			{
				_context.Manager.CancelAllNotifications();
				SetAllNotifications();
			}
		}
		#endregion

		#region INIT_STUFFS
		private void SetOfflineRewardNotification()
		{
			// Delay is the generators' maximum offline time, truncated to whole seconds; skipped
			// when no generators module is assigned.
			if (_offlineNotificationsEnabled &&
				_context.Generators != null)
			{
				_context.Manager.ScheduleNotification((int)_context.Generators.Offline.MaxOfflineTime,
					ScriptLocalization.Get("Notification.OfflineReward.Title"),
					ScriptLocalization.Get("Notification.OfflineReward.Message"),
					OFFLINE_REWARD_NOTIFICATION_ID);
			}
		}

		private void SetNewMissionsNotification()
		{
			if (_missionsNotificationsEnabled &&
				_context.DailyMissions != null &&
				_context.DailyMissions.IsInitialized)
			{
				_context.Manager.ScheduleNotification(_context.DailyMissions.Controller.GetNextDailyMissionsTimeLeft(),
					ScriptLocalization.Get("Notification.NewMissions.Title"),
					ScriptLocalization.Get("Notification.NewMissions.Message"),
					NEW_MISSIONS_NOTIFICATION_ID);
			}
		}

		private void SetMissionsIncompleteNotification()
		{
			// Only one of this and the claim-reward notification can be scheduled per pass: this
			// one needs missions not all completed, and the other needs them all completed with
			// the reward unclaimed.
			if (_missionsNotificationsEnabled &&
				_context.DailyMissions != null &&
				_context.DailyMissions.IsInitialized &&
				!_context.DailyMissions.Controller.AllDailyMissionsCompleted)
			{
				_context.Manager.ScheduleNotification(_instantNotificationDelay,
					ScriptLocalization.Get("Notification.MissionsIncomplete.Title"),
					ScriptLocalization.Get("Notification.MissionsIncomplete.Message"),
					MISSIONS_INCOMPLETE_NOTIFICATION_ID);
			}
		}

		private void SetMissionsClaimRewardNotification()
		{
			if (_missionsNotificationsEnabled &&
				_context.DailyMissions != null &&
				_context.DailyMissions.IsInitialized &&
				_context.DailyMissions.Controller.AllDailyMissionsCompleted &&
				!_context.DailyMissions.Controller.RewardClaimed)
			{
				_context.Manager.ScheduleNotification(_instantNotificationDelay,
					ScriptLocalization.Get("Notification.MissionsClaimReward.Title"),
					ScriptLocalization.Get("Notification.MissionsClaimReward.Message"),
					MISSIONS_CLAIM_REWARD_NOTIFICATION_ID);
			}
		}

		private void SetNewDealNotification()
		{
			if (_dealsNotificationsEnabled &&
				_context.Deals != null)
			{
				// NextDealTime is on the Time.time clock, so subtracting gives seconds from now;
				// for example, 5000 minus 3200 gives a delay of 1800.
				_context.Manager.ScheduleNotification((int)(_context.Deals.Controller.NextDealTime - Time.time),
					ScriptLocalization.Get("Notification.NewDeal.Title"),
					ScriptLocalization.Get("Notification.NewDeal.Message"),
					NEW_DEAL_NOTIFICATION_ID);
			}
		}

		private void SetDealOverSoonNotification()
		{
			if (_dealsNotificationsEnabled &&
				_context.Deals != null &&
				_context.Deals.Controller.CurrentDeal != null)
			{
				// Fires _dealOverSoonNotificationDelay seconds before the deal ends: with an end
				// of 20000, a current time of 5000 and a lead of 10800, the delay is 4200 seconds.
				_context.Manager.ScheduleNotification((int)(_context.Deals.Controller.CurrentDealEndTime - Time.time - _dealOverSoonNotificationDelay),
					ScriptLocalization.Get("Notification.DealOverSoon.Title"),
					ScriptLocalization.Get("Notification.DealOverSoon.Message"),
					DEAL_OVER_SOON_NOTIFICATION_ID);
			}
		}

        private void SetNewEventGiftNotification()
        {
            // No player toggle gates this one; it only needs the event reward module to be
            // assigned and initialised.
            if (_context.EventDailyReward != null && _context.EventDailyReward.IsInitialized)
            {
                // Adding the game-clock offset to TimeHelper.GetTimestamp moves the reward end
                // onto the same scale as BeginTimestamp and EndTimestamp, so the gift is announced
                // only if it falls within [begin, end).
                var offset = _context.EventDailyReward.Controller.NextRewardEndTime - Time.time;
                var dailyRewardEndTimestamp = TimeHelper.GetTimestamp() + offset;
                if (dailyRewardEndTimestamp >= _context.EventDailyReward.Controller.BeginTimestamp &&
                    dailyRewardEndTimestamp < _context.EventDailyReward.Controller.EndTimestamp)
                {
                    _context.Manager.ScheduleNotification((int)offset,
                        ScriptLocalization.Get("Notification.NewEventGift.Title"),
                        ScriptLocalization.Get("Notification.NewEventGift.Message"),
                        NEW_EVENT_GIFT_NOTIFICATION_ID);
                }
            }
        }

        /// <summary>
        /// The three reminders are scheduled on every pass, regardless of toggles or module state,
        /// so each pause restarts their countdown.
        /// </summary>
        private void SetShorTimeReminderNotification()
		{
			_context.Manager.ScheduleNotification(_shortTimeReminderNotificationDelay,
				ScriptLocalization.Get("Notification.ShortTimeReminder.Title"),
				ScriptLocalization.Get("Notification.ShortTimeReminder.Message"),
				SHORT_TIME_REMINDER_NOTIFICATION_ID);
		}

		private void SetMediumTimeReminderNotification()
		{
			_context.Manager.ScheduleNotification(_mediumTimeReminderNotificationDelay,
				ScriptLocalization.Get("Notification.MediumTimeReminder.Title"),
				ScriptLocalization.Get("Notification.MediumTimeReminder.Message"),
				MEDIUM_TIME_REMINDER_NOTIFICATION_ID);
		}

		private void SetLongTimeReminderNotification()
		{
			// Only this notification repeats: it fires first after the long delay, then again
			// every repeating interval.
			_context.Manager.ScheduleNotificationRepeating(_longTimeReminderNotificationDelay,
				_longTimeReminderNotificationRepeatingTime,
				ScriptLocalization.Get("Notification.LongTimeReminder.Title"),
				ScriptLocalization.Get("Notification.LongTimeReminder.Message"),
				LONG_TIME_REMINDER_NOTIFICATION_ID);
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Must run before Init or any pause or destroy handling, since every scheduler
		/// dereferences _context.
		/// </summary>
		public void Setup(NotificationsModule context)
		{
			_context = context;
		}

		public void Init()
		{
			// Missing keys default to 1, so all categories start enabled; the fields are set
			// directly, so no change events fire.
			_offlineNotificationsEnabled = PlayerPrefs.GetInt("OfflineNotifications", 1) == 1;
			_missionsNotificationsEnabled = PlayerPrefs.GetInt("MissionsNotifications", 1) == 1;
			_dealsNotificationsEnabled = PlayerPrefs.GetInt("DealsNotifications", 1) == 1;
		}

		public void SetAllNotifications()
		{
			SetOfflineRewardNotification();
			SetNewMissionsNotification();
			SetMissionsIncompleteNotification();
			SetMissionsClaimRewardNotification();
			SetNewDealNotification();
			SetDealOverSoonNotification();
			SetNewEventGiftNotification();
			SetShorTimeReminderNotification();
			SetMediumTimeReminderNotification();
			SetLongTimeReminderNotification();
		}
		#endregion
	}
}
