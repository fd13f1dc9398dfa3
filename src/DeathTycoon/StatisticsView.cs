/*
 * Provides the statistics screen with the generator, temporary boost and game state modules set in
 * the inspector, and manages that screen's life. The Screen getter loads the StatisticsScreen
 * prefab from Resources, parents a copy under this view and runs Setup, which builds the
 * per-generator panels. Show registers the screen with ViewManager under the stats slot only when
 * it becomes visible, and returns the instance either way; SettingsView uses that instance to
 * watch for the screen closing.
 */
using System;
using com.RalleVel.GameFramework.Generators;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class StatisticsView : BetterBehaviour
	{
		public GeneratorsModule GeneratorsModule
		{
			get
			{
				return this._generatorsModule;
			}
		}

		public TemporaryBoostModule TemporaryBoostModule
		{
			get
			{
				return this._temporaryBoostModule;
			}
		}

		public GameStateModule GameStateModule
		{
			get
			{
				return this._gameStateModule;
			}
		}

		public StatisticsScreen Screen
		{
			get
			{
				if (this._screen == null)
				{
					this._screen = Resources.Load<StatisticsScreen>("StatisticsScreen");
					this._screen = UnityEngine.Object.Instantiate<StatisticsScreen>(this._screen, base.Transform);
					this._screen.Setup(this);
					// Handlers added before the screen existed are attached here, since the add
					// accessors below only reach a screen that already exists.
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

		public StatisticsScreen Show()
		{
			if (this.Screen.Show())
			{
				ViewManager.Add(this._screen, ViewManager.EScreen.stats);
			}
			return this._screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(this._screen);
		}

		public void HideEnd()
		{
			// Clearing _screen after Destroy makes the next Show build a fresh screen and run
			// Setup with the current generator data.
			UnityEngine.Object.Destroy(this._screen.gameObject);
			this._screen = null;
		}

		[SerializeField]
		[BoxGroup("Modules Dependencies", true, false, 0)]
		private GeneratorsModule _generatorsModule;

		[SerializeField]
		[BoxGroup("Modules Dependencies", true, false, 0)]
		private TemporaryBoostModule _temporaryBoostModule;

		[SerializeField]
		[BoxGroup("Modules Dependencies", true, false, 0)]
		private GameStateModule _gameStateModule;

		private StatisticsScreen _screen;
	}
}
