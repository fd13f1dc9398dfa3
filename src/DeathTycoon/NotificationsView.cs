/*
 * Owns the notifications settings screen: it builds the screen on first access from the
 * NotificationsScreen prefab under Resources, hands it to ViewManager under the notifications slot
 * when it opens, and destroys it when it closes. It also exposes the NotificationsModule that the
 * screen reads and writes, and relays OnShow/OnHide subscriptions so they reach each newly built
 * screen.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class NotificationsView : BetterBehaviour
	{
		private NotificationsScreen Screen
		{
			get
			{
				if (this._screen == null)
				{
					this._screen = Resources.Load<NotificationsScreen>("NotificationsScreen");
					this._screen = UnityEngine.Object.Instantiate<NotificationsScreen>(this._screen, base.Transform);
					this._screen.Setup(this);
					this._screen.OnShow += this._onShow;
					this._screen.OnHide += this._onHide;
				}
				return this._screen;
			}
		}

		public NotificationsModule NotificationsModule
		{
			get
			{
				return this._notificationsModule;
			}
		}

		private event Action _onShow;

		private event Action _onHide;

		public event Action OnShow
		{
			// Subscribers are always kept in _onShow, and they are also attached directly when a
			// screen already exists. A screen created later picks them up in the Screen getter.
			add
			{
				this._onShow += value;
				if (this._screen != null)
				{
					this._screen.OnShow += value;
				}
			}
			remove
			{
				this._onShow -= value;
				if (this._screen != null)
				{
					this._screen.OnShow -= value;
				}
			}
		}

		public event Action OnHide
		{
			add
			{
				this._onHide += value;
				if (this._screen != null)
				{
					this._screen.OnHide += value;
				}
			}
			remove
			{
				this._onHide -= value;
				if (this._screen != null)
				{
					this._screen.OnHide -= value;
				}
			}
		}

		public NotificationsScreen Show()
		{
			if (this.Screen.Show())
			{
				ViewManager.Add(this._screen, ViewManager.EScreen.notifications);
			}
			return this._screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(this._screen);
		}

		/// <summary>
		/// Clearing _screen makes the next Show instantiate a new screen and run Setup on it again.
		/// </summary>
		public void HideEnd()
		{
			UnityEngine.Object.Destroy(this._screen.gameObject);
			this._screen = null;
		}

		[SerializeField]
		[BoxGroup("Modules Dependencies", true, false, 0)]
		private NotificationsModule _notificationsModule;

		private NotificationsScreen _screen;
	}
}
