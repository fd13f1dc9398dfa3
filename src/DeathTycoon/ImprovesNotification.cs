/*
 * Badge that shows itself while ImprovesView is enabled and an affordable improvement lies beyond
 * the last one marked as new. Start sets the first state from Enabled and CanPurchase. Later
 * enable or affordability changes reapply the index rule, and hiding the view turns the badge off.
 */
using com.RalleVel.DeathTycoon;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class ImprovesNotification : BetterBehaviour
	{
		[SerializeField]
		private ImprovesView _improvesView = default;
		private void OnDestroy()
		{
			if (_improvesView != null)
			{
				_improvesView.OnHide -= ImprovesView_OnHide;
				_improvesView.OnEnableChange -= ImprovesView_OnEnableChange;
				_improvesView.OnLastAffordableImproveChange -= ImprovesView_OnLastAffordableImproveChange;
			}
		}

		void Start()
		{
			this.gameObject.SetActive(GeneratorObjectivesController.CanClaimSomeReward);
			_improvesView.OnHide += ImprovesView_OnHide;
			_improvesView.OnEnableChange += ImprovesView_OnEnableChange;
			_improvesView.OnLastAffordableImproveChange += ImprovesView_OnLastAffordableImproveChange;
			this.gameObject.SetActive(_improvesView.Enabled && _improvesView.CanPurchase);
		}

		/// <summary>
		/// For example, a last affordable index of 7 and a new index of 5 show the badge; equal
		/// indices hide it.
		/// </summary>
		private void ApplyImprovesNotification() => this.gameObject.SetActive(_improvesView.Enabled && _improvesView.LastAffordableImproveGlobalIndex > _improvesView.NewImproveGlobalIndex);
		private void ImprovesView_OnHide() => this.gameObject.SetActive(false);
		private void ImprovesView_OnEnableChange() => ApplyImprovesNotification();
		private void ImprovesView_OnLastAffordableImproveChange() => ApplyImprovesNotification();
	}
}
