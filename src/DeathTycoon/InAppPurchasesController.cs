/*
 * Bridges the store plugin's client to the game. Init subscribes to the plugin's connection and
 * purchase-finished events and connects if needed, and the handlers turn those events into
 * OnConnect and OnInAppPurchaseEnd. Products are looked up by id, and PurchaseProduct consumes an
 * owned copy before requesting a new purchase. OnDestroy removes both subscriptions.
 */
#region Namespaces

using System;
using UnityEngine;

#endregion //Namespaces

namespace com.RalleVel.DeathTycoon
{
	public partial class InAppPurchasesController : MonoBehaviour 
	{
		#region Properties
		public bool IsConnected
		{
			get { return UM_InAppPurchaseManager.Client.IsConnected; }
		}
		#endregion //Properties

		#region Events
		public event Action OnConnect;
		public event Action<InAppPurchaseResult> OnInAppPurchaseEnd;
		#endregion //Events

		#region MonoBehaviour methods
		private void OnDestroy()
		{
			UM_InAppPurchaseManager.Client.OnServiceConnected -= UM_InAppPurchaseManager_OnServiceConnected;
			UM_InAppPurchaseManager.Client.OnPurchaseFinished -= UM_InAppPurchaseManager_OnPurchaseFinished;
		}
		#endregion //MonoBehaviour methods

		#region Methods
		private void UM_InAppPurchaseManager_OnPurchaseFinished(UM_PurchaseResult result)
		{
			// Successful purchases are consumed before listeners are told; nothing is consumed on
			// failure.
			if (result.isSuccess)
			{
				UM_InAppPurchaseManager.Client.Consume(result.product); 
			}
			if (OnInAppPurchaseEnd != null)
			{
                // When Google purchase info is present, the receipt, signature and SKU come from
                // it, with the product's currency code and actual price. Otherwise the receipt is
                // "{}", the signature "test", and the SKU and price come from the product's
                // Android id and template.
                bool isWeb = result.Google_PurchaseInfo != null;

				InAppPurchaseResult ippResult;
				// The product id goes into TransactionName, the server is fixed to "GOOGLE" and
				// the area to "IAP".
				ippResult = new InAppPurchaseResult(
					result.isSuccess,
					result.product.id,
					result.TransactionId,
					"GOOGLE",
					isWeb ? result.Google_PurchaseInfo.OriginalJson : "{}",
					isWeb ? result.Google_PurchaseInfo.Signature : "test",
					"IAP",
                    isWeb ? result.Google_PurchaseInfo.SKU: result.product.AndroidId,
                    isWeb ? result.product.CurrencyCode : result.product.AndroidTemplate.PriceCurrencyCode,
                    isWeb ? result.product.ActualPriceValue : result.product.AndroidTemplate.Price);
				OnInAppPurchaseEnd(ippResult);
			}
		}

		private void UM_InAppPurchaseManager_OnServiceConnected(UM_BillingConnectionResult result)
		{
			// A failed connection raises nothing.
			if (result.isSuccess && OnConnect != null)
			{
				OnConnect();
			}
		}

		/// <summary>
		/// Called from InAppPurchasesModule.InitComponents; each call adds both handlers again, so
		/// it should run once per instance.
		/// </summary>
		public void Init()
		{
			UM_InAppPurchaseManager.Client.OnServiceConnected += UM_InAppPurchaseManager_OnServiceConnected;
			UM_InAppPurchaseManager.Client.OnPurchaseFinished += UM_InAppPurchaseManager_OnPurchaseFinished;

			if (!UM_InAppPurchaseManager.Client.IsConnected)
			{
				UM_InAppPurchaseManager.Client.Connect();
			}
		}

		public UM_InAppProduct GetProduct(string productId)
		{
			return UM_InAppPurchaseManager.GetProductById(productId);
		}

		public string GetProductLocalizedPrice(string productId)
		{
			UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(productId);
			// Expects an id the manager knows, because the product is dereferenced without a
			// check.
			return product.LocalizedPrice;
		}

		public void PurchaseProduct(string productId)
		{
			// An owned copy is consumed first; the purchase request is sent either way.
			if (UM_InAppPurchaseManager.Client.IsProductPurchased(productId))
			{
				//already purchased
				UM_InAppPurchaseManager.Client.Consume(productId);
			}

			UM_InAppPurchaseManager.Client.Purchase(productId);
		}
		#endregion //Methods
	}
}
