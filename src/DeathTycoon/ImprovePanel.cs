/*
 * One row in the improvements list. ImprovesScreen calls Setup with itself and an Improve, and the
 * row fills in name, icon, description and cost; an Improve with no target is shown as applying to
 * all generators. It subscribes to the improve, the purchase currency view, the ImprovesView
 * enable changes and localization. Currency and enable changes rerun SetButtonInteractable. When
 * the improvement is applied, the row destroys itself and passes its list index to the screen so
 * the rows below can slide up.
 */
namespace com.RalleVel.DeathTycoon
{
	using DG.Tweening;
	using com.RalleVel.GameFramework;
	using com.RalleVel.GameFramework.Generators;
	using com.RalleVel.GameFramework.Generators.Improves;
	using I2.Loc;
	using MEC;
	using UnityEngine;
	using UnityEngine.UI;

	using TMPro;

	public class ImprovePanel : BetterBehaviour
	{
		#region Serialized Fields
		[SerializeField]
		private TMP_Text _targetNameText = default;
		[SerializeField]
		private Image _image = default;
		[SerializeField]
		private Button _purchaseButton = default;
		[SerializeField]
		private TMP_Text _descriptionText = default;
		[SerializeField]
		private TMP_Text _purchaseCostText = default;
		[SerializeField]
		private Image _notifyIcon = default;
		#endregion
		#region Non Serialized Fields
		ImprovesScreen _screen = default;
		Improve _improvement = default;
		private int _lastGlobalIndexNotified = -1;
		#endregion
		#region Properties
		public Improve Improvement => _improvement;
		public Button PurchaseButton => _purchaseButton;
		#endregion
		#region Events Handlers
		private void OnEnable()
		{
			// The null check skips this before Setup has given the row an improvement. After
			// Setup, the re-enabled row re-adds the subscriptions removed in OnDisable.
			if (_improvement != null)
			{
				SetButtonInteractable();
				_improvement.OnImprovementApplied += ImproveInfo_OnImprovementApplied;
				_screen.Context.PurchaseCurrencyView.OnCurrencyChange += PurchaseCurrencyView_OnCurrencyChange;
				_screen.Context.OnEnableChange += ImprovesView_OnEnableChange;
			}
		}
		private void OnDisable()
		{
			if (_improvement != null)
				_improvement.OnImprovementApplied -= ImproveInfo_OnImprovementApplied;
			if (_screen.Context)
				_screen.Context.PurchaseCurrencyView.OnCurrencyChange -= PurchaseCurrencyView_OnCurrencyChange;
			if (_screen != null)
				_screen.Context.OnEnableChange -= ImprovesView_OnEnableChange;
			if (_notifyIcon != null)
				_notifyIcon.gameObject.SetActive(false);
		}
		private void OnDestroy()
		{
			if (_improvement != null)
				_improvement.OnImprovementApplied -= ImproveInfo_OnImprovementApplied;
			if (_screen.Context.PurchaseCurrencyView)
				_screen.Context.PurchaseCurrencyView.OnCurrencyChange -= PurchaseCurrencyView_OnCurrencyChange;
			if (_screen != null)
				_screen.Context.OnEnableChange -= ImprovesView_OnEnableChange;
			// The localization handler is attached in Setup, and this is the only place it is
			// removed, so it stays attached while the row is disabled.
			LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
		}
		#endregion
		#region Events Functions
		public void Setup(ImprovesScreen screen, Improve improvement)
		{
			_screen = screen;
			_improvement = improvement;
			_targetNameText.text = _improvement.Target == null ? ScriptLocalization.Get("Improves.AllGenerators.Title") : _improvement.Target.Model.Name;
			_image.sprite = improvement.Target == null ? _screen.Context.GeneratorsView.AllGeneratorsIcon : improvement.Target.Model.Icon;
			// The all-generators text receives only the multiplier; the single-generator text
			// receives the multiplier and the target's name.
			_descriptionText.text = improvement.Target == null ? string.Format(ScriptLocalization.Get("Improves.AllGenerators.Description"), improvement.PowerMultipier) : string.Format(ScriptLocalization.Get("Improves.Generator.Description"), improvement.PowerMultipier, improvement.Target.Model.Name);
			// The cost is prefixed with a TextMeshPro sprite tag and shortened by
			// FormatWithSuffix.
			_purchaseCostText.text = string.Format("<sprite name=\"SoftCurrency\">{0}", BigNumbersHelper.FormatWithSuffix(improvement.PurchaseCost));
			SetButtonInteractable();
			_improvement.OnImprovementApplied += ImproveInfo_OnImprovementApplied;
			_screen.Context.PurchaseCurrencyView.OnCurrencyChange += PurchaseCurrencyView_OnCurrencyChange;
			LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
			_screen.Context.OnEnableChange += ImprovesView_OnEnableChange;
		}
		private void ImprovesView_OnEnableChange() => SetButtonInteractable();
		/// <summary>
		/// Unity delays Destroy until the end of the frame, so the call to the screen below still
		/// runs.
		/// </summary>
		private void ImproveInfo_OnImprovementApplied(int listIndex)
		{
			Destroy(gameObject);
			_screen.ImproveDestroyed(listIndex);
		}
		private void PurchaseCurrencyView_OnCurrencyChange() => SetButtonInteractable();
		private void LocalizationManager_OnLocalizeEvent()
		{
			_targetNameText.text = _improvement.Target == null ? ScriptLocalization.Get("Improves.AllGenerators.Title") : _improvement.Target.Model.Name;
			_descriptionText.text = _improvement.Target == null ? string.Format(ScriptLocalization.Get("Improves.AllGenerators.Description"), _improvement.PowerMultipier) : string.Format(ScriptLocalization.Get("Improves.Generator.Description"), _improvement.PowerMultipier, _improvement.Target.Model.Name);
		}
		private void SetButtonInteractable()
		{
			// The button is enabled only while the view is enabled and the currency can cover the
			// cost. The notify icon is shown only for such affordable rows whose global index is
			// past the view's NewImproveGlobalIndex.
			_purchaseButton.Enabled = _screen.Context.Enabled && _screen.Context.PurchaseCurrencyView.CanSpend(_improvement.PurchaseCost);
			_notifyIcon.gameObject.SetActive(_purchaseButton.Enabled && _improvement.GlobalIndex > _screen.Context.NewImproveGlobalIndex);
		}
		public void Purchase()
		{
			// The cost is read once, so the same amount that was checked is the amount subtracted
			// after the purchase call.
			double purchaseCost = _improvement.PurchaseCost;
			if (_screen.Context.PurchaseCurrencyView.CanSpend(purchaseCost))
			{
				_screen.Context.ImproveGeneratorsModule.Controller.PurchaseImprovement(_improvement.GlobalIndex);
				_screen.Context.PurchaseCurrencyView.Substract(purchaseCost);
				GameAudioController.Instance.PlayBuyRecipeSound();
			}
		}
		public void PurchaseWarning() => GameAudioController.Instance.PlayWarningSound();
		#endregion
	}
}
