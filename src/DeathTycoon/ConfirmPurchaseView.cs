/*
 * Owns at most one ConfirmPurchaseScreen, loaded from Resources and parented under this view the
 * first time Screen is read. The screen is destroyed after every hide and rebuilt on demand, so
 * subscribers are kept in private events and attached to each new instance. The public event
 * accessors also attach handlers directly to a screen that is already live.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class ConfirmPurchaseView : BetterBehaviour
	{
		[SerializeField]
		private NoHardCurrencyView _noHardCurrencyView;

		private ConfirmPurchaseScreen _screen;

		public ConfirmPurchaseScreen Screen
		{
			get
			{
				// After HideEnd sets _screen to null, the next read creates a fresh screen from
				// the prefab.
				if(_screen == null)
				{
					ConfirmPurchaseScreen screenPrefab = Resources.Load<ConfirmPurchaseScreen>("ConfirmPurchaseScreen");
					_screen = Instantiate(screenPrefab, Transform);
					_screen.Setup(this);

					// Handlers added before this screen existed are copied onto the new instance
					// here.
					_screen.OnShow += _onShow;
					_screen.OnHide += _onHide;
					_screen.OnConfirm += _onConfirm;
				}

				return _screen;
			}
		}

		public NoHardCurrencyView NoHardCurrencyView
		{
			get
			{
				return _noHardCurrencyView;
			}
		}

		private event Action _onShow;

		private event Action _onHide;

		private event Action _onConfirm;

		public event Action OnShow
		{
			// The handler is stored for screens created later and is also added to the current
			// screen, if there is one.
			add
			{
				_onShow += value;

				if(_screen != null)
				{
					_screen.OnShow += value;
				}
			}
			remove
			{
				_onShow -= value;

				if(_screen != null)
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

				if(_screen != null)
				{
					_screen.OnHide += value;
				}
			}
			remove
			{
				_onHide -= value;

				if(_screen != null)
				{
					_screen.OnHide -= value;
				}
			}
		}

		public event Action OnConfirm
		{
			add
			{
				_onConfirm += value;

				if(_screen != null)
				{
					_screen.OnConfirm += value;
				}
			}
			remove
			{
				_onConfirm -= value;

				if(_screen != null)
				{
					_screen.OnConfirm -= value;
				}
			}
		}

		public ConfirmPurchaseScreen Show(string title, Sprite purchaseIcon, string content, string confirmButton)
		{
			// The screen is registered only when Show actually made it visible; a repeated call
			// while it is open returns the same screen without registering it again.
			if(Screen.Show(title, purchaseIcon, content, confirmButton))
			{
				ViewManager.Add(_screen);
			}

			return _screen;
		}

		public void Hide()
		{
			// Does nothing if no screen has been created.
			if(_screen != null)
			{
				_screen.Hide();
			}
		}

		/// <summary>
		/// Called by the screen at the start of its Hide.
		/// </summary>
		public void HideStart()
		{
			ViewManager.Remove(_screen);
		}

		/// <summary>
		/// Called by the screen after its hide animation finishes.
		/// </summary>
		public void HideEnd()
		{
			Destroy(_screen.gameObject);

			_screen = null;
		}
	}
}
