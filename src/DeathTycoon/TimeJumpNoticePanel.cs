/*
 * Shows a sliding notice for each time jump bought in the store, giving the jump's name and its
 * soft-currency reward, and hides it two seconds after the slide-in. Unlike the boost notice, it
 * appears at once on any screen. Show moves the message panel to x 32 and Hide moves it to x 342,
 * each over 0.2 s; the jump and text are cleared once the panel is hidden.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;
using DG.Tweening;
using MEC;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
	public class TimeJumpNoticePanel : BetterBehaviour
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
		[BoxGroup("UI")]
		private TimeJumpsModule _timeJumpsModule;
		[SerializeField]
		[BoxGroup("UI")]
		private RectTransform _noticePanel;
		[SerializeField]
		[BoxGroup("UI")]
		private RectTransform _noticeMessagePanel;
		[SerializeField]
		[BoxGroup("UI")]
		private TMP_Text _messageText;

		private TimeJump _timeJump;
		private bool _isVisible;
		private Tweener _panelTweener;
		#endregion

		#region MONOBEHAVIOUR
		private void OnDestroy()
		{
			StoreScreen.OnTimeJumpPurchase -= StoreView_OnTimeJumpPurchase;
		}

		private void Start()
		{
			StoreScreen.OnTimeJumpPurchase += StoreView_OnTimeJumpPurchase;
		}
		#endregion

		#region INIT_STUFFS
		private void Setup(TimeJump timeJump)
		{
			_timeJump = timeJump;
		}
		#endregion

		#region UPDATE_STUFFS
		#endregion

		#region CALLBACKS
		private void StoreView_OnTimeJumpPurchase(TimeJump timeJump)
		{
			Setup(timeJump);
			Show();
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
			// The reward is computed from the time jumps module at show time; <br> and <sprite
			// name=SoftCurrency> are TextMesh Pro rich-text tags for a line break and an inline
			// sprite.
			_messageText.text = $"{_timeJump.Name}<br>+<sprite name=SoftCurrency>{_timeJump.GetReward(_timeJumpsModule).FormatWithSuffix()}";

			// A purchase made while the panel is visible only updates the text, and the hide timer
			// from the earlier show still runs.
			if (!_isVisible)
			{
				_isVisible = true;
				if (_panelTweener != null)
				{
					_panelTweener.Kill();
				}
				_noticePanel.gameObject.SetActive(true);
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
					_timeJump = null;
					_messageText.text = null;
				});
			}
		}
		#endregion
	}
}
