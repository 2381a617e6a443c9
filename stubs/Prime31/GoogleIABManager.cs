// Stand-in for Prime31's Google In-App Billing plugin events and purchase data (GoogleIABManager,
// GooglePurchase, GoogleSkuInfo), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	/// <summary>
	/// The billing events. GoogleIAB raises them synchronously, from inside the call that caused them,
	/// to the listeners that are still alive: a script whose object is gone (a fresh start of the
	/// engine in the same process) hears nothing.
	/// </summary>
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

		static IEnumerable<T> Live<T>(T handlers) where T : Delegate
		{
			if (handlers == null) return Enumerable.Empty<T>();
			return handlers.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object) || (UnityEngine.Object)h.Target != null).Cast<T>();
		}

		internal static void RaiseBillingSupported()
		{
			foreach (var handler in Live(billingSupportedEvent))
				handler();
		}

		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			foreach (var handler in Live(queryInventorySucceededEvent))
				handler(purchases, skus);
		}

		internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			foreach (var handler in Live(purchaseSucceededEvent))
				handler(purchase);
		}

		internal static void RaisePurchaseFailed(string error, int response)
		{
			foreach (var handler in Live(purchaseFailedEvent))
				handler(error, response);
		}

		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			foreach (var handler in Live(consumePurchaseSucceededEvent))
				handler(purchase);
		}

		internal static void RaiseConsumePurchaseFailed(string error)
		{
			foreach (var handler in Live(consumePurchaseFailedEvent))
				handler(error);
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
