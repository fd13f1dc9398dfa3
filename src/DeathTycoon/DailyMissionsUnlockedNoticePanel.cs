/*
 * Shows a one-off notice when the side panel reports that daily missions are unlocked. When isNew
 * is true, it shows the notice, or defers it past the boxing_bag and drum screens through
 * ViewManager.OnScreenBeforeChange. When isNew is false, it destroys the panel and itself without
 * showing anything. Once shown, it hides after two seconds or when tapped, and Hide's completion
 * destroys both the panel and this component, so each instance can show at most once.
 */
using DG.Tweening;
using MEC;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class DailyMissionsUnlockedNoticePanel : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		private DailyMissionsView _dailyMissionsView;

		[SerializeField]
		private SidePanel _sidePanel;

		[SerializeField]
		private RectTransform _noticePanel;

		[SerializeField]
		private RectTransform _noticeMessagePanel;
		#endregion

		#region Events
		public event Action<bool> OnNotice;
		#endregion

		private bool _isVisible;

		private Tweener _panelTweener;

		#region MonoBehaviour's Methods
		private void OnDestroy()
		{
			// This is Unity's object truth test, which is false both for an unassigned reference
			// and for a destroyed one.
			if (_sidePanel)
			{
				_sidePanel.OnDailyMissionsUnlocked -= SidePanel_OnDailyMissionsUnlocked;
			}
			ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
		}

		private void Start()
		{
			_sidePanel.OnDailyMissionsUnlocked += SidePanel_OnDailyMissionsUnlocked;
		}
		#endregion

		#region Timing
		private void AutoHide()
		{
			if (_isVisible)
			{
				if (OnNotice != null)
					OnNotice(false);
				
				Hide();
			}
		}
		#endregion

		#region Event Handlers
		private void SidePanel_OnDailyMissionsUnlocked(bool isNew)
		{
			if(isNew)
			{
				if(ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
				{
					ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
				}
				else
				{
					Show();
				}
			}
			else
			{
				// This removes the notice outright, so later unlock events never reach this
				// component.
				Destroy(_noticePanel.gameObject);
				Destroy(this);
			}
		}

		private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
		{
			if(nextScreen != ViewManager.EScreen.boxing_bag && nextScreen != ViewManager.EScreen.drum)
			{
				ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
				Show();
			}
		}
		#endregion

		#region Methods
		public void Show()
		{
			if (!_isVisible)
			{
				_isVisible = true;

				if (_panelTweener != null)
					_panelTweener.Kill();

				_noticePanel.gameObject.SetActive(true);
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(32, 0.2f)
					.OnComplete
					(
						() =>
						{
							_panelTweener = null;
							// AutoHide runs 2 s after the slide-in ends and is tied to the message
							// panel's GameObject.
							Timing.CallDelayed(2f, AutoHide, _noticeMessagePanel.gameObject);
						}
					);
			}
		}

		public void Hide()
		{
			if (_isVisible)
			{	
				_isVisible = false;

				if (_panelTweener != null)
					_panelTweener.Kill();

				_panelTweener = _noticeMessagePanel.DOAnchorPosX(342, 0.2f)
					.OnComplete
					(
						() =>
						{
							_panelTweener = null;
							_noticePanel.gameObject.SetActive(false);
							// Both the panel and this component are destroyed, so Show cannot run
							// again after the first hide.
							Destroy(_noticePanel.gameObject);
							Destroy(this);
						}
					);
			}
		}

		public void GoToDailyMissions()
		{
			if (_isVisible)
			{
				if (OnNotice != null)
					OnNotice(true);
				
				ViewManager.HideAll();
				_dailyMissionsView.Show();
				Hide();
			}
		}
		#endregion
	}
}
