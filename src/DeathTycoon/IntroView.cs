/*
 * Creates an IntroScreen from the Resources prefab "IntroScreen" the first time Screen is read,
 * parents it under this transform, and locks camera dragging when it is shown. OnHide subscribers
 * are kept in _onHide and forwarded to the screen, so handlers added before the screen exists
 * still reach it. After HideEnd destroys the screen, the next access builds a fresh one with the
 * same handlers.
 */
using DG.Tweening;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

namespace com.RalleVel.DeathTycoon
{
	public class IntroView : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		[BoxGroup("Modules Dependencies", showLabel: true)]
		private GameStateModule _gameStateModule;

		[SerializeField]
		[BoxGroup("UI", showLabel: true)]
		private VerticalDraggableCamera _cameraDrag;
		#endregion

		private event Action _onHide;

		private IntroScreen _screen;

		#region Properties
		public IntroScreen Screen
		{
			get
			{
				if (_screen == null)
				{
					var screenPrefab = Resources.Load<IntroScreen>("IntroScreen");
					_screen = Instantiate(screenPrefab, Transform);
					_screen.Setup(this);
					// This adds the whole stored delegate list at once, and adds nothing when
					// there are no subscribers yet.
					_screen.OnHide += _onHide;
				}
				return _screen;
			} 
		}

		public GameStateModule GameStateModule
		{
			get { return _gameStateModule; }
		}

		public VerticalDraggableCamera CameraDrag
		{
			get { return _cameraDrag; }
		}
		#endregion

		#region Events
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
		#endregion

		#region Methods
		public IntroScreen Show()
		{
			Screen.Show();
			_cameraDrag.MovementLocked = true;
			return _screen;
		}

		public void HideStart()
		{

		}

		public void HideEnd()
		{
			// This expects a live screen, and setting _screen to null makes the next Screen access
			// reload the prefab.
			Destroy(_screen.gameObject);
			_screen = null;
		}

		public void Clear()
		{
			Destroy(gameObject);
		}
		#endregion
	}
}
