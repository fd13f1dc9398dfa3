/*
 * Slides a notice in whenever any mission completes, keeps it up for two seconds and then slides
 * it back out. Tapping it can instead open the daily missions view. Mission.OnComplete stores the
 * mission and shows the notice at once, unless the current screen is boxing_bag or drum; in that
 * case showing waits on ViewManager.OnScreenBeforeChange until the next screen is neither of
 * those. Show and Hide toggle _isVisible and share one tweener, killing any running tween before
 * starting the next. OnNotice reports the mission's Completed flag and whether the player tapped
 * through (true) or the notice timed out (false).
 */
using DG.Tweening;
using MEC;
using System;
using TMPro;
using UnityEngine;
using I2.Loc;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon
{
	public class DailyMissionsNoticePanel : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		[BoxGroup("Views Dependencies", showLabel: true)]
		private DailyMissionsView _dailyMissionsView;

		[SerializeField]
		[BoxGroup("UI", showLabel: true)]
		private RectTransform _noticePanel;

		[SerializeField]
		[BoxGroup("UI", showLabel: true)]
		private RectTransform _noticeMessagePanel;

		[SerializeField]
		[BoxGroup("UI", showLabel: true)]
		private TMP_Text _messageText;
		#endregion

		#region Events
		public event Action<bool, bool> OnNotice;
		#endregion

		private bool _isVisible;

		private Tweener _panelTweener;

		private Mission _mission;

		#region MonoBehaviour's Methods
		private void OnDestroy()
		{
			Mission.OnComplete -= Mission_OnComplete;
			ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
			// Each link of the chain is checked so that unsubscribing cannot throw if any part is
			// missing during teardown.
			if (_dailyMissionsView != null && _dailyMissionsView.DailyMissionsModule != null && _dailyMissionsView.DailyMissionsModule.Controller != null)
			{
				_dailyMissionsView.DailyMissionsModule.Controller.OnAllMissionsComplete -= DailyMissionsController_OnAllMissionsComplete;
			}
		}

		private void Start()
		{
			Mission.OnComplete += Mission_OnComplete;
			// Unlike OnDestroy, this assumes the view, its module and its controller are all set
			// when Start runs.
			_dailyMissionsView.DailyMissionsModule.Controller.OnAllMissionsComplete += DailyMissionsController_OnAllMissionsComplete;
		}
		#endregion

		#region Setup
		private void Setup(Mission mission)
		{
			_mission = mission;
		}
		#endregion

		#region Timing
		private void AutoHide()
		{
			// If GoToDailyMissions already hid the notice, the delayed call finds _isVisible false
			// and does nothing, so OnNotice is not raised twice for one showing.
			if (_isVisible)
			{
				if (OnNotice != null)
					OnNotice(_mission.Completed, false);
				
				Hide();
			}
		}
		#endregion

		#region Event Handlers
		private void Mission_OnComplete(Mission mission)
		{
			Setup(mission);

			if(ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || ViewManager.CurrentScreen == ViewManager.EScreen.drum)
			{
				// The handler unsubscribes itself once it fires for an allowed screen, so the
				// deferred Show runs on the first change away from these screens.
				ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
			}
			else
			{
				Show();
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

		private void DailyMissionsController_OnAllMissionsComplete()
		{
			// Show resets the text to the single-mission message, so this text only stays if this
			// handler runs after Show.
			_messageText.text = ScriptLocalization.Get("Mission.Notice.All");
		}
		#endregion

		#region Methods
		public void Show()
		{
			// The text and the sound are applied on every call, even when the notice is already
			// visible, so a second completion replays the sound without restarting the slide.
			_messageText.text = ScriptLocalization.Get("Mission.Notice");
			Singleton<GameAudioController>.Instance.PlayMissionCompleteSound();

			if (!_isVisible)
			{
				_isVisible = true;

				if (_panelTweener != null)
					_panelTweener.Kill();

				_noticePanel.gameObject.SetActive(true);
				// The message slides to x = 32 over 0.2 s, and only then is AutoHide scheduled for
				// 2 s later, tied to the message panel's GameObject.
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(32, 0.2f)
					.OnComplete
					(
						() =>
						{
							_panelTweener = null;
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

				// Deactivating the panel and clearing the mission and text wait for the slide back
				// to x = 342 to finish. A Show during the slide-out kills this tween, so that
				// clearing never runs.
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(342, 0.2f)
					.OnComplete
					(
						() =>
						{
							_panelTweener = null;
							_noticePanel.gameObject.SetActive(false);
							_mission = null;
							_messageText.text = null;
						}
					);
			}
		}

		public void GoToDailyMissions()
		{
			if (_isVisible)
			{
				if (OnNotice != null)
					OnNotice(_mission.Completed, true);
				
				ViewManager.HideAll();
				_dailyMissionsView.Show();
				Hide();
			}
		}
		#endregion
	}
}
