// Stand-in for Prime31's Google In-App Billing plugin events and purchase data (GoogleIABManager,
// GooglePurchase, GoogleSkuInfo), written for this project's callers.
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>The billing events. GoogleIAB raises them synchronously, from inside the call that caused them.</summary>
	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported()
		{
			if (billingSupportedEvent != null)
				billingSupportedEvent();
		}

		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null)
				queryInventorySucceededEvent(purchases, skus);
		}

		internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			if (purchaseSucceededEvent != null)
				purchaseSucceededEvent(purchase);
		}

		internal static void RaisePurchaseFailed(string error, int response)
		{
			if (purchaseFailedEvent != null)
				purchaseFailedEvent(error, response);
		}

		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			if (consumePurchaseSucceededEvent != null)
				consumePurchaseSucceededEvent(purchase);
		}

		internal static void RaiseConsumePurchaseFailed(string error)
		{
			if (consumePurchaseFailedEvent != null)
				consumePurchaseFailedEvent(error);
		}
	}

	public class GooglePurchase
	{
		public string orderId;
		public string productId;
		public string purchaseToken;
		public string developerPayload;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public long priceAmountMicros;
	}
}
