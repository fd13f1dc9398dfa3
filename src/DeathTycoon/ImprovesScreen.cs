/*
 * Scrollable screen that lists the current improvements. Setup stores the ImprovesView context and
 * starts a MEC coroutine that adds one ImprovePanel per frame, stacked downward in fixed steps.
 * Show subscribes to the context and progression events and animates the character panel in. Hide
 * removes those subscriptions, stops the setup coroutine, and is bracketed by the context's
 * HideStart and HideEnd. Applied improvements remove their rows, ReorderList slides the later rows
 * up, and each new improvement is added as a row at the bottom.
 */
namespace com.RalleVel.DeathTycoon
{
	using DG.Tweening;
	using com.RalleVel.GameFramework;
	using com.RalleVel.GameFramework.Generators.Improves;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using MEC;

	using TMPro;

	public class ImprovesScreen : ScreenBehaviour
	{
		/// <summary>
		/// Layout constants in content units: the offset from the top, the height of one row, and
		/// the space left below the last row.
		/// </summary>
		private const float IMPROVES_CONTENT_TOP = 100.0f;
		private const float IMPROVE_PANEL_HEIGHT = 265.0f;
		private const float IMPROVES_CONTENT_BOTTOM = 196.0f;

		#region Serialized Fields
		[SerializeField]
		private RectTransform _improvesPanel = default;
		[SerializeField]
		private RectTransform _characterPanel = default;
		[SerializeField]
		private ScrollRect _improvesScrollRect = default;
		[SerializeField]
		private Button _improveAllButton = default;
		[SerializeField]
		private TMP_Text _improveAllPurchaseCostText = default;
		[SerializeField]
		private RectTransform _improvesPanelsContent = default;
		[SerializeField]
		private ImprovePanel _improvePanelPrefab = default;
		#endregion

		#region Non Serialized Fields
		private ImprovesView _context = default;
		/// <summary>
		/// Guards Show and Hide so the subscriptions are added and removed only once per visible
		/// period.
		/// </summary>
		private bool _isVisible = default;
		/// <summary>
		/// True only while ImproveAll runs. It changes the row position formula in CreatePanel, and
		/// it stops per-row reordering because ImproveAll does one reorder at the end.
		/// </summary>
		private bool _isImprovingAll = default;
		CoroutineHandle _setupCoroutine = default;

		#endregion
		#region Propeties
		public ImprovesView Context => _context;
		public bool IsVisible => _isVisible;
		public ScrollRect ImprovesScrollRect => _improvesScrollRect;
		public RectTransform ImprovesPanelsContent => _improvesPanelsContent;
		public override event Action OnShow;
		public override event Action OnHide;
		#endregion

		#region Unity Events Functions
		private void OnDestroy()
		{
			_context.ImproveGeneratorsModule.Progression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementCreated;
			if (_context != null)
			{
				_context.OnEnableChange -= Context_OnEnableChange;
				_context.OnCanPurchaseChange -= Context_OnCanPurchaseChange;
				_context.OnPurchaseAllImprovesCostChange -= Context_OnPurchaseAllImprovesCostChange;
			}
		}
		#endregion
		#region Events Functions
		/// <summary>
		/// Tweens every child from indexList onward up by positions × 265 over 0.1 s. For example,
		/// 3 positions move each row 795 units.
		/// </summary>
		private void ReorderList(int indexList, int positions = 1)
		{
			float yMovement = positions * IMPROVE_PANEL_HEIGHT;
			for (int i = indexList; i < _improvesPanelsContent.childCount; i++)
			{
				RectTransform child = _improvesPanelsContent.GetChild(i) as RectTransform;
				child.DOAnchorPosY(child.anchoredPosition.y + yMovement, 0.1f);
			}
		}
		private void CreatePanel(Improve improve)
		{
			var improvementPanel = Instantiate(_improvePanelPrefab, _improvesPanelsContent);
			// childCount already includes the new row. With 4 children, a normal call places it at
			// -(100 + 265×2) = -630; during ImproveAll it goes to -(100 + 265×3) = -895.
			float yPosition = -(IMPROVES_CONTENT_TOP + (IMPROVE_PANEL_HEIGHT * (_improvesPanelsContent.childCount - (_isImprovingAll ? 1 : 2))));
			RectTransform improvementPanelTransform = (RectTransform)improvementPanel.Transform;
			improvementPanelTransform.anchoredPosition = new Vector2(improvementPanelTransform.anchoredPosition.x, yPosition);
			improvementPanel.Setup(this, improve);
		}
		/// <summary>
		/// Only the newly created improvement gets a row; the applied one is ignored here.
		/// </summary>
		private void ImproveGeneratorsProgression_OnImprovementCreated(Improve improve, Improve createdImprove) => CreatePanel(createdImprove);
		private void Context_OnEnableChange() => _improveAllButton.Enabled = _context.Enabled && _context.CanPurchase;
		private void Context_OnCanPurchaseChange() => _improveAllButton.Enabled = _context.Enabled && _context.CanPurchase;
		private void Context_OnPurchaseAllImprovesCostChange() => _improveAllPurchaseCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", BigNumbersHelper.FormatWithSuffix(_context.PurchaseAllImprovesCost));
		/// <summary>
		/// Yields between rows so the building is spread over frames. Content height grows to 100 +
		/// 265n + 196 after n rows, so 3 rows give 1091.
		/// </summary>
		private IEnumerator<float> DoSetup()
		{
			float top = IMPROVES_CONTENT_TOP;
			for (int i = 0; i < _context.ImproveGeneratorsModule.Progression.CurrentImprovements.Length; i++)
			{
				ImprovePanel improvePanel = Instantiate(_improvePanelPrefab, _improvesPanelsContent);
				RectTransform improvePanelTransform = (RectTransform)improvePanel.Transform;
				improvePanelTransform.anchoredPosition = new Vector2(improvePanelTransform.anchoredPosition.x, -top);
				improvePanel.Setup(this, _context.ImproveGeneratorsModule.Progression.CurrentImprovements[i]);
				top += IMPROVE_PANEL_HEIGHT;
				_improvesPanelsContent.sizeDelta = new Vector2(_improvesPanelsContent.sizeDelta.x, top + IMPROVES_CONTENT_BOTTOM);
				yield return 0.0f;
			}
		}
		public override bool Show()
		{
			if (!_isVisible)
			{
				_isVisible = true;
				// The character panel starts pushed below by its own height. After 0.25 s it is
				// activated and eased up to -30 with an overshoot.
				_characterPanel.anchoredPosition = new Vector2(_characterPanel.anchoredPosition.x, -_characterPanel.sizeDelta.y);
				// Scrolls the list to its top, where 1 is the top in ScrollRect.
				_improvesScrollRect.verticalNormalizedPosition = 1.0f;
				_context.ImproveGeneratorsModule.Progression.OnImprovementApplied += ImproveGeneratorsProgression_OnImprovementCreated;
				_context.OnEnableChange += Context_OnEnableChange;
				_context.OnCanPurchaseChange += Context_OnCanPurchaseChange;
				_context.OnPurchaseAllImprovesCostChange += Context_OnPurchaseAllImprovesCostChange;
				_improveAllButton.Enabled = _context.Enabled && _context.CanPurchase;
				_improveAllPurchaseCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", BigNumbersHelper.FormatWithSuffix(_context.PurchaseAllImprovesCost));
				_improvesPanel.gameObject.SetActive(true);
				Timing.CallDelayed(0.25f, () => 
				{ 
					_characterPanel.gameObject.SetActive(true);
					_characterPanel.DOAnchorPosY(-30.0f, 0.2f).SetEase(Ease.OutBack);
				}, gameObject);
				if (OnShow != null)
					OnShow();
				return true;
			}
			return false;
		}
		public override void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				_context.HideStart();
				_improvesPanel.gameObject.SetActive(false);
				_context.ImproveGeneratorsModule.Progression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementCreated;
				_context.OnEnableChange -= Context_OnEnableChange;
				_context.OnCanPurchaseChange -= Context_OnCanPurchaseChange;
				_context.OnPurchaseAllImprovesCostChange -= Context_OnPurchaseAllImprovesCostChange;
				// Stops the setup coroutine in case rows are still being built.
				Timing.KillCoroutines(_setupCoroutine);
				_context.HideEnd();
				if (OnHide != null)
					OnHide();
			}
		}
		
		public void Setup(ImprovesView context)
		{
			_context = context;
			// Reads CurrentImprovements[0], so Setup needs at least one current improvement.
			_improveAllPurchaseCostText.text = string.Format("<sprite name=\"SoftCurrency\" tint=\"1\">{0}", BigNumbersHelper.FormatWithSuffix(_context.ImproveGeneratorsModule.Progression.CurrentImprovements[0].PurchaseCost));
			_setupCoroutine = Timing.RunCoroutine(DoSetup());
		}
		public void ImproveDestroyed(int indexList)
		{
			if (!_isImprovingAll)
				ReorderList(indexList);
		}
		public void ImproveAll()
		{
			if (_context.CanPurchase)
			{
				_isImprovingAll = true;
				// Buys from the first listed improvement up to the last affordable one, limited by
				// the available currency. toGlobalIndex is passed by ref and may be changed by the
				// call. The returned total is subtracted, and the rows are then moved up by that
				// returned toGlobalIndex in a single reorder.
				int fromGlobalIndex = _context.ImproveGeneratorsModule.Progression.CurrentImprovements[0].GlobalIndex;
				int toGlobalIndex = _context.LastAffordableImproveGlobalIndex;
				double purchaseCost = _context.ImproveGeneratorsModule.Controller.PurchaseImprovements(fromGlobalIndex, _context.PurchaseCurrencyView.GetAvailableValue(), ref toGlobalIndex);
				_context.PurchaseCurrencyView.Substract(purchaseCost);
				ReorderList(0, toGlobalIndex);
				GameAudioController.Instance.PlayBuyRecipeSound();
				_isImprovingAll = false;
			}
		}
		public void PurchaseWarning() => GameAudioController.Instance.PlayWarningSound();
		#endregion
	}
}
