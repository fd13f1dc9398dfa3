/*
 * Supplies the dependencies the screen reads (deals, time jumps, in-app purchases, economy view
 * and camera) and creates the screen from the Resources prefab "NoHardCurrencyScreen" on first
 * access. Show locks camera dragging and registers the screen with ViewManager only if the screen
 * actually became visible. HideStart unregisters the screen, and HideEnd destroys it and unlocks
 * the camera. OnShow and OnHide subscribers are stored and forwarded to every new screen instance.
 */
using DG.Tweening;
using UnityEngine;
using Sirenix.OdinInspector;
using System;

namespace com.RalleVel.DeathTycoon
{
	public class NoHardCurrencyView : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		[BoxGroup("Modules Dependencies", showLabel: true)]
		private DealsModule _dealsModule;

		[SerializeField]
		[BoxGroup("Modules Dependencies", showLabel: true)]
		private TimeJumpsModule _timeJumpsModule;

		[SerializeField]
		[BoxGroup("Modules Dependencies", showLabel: true)]
		private InAppPurchasesModule _inAppPurchasesModule;

		[SerializeField]
		[BoxGroup("Views Dependencies", showLabel: true)]
		private EconomyView _economyView;

		[SerializeField]
		[BoxGroup("UI", showLabel: true)]
		private VerticalDraggableCamera _cameraDrag;
		#endregion

		private event Action _onShow;
		private event Action _onHide;

		private NoHardCurrencyScreen _screen;

		#region Properties
		public NoHardCurrencyScreen Screen
		{
			get
			{
				if (_screen == null)
				{
					var screenPrefab = Resources.Load<NoHardCurrencyScreen>("NoHardCurrencyScreen");
					_screen = Instantiate(screenPrefab, Transform);
					_screen.Setup(this);
					// This attaches the stored delegate lists, so handlers added before the screen
					// existed still fire.
					_screen.OnShow += _onShow;
					_screen.OnHide += _onHide;
				}
				return _screen;
			} 
		}	

		public VerticalDraggableCamera CameraDrag
		{
			get { return _cameraDrag; }
		}	

		public DealsModule DealsModule
		{
			get { return _dealsModule; }
		}

		public TimeJumpsModule TimeJumpsModule
		{
			get { return _timeJumpsModule; }
		}

		public InAppPurchasesModule InAppPurchasesModule
		{
			get { return _inAppPurchasesModule; }
		}

		public EconomyView EconomyView
		{
			get { return _economyView; }
		}
		#endregion

		#region Events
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
		#endregion

		#region Methods
		public NoHardCurrencyScreen Show(double hardCurrencyNeeded)
		{
			
			// Reading Screen creates the instance if needed; a screen that is already visible
			// returns false, which skips locking and registering a second time.
			if(Screen.Show(hardCurrencyNeeded))
			{
				_cameraDrag.MovementLocked = true;
				ViewManager.Add(_screen);
			}
			// The instance is returned even when Show returned false.
			return _screen;
		}

		public void HideStart()
		{
			ViewManager.Remove(_screen);	
		}

		public void HideEnd()
		{
			Destroy(_screen.gameObject);
			// Clearing the reference makes the next Show build a fresh screen from the prefab.
			_screen = null;
			_cameraDrag.MovementLocked = false;
		}
		#endregion
	}
}
