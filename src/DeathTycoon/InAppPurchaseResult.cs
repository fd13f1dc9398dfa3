/*
 * Immutable value describing the outcome of an in-app purchase: a success flag, transaction and
 * receipt details, a product id, and the price currency and amount. InAppPurchasesController fills
 * it from the store plugin's result and hands it to OnInAppPurchaseEnd subscribers. Fields are set
 * only in the constructor and read through getters.
 */
#region Namespaces

#endregion //Namespaces

namespace com.RalleVel.DeathTycoon
{
	/// <summary>
	/// Because this is a struct, a default value has IsSuccess false, every string null and an
	/// amount of zero.
	/// </summary>
	public struct InAppPurchaseResult
	{
		private bool _isSuccess;

		private string _transactionName;
		private string _transactionId;

		private string _transactionServer;
		private string _transactionReceipt;
		private string _transactionReceiptSignature;
		private string _transactionArea;

		private string _productId;
		private string _currencyType;
		private float _currencyAmmount;

		////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public InAppPurchaseResult (
			bool isSuccess,
			string transactionName,
			string transactionId,
			string transactionServer,
			string transactionReceipt,
			string transactionReceiptSignature,
			string transactionArea,
			string productId,
			string currencyType,
			float currencyAmmount)
		{
			// Each field takes the parameter of the same name; the assignment order differs from
			// the parameter order, so match by name when adding fields.
			_isSuccess = isSuccess;
			_transactionName = transactionName;
			_transactionServer = transactionServer;
			_transactionReceipt = transactionReceipt;
			_transactionReceiptSignature = transactionReceiptSignature;
			_transactionArea = transactionArea;
			_transactionId = transactionId;
			_productId = productId;
			_currencyType = currencyType;
			_currencyAmmount = currencyAmmount;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////////////
		///
		public bool IsSuccess { get { return _isSuccess; } }
		public string TransactionName { get { return _transactionName; } }
		public string TransactionId { get { return _transactionId; } }
		public string TransactionServer { get { return _transactionServer; } }
		public string TransactionReceipt { get { return _transactionReceipt; } }
		public string TransactionReceiptSignature { get { return _transactionReceiptSignature; } }
		public string TransactionArea { get { return _transactionArea; } }
		public string ProductId { get { return _productId; } }
		public string CurrencyType { get { return _currencyType; } }
		public float CurrencyAmmount { get { return _currencyAmmount; } }
		////////////////////////////////////////////////////////////////////////////////////////////////////////////
	}
}
