/*
 * Connects the notification system: Setup takes the UTNotifications manager singleton and passes
 * this module to the required NotificationsController as its context. InitComponents then
 * initialises the manager if needed and loads the controller's saved toggles. The generators,
 * missions, deals and event reward modules are optional inspector references that the controller
 * checks for null before use.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using TimeoutCallback = System.Action;
using SaveData;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
	[RequireComponent(typeof(NotificationsController))]
	public class NotificationsModule : Module
	{
		#region CUSTOM_TYPES
		#endregion

		#region EVENTS
		#endregion

		#region EDITOR_CONFIGS
		#endregion

		#region CONSTS
		#endregion

		#region FIELDS_&_PROPERTIES
		[SerializeField]
		[BoxGroup("Components")]
		private NotificationsController _controller;
		[SerializeField]
		[BoxGroup("Optional Dependencies")]
		private GeneratorsModule _generators;
		[SerializeField]
		[BoxGroup("Optional Dependencies")]
		private DailyMissionsModule _dailyMissions;
		[SerializeField]
		[BoxGroup("Optional Dependencies")]
		private DealsModule _deals;
        [SerializeField]
        [BoxGroup("Optional Dependencies")]
        private EventDailyRewardModule _eventDailyReward;

        private UTNotifications.Manager _manager;
		public UTNotifications.Manager Manager => _manager;
		public GeneratorsModule Generators => _generators;
		public DailyMissionsModule DailyMissions => _dailyMissions;
		public DealsModule Deals => _deals;
        public EventDailyRewardModule EventDailyReward => _eventDailyReward;
        public NotificationsController Controller => _controller;
		#endregion

		#region MONOBEHAVIOUR
		#endregion

		#region INIT_STUFFS
		protected override void InitComponents()
		{
			// Skipped when the manager is already initialised, so a repeated init does not
			// initialise it again.
			if (!_manager.Initialized)
			{
				_manager.Initialize(true, 0, false);
			}
			_controller.Init();
		}
		#endregion

		#region UPDATE_STUFFS
		#endregion

		#region METHODS
		/// <summary>
		/// InitComponents dereferences _manager, which is assigned only here, so this must run
		/// first.
		/// </summary>
		public override void Setup(ModulesManager gameManager)
		{
			base.Setup(gameManager);
			_manager = UTNotifications.Manager.Instance;
			_controller.Setup(this);
		}
		#endregion

		#region COROUTINES
		#endregion
	}
}
