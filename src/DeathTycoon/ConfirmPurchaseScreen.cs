/*
 * A purchase confirmation dialog: it fills in a title, an icon, body text and a confirm label,
 * fades in an overlay while the panel grows, and then pops in its buttons. Hide reverses the
 * animation, clears the content and reports to its owning ConfirmPurchaseView both when hiding
 * starts and when it ends. The owner must be set through Setup(ConfirmPurchaseView) before the
 * first Hide, because Hide calls into it. The _isVisible flag makes repeated Show or Hide calls do
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace com.RalleVel.DeathTycoon
{
	public class ConfirmPurchaseScreen : ScreenBehaviour
	{
		[SerializeField]
		private Image _overlayImage;
		[SerializeField]
		private RectTransform _confirmPurchasePanel;
		[SerializeField]
		private RectTransform _contentPanel;
		[SerializeField]
		private TMP_Text _titleText;
		[SerializeField]
		private Image _purchaseImage;
		[SerializeField]
		private TMP_Text _contentText;
		[SerializeField]
		private TMP_Text _confirmButtonText;
		[SerializeField]
		private Button _confirmButton;
		[SerializeField]
		private Button _closeButton;

		/// <summary>
		/// Owning view; Hide calls its HideStart right away and its HideEnd when the out-animation
		/// finishes.
		/// </summary>
		private ConfirmPurchaseView _context;

		private bool _isVisible;

		public override event Action OnShow;

		public override event Action OnHide;

		public event Action OnConfirm;

		public void Setup(ConfirmPurchaseView context)
		{
			_context = context;
		}

		public void Setup(string title, Sprite purchaseIcon, string content, string confirmButton)
		{
			_titleText.text = title;
			_purchaseImage.sprite = purchaseIcon;
			_contentText.text = content;
			_confirmButtonText.text = confirmButton;
		}

		/// <summary>
		/// The content is applied before the visibility check, so a call while the dialog is
		/// already shown still replaces the text and icon, even though it returns false.
		/// </summary>
		public bool Show(string title, Sprite purchaseIcon, string content, string confirmButton)
		{
			Setup(title, purchaseIcon, content, confirmButton);

			return Show();
		}

		public override bool Show()
		{
			// Returns true only on the change from hidden to visible; the view uses that result to
			// decide whether to register the screen with ViewManager.
			if(!_isVisible)
			{
				_isVisible = true;

				// The panel starts flat (Y scale 0) and grows to 1 over 0.3s with an OutBack
				// overshoot.
				_contentPanel.localScale = new Vector3(1, 0, 1);
				// The buttons stay inactive until the panel has finished growing, so they can't be
				// pressed mid-animation; the completion callback then scales them up from zero.
				_confirmButton.gameObject.SetActive(false);
				_closeButton.gameObject.SetActive(false);

				_overlayImage.gameObject.SetActive(true);
				_confirmPurchasePanel.gameObject.SetActive(true);

				_overlayImage.DOFade(0.8f, 0.2f);
				_contentPanel.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() => 
				{
					_confirmButton.RectTransform.localScale = Vector3.zero;
					_closeButton.RectTransform.localScale = Vector3.zero;

					_confirmButton.gameObject.SetActive(true);
					_closeButton.gameObject.SetActive(true);

					_confirmButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
					_closeButton.RectTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
				});

				// OnShow fires at once, not when the animation completes.
				if(OnShow != null)
				{
					OnShow();
				}

				return true;
			}

			return false;
		}

		public override void Hide()
		{
			if(_isVisible)
			{
				_isVisible = false;

				// The screen is removed from ViewManager before the 0.3s out-animation starts, not
				// after it.
				_context.HideStart();

				_confirmButton.gameObject.SetActive(false);
				_closeButton.gameObject.SetActive(false);

				_overlayImage.DOFade(0, 0.3f);
				_contentPanel.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() => 
				{
					_overlayImage.gameObject.SetActive(false);
					_confirmPurchasePanel.gameObject.SetActive(false);

					_titleText.text = string.Empty;
					_purchaseImage.sprite = null;
					_contentText.text = string.Empty;
					_confirmButtonText.text = string.Empty;
	    
					// HideEnd destroys this screen's GameObject and clears the view's reference,
					// so the next Show from the view builds a new instance.
					_context.HideEnd();
	    
					if(OnHide != null)
					{
						OnHide();
					}
				});
			}
		}

		/// <summary>
		/// Only plays the sound and raises OnConfirm; closing the dialog is left to the
		/// subscribers.
		/// </summary>
		public void Confirm()
		{
			GameAudioController.Instance.PlayGenericButtonSound();

			if(OnConfirm != null)
			{
				OnConfirm();
			}
		}
	}
}
