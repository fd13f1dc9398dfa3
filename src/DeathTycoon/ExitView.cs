/*
 * Opens the quit dialog when Escape is pressed, by registering with the update manager and
 * checking the key on each update. The dialog screen is loaded from Resources on first use and
 * destroyed when hidden. While it is shown, this view keeps it registered with ViewManager and
 * keeps camera dragging locked.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ExitView : BetterBehaviour, IUpdatable
	{
		private event Action _onShow;
		private event Action _onHide;

		[SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
		private VerticalDraggableCamera _cameraDrag;

		private UpdateNodeInfo _updateNode;
		private ExitScreen _screen;

		public ExitScreen Screen
		{
			get
			{
				if (_screen == null)
				{
                    ExitScreen exitPrefab = Resources.Load<ExitScreen>("ExitScreen");
					_screen = Instantiate(exitPrefab, Transform);
					_screen.Setup(this);
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
				}
					
				return _screen;
			}
		}

        /// <summary>
        /// Subscribers are kept so the Screen getter can attach them to each newly created screen,
        /// as well as to the current one.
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

		public UpdateNodeInfo UpdateNode
		{
			get
			{
				return _updateNode;
			}
			set
			{
				_updateNode = value;
			}
		}

		private void OnDestroy()
		{
			// Removal is attempted only while an update manager instance still exists.
			if(Singleton<UpdateManager>.HasInstance)
			{
				Singleton<UpdateManager>.Instance.Remove(this);
			}
		}

		private void Start()
		{
			Singleton<UpdateManager>.Instance.Add(this);
		}

		public void OnUpdate()
		{
			// Pressing Escape while the dialog is already visible does nothing, since Screen.Show
			// then returns false.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Show();
			}
		}

		public void Show()
		{
			if (Screen.Show())
			{
				ViewManager.Add(_screen);
				_cameraDrag.MovementLocked = true;
			}
		}

		public void HideStart()
		{
			ViewManager.Remove(Screen);
		}

		/// <summary>
		/// Clearing _screen lets the Screen getter build a fresh dialog next time.
		/// </summary>
		public void HideEnd()
		{
			_cameraDrag.MovementLocked = false;
			Destroy(_screen.gameObject);
			_screen = null;
		}
	}
}
