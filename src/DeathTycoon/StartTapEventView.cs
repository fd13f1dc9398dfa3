/*
 * Owns the lifetime of the tap-event confirmation screen. It loads and instantiates the screen
 * prefab on first use and registers it with `ViewManager` while it is shown. It destroys the
 * screen once its exit animation ends. Show and hide subscribers are kept here, so they carry over
 * to every new screen instance.
 */
namespace com.RalleVel.DeathTycoon
{
	using System;
	using Sirenix.OdinInspector;
	using UnityEngine;

	public class StartTapEventView : BetterBehaviour
	{
		[SerializeField, BoxGroup("Views Dependencies")] private TapEventsView _tapEventsView;

		private StartTapEventScreen _screen;

		private StartTapEventScreen Screen
		{
			get
			{
				if (_screen == null)
				{
					StartTapEventScreen tempPrefab = Resources.Load<StartTapEventScreen>("StartTapEventScreen");
					// The screen is parented under this view's transform and receives this view as
					// its context before any handler is attached.
					_screen = Instantiate(tempPrefab, Transform);
					_screen.Setup(this);

					_screen.OnShow += _onShow;
					_screen.OnHide += _onHide;
				}

				return _screen;
			}
		}

		public TapEventsView TapEventsView => _tapEventsView;

		private event Action _onShow;
		private event Action _onHide;

		/// <summary>
		/// Handlers are stored locally and also attached to a live screen. A screen created later
		/// gets the stored handlers in the `Screen` getter.
		/// </summary>
		public event Action OnShow { add { _onShow += value; if (_screen != null) { _screen.OnShow += value; } } remove { _onShow -= value; if (_screen != null) { _screen.OnShow -= value; } } }
		public event Action OnHide { add { _onHide += value; if (_screen != null) { _screen.OnHide += value; } } remove { _onHide -= value; if (_screen != null) { _screen.OnHide -= value; } } }

		public StartTapEventScreen Show(TapEvent tapEvent)
		{
			// The screen is added to `ViewManager` only when `Show` actually made it visible, not
			// when it was already showing.
			if (Screen.Show(tapEvent) == true)
			{
				ViewManager.Add(_screen);
			}

			return _screen;
		}

		public void HideStart()
		{
			// Called as the close animation starts, so the screen leaves `ViewManager` before it
			// is destroyed in `HideEnd`.
			ViewManager.Remove(_screen);
		}

		public void HideEnd()
		{
			Destroy(_screen.gameObject);
			_screen = null;
		}
	}
}
