/*
 * Decides when the daily-reward pop-up appears and owns its screen instance. When the controller
 * raises a new reward, the view waits for modules to finish loading, then one more second, and
 * then shows the screen. If another screen is open at that point, it waits for that screen to hide
 * first. The screen is loaded lazily from Resources and destroyed on hide, so the next Show builds
 * a new one. Showing registers it with ViewManager and locks camera dragging, and hiding undoes
 * both.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using MEC;

namespace com.RalleVel.DeathTycoon
{
	public class EventDailyRewardView : BetterBehaviour
	{
		/// <summary>
		/// Subscribers are kept in _onShow as well as on the current screen, so the Screen getter
		/// re-attaches them to each screen it creates.
		/// </summary>
		public event Action OnShow
		{
			add
			{
				_onShow += value;

				if (_screen != null)
				{
					_screen.OnShow += value;
				}
			}
			remove
			{
				_onShow -= value;

				if (_screen != null)
				{
					_screen.OnShow -= value;
				}
			}
		}
		public event Action OnHide
		{
			add
			{
				_onHide += value;

				if (_screen != null)
				{
					_screen.OnHide += value;
				}
			}
			remove
			{
				_onHide -= value;

				if (_screen != null)
				{
					_screen.OnHide -= value;
				}
			}
		}
		private event Action _onShow;
		private event Action _onHide;

		[SerializeField, Sirenix.OdinInspector.BoxGroup("Modules Dependencies")]
		private EventDailyRewardModule _eventDailyRewardModule;

		[SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
		private OpenCardsPacksView _openCardsPacksView;

		[SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
		private VerticalDraggableCamera _cameraDrag;

		private EventDailyRewardScreen _screen;
		private ScreenBehaviour _openScreen;

		public EventDailyRewardScreen Screen
		{
			get
			{
				if (_screen == null)
				{
					// Loads the prefab from a Resources path and hooks the stored show and hide
					// subscribers onto the new instance.
					EventDailyRewardScreen screenPrefab = Resources.Load<EventDailyRewardScreen>("EventDailyRewardScreen");
					_screen = Instantiate(screenPrefab, Transform);
					_screen.Setup(this);
					_screen.OnShow += _onShow;
					_screen.OnHide += _onHide;
				}

				return _screen;
			}
		}
		
		public EventDailyRewardModule EventDailyRewardModule
		{
			get
			{
				return _eventDailyRewardModule;
			}
		}

		public OpenCardsPacksView OpenCardsPacksView
		{
			get
			{
				return _openCardsPacksView;
			}
		}

		/// <summary>
		/// Unsubscribes from everything this view may have hooked; the null checks cover a module
		/// or controller that is already gone.
		/// </summary>
		private void OnDestroy()
		{
			if (_eventDailyRewardModule != null)
			{
				if (_eventDailyRewardModule.ModulesManager != null)
				{
					_eventDailyRewardModule.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
				}

				if (_eventDailyRewardModule.Controller != null)
				{
					_eventDailyRewardModule.Controller.OnNewDailyReward -= Controller_OnNewDailyReward;
				}
			}

			if (_openScreen != null)
			{
				_openScreen.OnHide -= CurrentView_OnHide;
			}
		}

		private void Start()
		{
			_eventDailyRewardModule.Controller.OnNewDailyReward += Controller_OnNewDailyReward;
		}

		private void InitShow()
		{
			// After one second, shows now if no screen is open; otherwise remembers the first open
			// screen and shows when that screen hides.
			Timing.CallDelayed(1f, () =>
			{
				if (ViewManager.CurrentScreens.Count == 0)
				{
					Show();
				}
				else
				{
					_openScreen = ViewManager.CurrentScreens[0];
					_openScreen.OnHide += CurrentView_OnHide;
				}
			});
		}

		private void Controller_OnNewDailyReward(CardsPack cardsPackReward)
		{
			if (_eventDailyRewardModule.ModulesManager.IsLoaded)
			{
				InitShow();
			}
			else
			{
				// Not loaded yet: ModulesManager_OnLoadComplete detaches itself and shows once
				// loading finishes.
				_eventDailyRewardModule.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
			}
		}

		private void ModulesManager_OnLoadComplete()
		{
			_eventDailyRewardModule.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
			InitShow();
		}

		private void CurrentView_OnHide()
		{
			_openScreen.OnHide -= CurrentView_OnHide;
			_openScreen = null;
			// Goes through Show, so ViewManager.Add and the camera lock also apply on this path.
			Show();
		}

		/// <summary>
		/// Registration and the camera lock happen only when the screen actually became visible, so
		/// repeated calls do nothing extra.
		/// </summary>
		public EventDailyRewardScreen Show()
		{
			if (Screen.Show())
			{
				ViewManager.Add(_screen);
				_cameraDrag.MovementLocked = true;
			}

			return _screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(_screen);
		}

		public void HideEnd()
		{
			_cameraDrag.MovementLocked = false;
			Destroy(_screen.gameObject);
			_screen = null;
		}
	}
}
