/*
 * Lazily creates a LanguageScreen from its Resources prefab and shows it, while keeping outside
 * OnShow and OnHide subscribers across every new instance. Show registers the screen with
 * ViewManager only when it actually became visible. HideEnd destroys the instance and clears the
 * reference, so the next access to Screen builds a new one.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class LanguageView : BetterBehaviour
	{
		private LanguageScreen Screen
		{
			get
			{
				if (this._screen == null)
				{
					this._screen = Resources.Load<LanguageScreen>("LanguageScreen");
					this._screen = UnityEngine.Object.Instantiate<LanguageScreen>(this._screen, base.Transform);
					this._screen.Setup(this);
					// Attaches every handler gathered in _onShow and _onHide so far. The screen is
					// destroyed on each HideEnd, and a fresh instance starts with no subscribers
					// of its own.
					this._screen.OnShow += this._onShow;
					this._screen.OnHide += this._onHide;
				}
				return this._screen;
			}
		}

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

		public LanguageScreen Show()
		{
			if (this.Screen.Show())
			{
				ViewManager.Add(this._screen);
			}
			return this._screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(this._screen);
		}

		public void HideEnd()
		{
			UnityEngine.Object.Destroy(this._screen.gameObject);
			this._screen = null;
		}

		private LanguageScreen _screen;
	}
}
