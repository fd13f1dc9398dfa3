/*
 * Shows a sliding notice naming a temporary boost whenever the store reports a time boost
 * purchase, then hides it two seconds after the slide-in finishes. A purchase made on the
 * boxing_bag or drum screen waits until the view manager announces a change to another screen. The
 * panel moves to x 32 to show and to x 342 to hide, each over 0.2 s, and the boost and text are
 * cleared once it is hidden.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using DG.Tweening;
using MEC;
using I2.Loc;

namespace com.RalleVel.DeathTycoon
{
	public class TimeBoostNoticePanel : BetterBehaviour
	{
		#region CUSTOM_TYPES
		#endregion

		#region EVENTS
		#endregion

		#region EDITOR_CONFIGS
		#endregion

		#region CONSTS
		#endregion

		#region FIELDS_&_PROPERTIES
		[SerializeField]
		private RectTransform _noticePanel;
		[SerializeField]
		private RectTransform _noticeMessagePanel;
		[SerializeField]
		private TMP_Text _messageText;

		private TemporaryBoost _timeBoost;
		private bool _isVisible;
		private Tweener _panelTweener;
		#endregion

		#region MONOBEHAVIOUR
		private void OnDestroy()
		{
			StoreScreen.OnTimeBoostPurchase -= StoreView_OnTimeBoostPurchase;
			// Also removes a deferred show still pending from a purchase made on boxing_bag or
			// drum.
			ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
		}

		private void Start()
		{
			StoreScreen.OnTimeBoostPurchase += StoreView_OnTimeBoostPurchase;
		}
		#endregion

		#region INIT_STUFFS
		private void Setup(TemporaryBoost timeBoost)
		{
			_timeBoost = timeBoost;
		}
		#endregion

		#region UPDATE_STUFFS
		#endregion

		#region CALLBACKS
		private void StoreView_OnTimeBoostPurchase(TemporaryBoost timeBoost)
		{
			Setup(timeBoost);
			if (ViewManager.CurrentScreen == ViewManager.EScreen.boxing_bag || 
				ViewManager.CurrentScreen == ViewManager.EScreen.drum)
			{
				ViewManager.OnScreenBeforeChange += ViewManager_OnScreenBeforeChange;
			}
			else
			{
				Show();
			}
		}

		private void ViewManager_OnScreenBeforeChange(ViewManager.EScreen nextScreen)
		{
			if (nextScreen != ViewManager.EScreen.boxing_bag &&
				nextScreen != ViewManager.EScreen.drum)
			{
				ViewManager.OnScreenBeforeChange -= ViewManager_OnScreenBeforeChange;
				Show();
			}
		}
		#endregion

		#region METHODS
		public void Show()
		{
			// TimeBoost.Notice is a localized format string whose {0} receives the boost name; the
			// text is refreshed even while the panel is showing.
			_messageText.text = string.Format(ScriptLocalization.Get("TimeBoost.Notice"), _timeBoost.Name);

			if (!_isVisible)
			{
				_isVisible = true;
				if (_panelTweener != null)
				{
					_panelTweener.Kill();
				}
				_noticePanel.gameObject.SetActive(true);
				// The two-second hide timer starts only once the slide-in completes, and it is
				// tied to the message panel's GameObject.
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(32f, 0.2f).OnComplete(() =>
				{
					_panelTweener = null;
					// Hide in 2 secs
					Timing.CallDelayed(2f, Hide, _noticeMessagePanel.gameObject);
				});
			}
		}

		public void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				if (_panelTweener != null)
				{
					_panelTweener.Kill();
				}
				_panelTweener = _noticeMessagePanel.DOAnchorPosX(342f, 0.2f).OnComplete(() =>
				{
					_panelTweener = null;
					_noticePanel.gameObject.SetActive(false);
					_timeBoost = null;
					_messageText.text = null;
				});
			}
		}
		#endregion
	}
}
