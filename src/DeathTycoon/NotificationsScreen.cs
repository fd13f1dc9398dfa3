/*
 * Shows three on/off switches, for offline, missions and deals notifications, each drawn as a pair
 * of buttons of which only one is active at a time. The switch handlers write the matching flag on
 * the NotificationsModule controller, reached through the NotificationsView given to Setup, so
 * Setup must run before any other call. Closing hands control back to that view: HideStart comes
 * first, then HideEnd, which destroys this screen's GameObject.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class NotificationsScreen : ScreenBehaviour
	{
		public override event Action OnShow;

		public override event Action OnHide;

		public void Setup(NotificationsView context)
		{
			this._context = context;
		}

		/// <summary>
		/// Each Set* handler takes the same three steps: it stores the flag on the controller,
		/// plays the switch sound, then swaps the On/Off buttons so the one matching the new state
		/// is shown.
		/// </summary>
		public void SetOfflineNotificationsOn()
		{
			this._context.NotificationsModule.Controller.OfflineNotificationsEnabled = true;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._offlineNotificationsButton_On.gameObject.SetActive(true);
			this._offlineNotificationsButton_Off.gameObject.SetActive(false);
		}

		public void SetOfflineNotificationsOff()
		{
			this._context.NotificationsModule.Controller.OfflineNotificationsEnabled = false;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._offlineNotificationsButton_On.gameObject.SetActive(false);
			this._offlineNotificationsButton_Off.gameObject.SetActive(true);
		}

		public void SetMissionsNotificationsOn()
		{
			this._context.NotificationsModule.Controller.MissionsNotificationsEnabled = true;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._missionsNotificationsButton_On.gameObject.SetActive(true);
			this._missionsNotificationsButton_Off.gameObject.SetActive(false);
		}

		public void SetMissionsNotificationsOff()
		{
			this._context.NotificationsModule.Controller.MissionsNotificationsEnabled = false;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._missionsNotificationsButton_On.gameObject.SetActive(false);
			this._missionsNotificationsButton_Off.gameObject.SetActive(true);
		}

		public void SetDealsNotificationsOn()
		{
			this._context.NotificationsModule.Controller.DealsNotificationsEnabled = true;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._dealsNotificationsButton_On.gameObject.SetActive(true);
			this._dealsNotificationsButton_Off.gameObject.SetActive(false);
		}

		public void SetDealsNotificationsOff()
		{
			this._context.NotificationsModule.Controller.DealsNotificationsEnabled = false;
			Singleton<GameAudioController>.Instance.PlaySwitchSound();
			this._dealsNotificationsButton_On.gameObject.SetActive(false);
			this._dealsNotificationsButton_Off.gameObject.SetActive(true);
		}

		/// <summary>
		/// Syncs all six buttons from the controller on every call, so the switches are right even
		/// when Show runs again on an open screen. Only the first call after being hidden plays the
		/// sound, raises OnShow and returns true, and that return value lets NotificationsView
		/// register with ViewManager just once.
		/// </summary>
		public override bool Show()
		{
			this._offlineNotificationsButton_On.gameObject.SetActive(this._context.NotificationsModule.Controller.OfflineNotificationsEnabled);
			this._offlineNotificationsButton_Off.gameObject.SetActive(!this._context.NotificationsModule.Controller.OfflineNotificationsEnabled);
			this._missionsNotificationsButton_On.gameObject.SetActive(this._context.NotificationsModule.Controller.MissionsNotificationsEnabled);
			this._missionsNotificationsButton_Off.gameObject.SetActive(!this._context.NotificationsModule.Controller.MissionsNotificationsEnabled);
			this._dealsNotificationsButton_On.gameObject.SetActive(this._context.NotificationsModule.Controller.DealsNotificationsEnabled);
			this._dealsNotificationsButton_Off.gameObject.SetActive(!this._context.NotificationsModule.Controller.DealsNotificationsEnabled);
			this._notificationsPanel.gameObject.SetActive(true);
			if (!this._isVisible)
			{
				this._isVisible = true;
				Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
				this._notificationsPanel.gameObject.SetActive(true);
				if (this.OnShow != null)
				{
					this.OnShow();
				}
				return true;
			}
			return false;
		}

		public override void Hide()
		{
			if (this._isVisible)
			{
				this._isVisible = false;
				// OnHide is raised after HideEnd has called Destroy. Unity defers the actual
				// destruction to the end of the frame, so the handlers still run, but by then the
				// view's _screen is already null.
				this._context.HideStart();
				Singleton<GameAudioController>.Instance.PlayCloseButtonSound();
				this._notificationsPanel.gameObject.SetActive(false);
				this._context.HideEnd();
				if (this.OnHide != null)
				{
					this.OnHide();
				}
			}
		}

		[SerializeField]
		private RectTransform _notificationsPanel;

		[SerializeField]
		private Button _offlineNotificationsButton_On;

		[SerializeField]
		private Button _offlineNotificationsButton_Off;

		[SerializeField]
		private Button _missionsNotificationsButton_On;

		[SerializeField]
		private Button _missionsNotificationsButton_Off;

		[SerializeField]
		private Button _dealsNotificationsButton_On;

		[SerializeField]
		private Button _dealsNotificationsButton_Off;

		private NotificationsView _context;

		/// <summary>
		/// Guards Show and Hide so the sounds, events and ViewManager changes happen once per
		/// open/close cycle.
		/// </summary>
		private bool _isVisible;
	}
}
