/*
 * Coordinates the settings screen and the sub-panels it opens. The Screen getter builds the
 * settings screen on demand from its Resources prefab. Show registers it with ViewManager and
 * locks camera dragging; HideEnd unlocks the camera and destroys the screen. One sub-panel at a
 * time is tracked in _currentPanel, and that panel's OnHide clears the reference and brings back
 * the settings close button.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class SettingsView : BetterBehaviour
	{
		private event Action _onShow;

		private event Action _onHide;

		public event Action OnShow
		{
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

		public SettingsScreen Screen
		{
			get
			{
				if (this._screen == null)
				{
					this._screen = Resources.Load<SettingsScreen>("SettingsScreen");
					this._screen = UnityEngine.Object.Instantiate<SettingsScreen>(this._screen, base.Transform);
					this._screen.Setup(this);
					this._screen.OnShow += this._onShow;
					this._screen.OnHide += this._onHide;
				}
				return this._screen;
			}
		}

		private void OnDestroy()
		{
			if (this._currentPanel != null)
			{
				this._currentPanel.OnHide -= this.CurrentPanel_OnHide;
				this._currentPanel = null;
			}
		}

		/// <summary>
		/// Removes itself from the panel that just hid, then lets the settings screen show its
		/// close button again if the screen still exists.
		/// </summary>
		private void CurrentPanel_OnHide()
		{
			this._currentPanel.OnHide -= this.CurrentPanel_OnHide;
			this._currentPanel = null;
			if (this._screen != null)
			{
				this._screen.ShowCloseButton();
			}
		}

		public void Show()
		{
			if (this.Screen.Show())
			{
				ViewManager.Add(this._screen);
				this._cameraDrag.MovementLocked = true;
			}
		}

		public void HideStart()
		{
			// Closing settings also closes any open sub-panel. _currentPanel is cleared afterwards
			// even if that panel's OnHide did not already clear it.
			if (this._currentPanel != null)
			{
				this._currentPanel.Hide();
			}
			this._currentPanel = null;
			ViewManager.Remove(this.Screen);
		}

		public void HideEnd()
		{
			// Runs from the settings screen's close-animation callback, so the camera stays locked
			// until the panel has fully shrunk.
			this._cameraDrag.MovementLocked = false;
			UnityEngine.Object.Destroy(this._screen.gameObject);
			this._screen = null;
		}

		public void ShowNotificationsSettings()
		{
			// Each Show* method stores whatever screen the sub-view returns and listens for its
			// OnHide, which is how the close button comes back.
			this._currentPanel = this._notificationsView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		public void ShowLanguageSettings()
		{
			this._currentPanel = this._languageView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		public void ShowCloudSettings()
		{
			this._currentPanel = this._cloudView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		public void ShowStatistics()
		{
			this._currentPanel = this._statisticsView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		public void ShowCredits()
		{
			this._currentPanel = this._creditsView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		public void ShowPresets()
		{
			this._currentPanel = this._gamePresetsView.Show();
			this._currentPanel.OnHide += this.CurrentPanel_OnHide;
		}

		[SerializeField]
		private VerticalDraggableCamera _cameraDrag;

		[SerializeField]
		private StatisticsView _statisticsView;

		[SerializeField]
		private NotificationsView _notificationsView;

		[SerializeField]
		private LanguageView _languageView;

		[SerializeField]
		private CloudView _cloudView;

		[SerializeField]
		private CreditsView _creditsView;

		[SerializeField]
		private GamePresetsView _gamePresetsView;

		private SettingsScreen _screen;

		/// <summary>
		/// Typed as ScreenBehaviour so any of the six sub-panels can be tracked through the same
		/// OnHide handler.
		/// </summary>
		private ScreenBehaviour _currentPanel;
	}
}
