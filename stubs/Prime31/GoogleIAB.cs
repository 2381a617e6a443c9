// Stand-in for Prime31's Google In-App Billing plugin calls (GoogleIAB), written for this project's callers.
// The store answers UNPAID: every purchase fails, unless a test has set GoogleIAB.testPaysNext.
// Only tests set testPaysNext; the game and the host never do.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleIAB
	{
		/// <summary>Set by tests only: the next purchase is paid (then it turns false again).</summary>
		public static bool testPaysNext = false;

		/// <summary>Every product is listed at this one price (the game's data holds no store prices).</summary>
		public const long PriceMicros = 990000;

		/// <summary>The response code of an unpaid purchase (the player did not pay).</summary>
		public const int UnpaidResponse = 1;

		static bool _logging;
		static int _orders;
		static readonly Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();

		public static void init(string publicKey)
		{
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void enableLogging(bool shouldEnable)
		{
			_logging = shouldEnable;
		}

		/// <summary>Lists the asked skus at the fixed price, with the paid purchases not yet consumed.</summary>
		public static void queryInventory(string[] skus)
		{
			var skuList = new List<GoogleSkuInfo>();
			foreach (var sku in skus)
			{
				var info = new GoogleSkuInfo();
				info.productId = sku;
				info.priceAmountMicros = PriceMicros;
				info.price = "$" + (PriceMicros / 1000000f).ToString("0.00");
				skuList.Add(info);
			}
			if (_logging)
				Debug.Log("GoogleIAB: inventory of " + skus.Length + " skus");
			GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(_owned.Values), skuList);
		}

		public static void purchaseProduct(string sku)
		{
			if (!testPaysNext)
			{
				Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
				GoogleIABManager.RaisePurchaseFailed("Purchase not paid: " + sku, UnpaidResponse);
				return;
			}
			testPaysNext = false;
			_orders++;
			var purchase = new GooglePurchase();
			purchase.orderId = "GPA.TEST-" + _orders.ToString("0000");
			purchase.productId = sku;
			purchase.purchaseToken = "test-token-" + _orders;
			purchase.developerPayload = string.Empty;
			_owned[sku] = purchase;
			Debug.Log("GoogleIAB: purchase of " + sku + " paid, order " + purchase.orderId);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		/// <summary>Consumes a paid purchase of the sku; with none owned, the consume fails.</summary>
		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase;
			if (!_owned.TryGetValue(sku, out purchase))
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
				return;
			}
			_owned.Remove(sku);
			if (_logging)
				Debug.Log("GoogleIAB: consumed " + sku);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
		}
	}
}
