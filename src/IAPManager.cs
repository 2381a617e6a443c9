/*
 * Runs Google Play in-app purchases through the Prime31 GoogleIAB plugin and checks each completed
 * purchase with a backend before reporting it to the game. Awake records the first instance as the
 * singleton, builds the product id list and subscribes to the plugin's static events. Start calls
 * init; when billing is reported supported, the inventory query fills the price strings and raises
 * onProductList. A purchase first consumes the product, then buys it, then posts the order as JSON
 * to PurchaseUrl. The id being bought is kept in _shopID between these asynchronous callbacks, and
 * the HUD mask stays visible until the backend answers or the purchase fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Prime31;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
	public const string REVIVE_PRODUCT_ID = "com.solvovik.galnovik01.revivenow";

    public enum EIAPType
    {
        GEM,
        REVIVE,
        MAX
    }

    /// <summary>
    /// The four gem ids, together with REVIVE_PRODUCT_ID, make up the list that QueryProduct sends
    /// to the inventory query, and they are the ids GetProductType maps to GEM.
    /// </summary>
    string[] GEM_PRODUCT_ID = new string[]
    {
        "com.solvovik.galnovik01.3000gem",
        "com.solvovik.galnovik01.10000gem",
        "com.solvovik.galnovik01.25000gem",
        "com.solvovik.galnovik01.60000gem",
    };

	/// <summary>
	/// Passed to GoogleIAB.init in RequestProductData, so it must be set before Start runs.
	/// </summary>
	public string IAP_PUBLIC = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	public delegate void OnPurchseCompleted(GooglePurchase purchase);
	public delegate void OnPurchaseCanceledOrFailed();
	public delegate void OnRestoreSuccess();
	public delegate void OnRestoreFailed(string result);
	public delegate void OnProductListDelegate();

	/// <summary>
	/// Each callback starts as an empty lambda, so it can be invoked when no listener has been
	/// added.
	/// </summary>
	public OnPurchseCompleted onPurchaseCompleted = (purchaseOrder) => { };
	public OnPurchaseCanceledOrFailed onPurchaseCanceledOrFailed = () => { };
	public OnRestoreSuccess onRestoreSuccess = delegate () { };
	public OnRestoreFailed onRestoreFailed = (result) => { };
	public OnProductListDelegate onProductList = () => { };

    /// <summary>
    /// Store all avaliable products set by GoogleDash console.
    /// </summary>
	List<GoogleSkuInfo> _products;

    /// <summary>
    /// Store all avaliable product ids.
    /// </summary>
	List<string> allProductID;

	static IAPManager _instance;
	public static IAPManager Instance
	{
		get
		{
			return _instance;
		}
	}

    /// <summary>
    /// Dictionary to store product ids and corresponding dollar string.
    /// </summary>
	public Dictionary<string,string> productPriceStringDict = new Dictionary<string, string>();

    /// <summary>
    /// Set to true only after an inventory query returns at least one SKU.
    /// </summary>
    public bool isInitialized = false;

    public string PurchaseUrl = "https://validation.example/Validation/api/Validate/Purchase";
    public string VerifyUrl = "https://validation.example/Validation/api/Validate/Verify";

	/// <summary>
	/// Holds the product id between TryToBuyIAP and the consume callbacks. A second call before the
	/// first finishes overwrites it, so only the latest id gets purchased.
	/// </summary>
	private string _shopID = string.Empty;

	/// <summary>
	/// Only the first instance becomes Instance, but every instance builds its own id list and
	/// registers handlers.
	/// </summary>
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}

		allProductID = new List<string>();
		allProductID.AddRange(GEM_PRODUCT_ID);
		allProductID.Add (REVIVE_PRODUCT_ID);
		RegisterDelegates();
	}

	void Start()
	{
		RequestProductData ();
	}

    /// <summary>
    /// Request product data from Google Play Mainstore console.
    /// </summary>
	public void RequestProductData()
	{
        Debug.Log("RequestProductData");
        GoogleIAB.init(IAP_PUBLIC);
        GoogleIAB.enableLogging(false);
	}

	private void RegisterDelegates()
	{
		// Each handler is removed before it is added. Removing a handler that was never subscribed
		// does nothing, so running this twice still leaves one subscription per handler.
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnProductList;
		GoogleIABManager.queryInventorySucceededEvent += OnProductList;
		GoogleIABManager.queryInventoryFailedEvent -= OnProductListFailed;
		GoogleIABManager.queryInventoryFailedEvent += OnProductListFailed;
		GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.billingSupportedEvent -= QueryProduct;
		GoogleIABManager.billingSupportedEvent += QueryProduct;
		GoogleIABManager.billingNotSupportedEvent -= OnProductListFailed;
		GoogleIABManager.billingNotSupportedEvent += OnProductListFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnProductComsumeSuccessed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnProductComsumeSuccessed;
		GoogleIABManager.consumePurchaseFailedEvent -= OnProductComsumeFailed;
		GoogleIABManager.consumePurchaseFailedEvent += OnProductComsumeFailed;
	}

    private void ClearLocalDelegates()
    {
        onProductList -= TryToContinueToBuyIAP;
    }

    /// <summary>
    /// Matches OnProductListDelegate, so it can be attached to onProductList to retry the last
    /// requested product once prices arrive. ClearLocalDelegates detaches it.
    /// </summary>
    public void TryToContinueToBuyIAP()
    {
        TryToBuyIAP(_shopID);
    }

    /// <summary>
    /// Try to buy a specific product.
    /// </summary>
    /// <param name="pid">Product Id.</param>
    public void TryToBuyIAP(string pid)
	{
		Debug.Log ("Try to buy iap");
		_shopID = pid;
		HudController.Instance.mask.isVisible = true;

		// Consuming first clears any earlier copy of a consumable the account still owns, which
		// would otherwise block buying it again. The purchase itself starts in a consume callback.
		GoogleIAB.consumeProduct(pid.ToLower());
		Debug.Log ("preparing to purchase, comsume first... : " + pid.ToLower());
	}

    /// <summary>
    /// Called when a product is consumed.
    /// </summary>
    /// <param name="purchase">Purchase data.</param>
	public void OnProductComsumeSuccessed(GooglePurchase purchase)
	{
		Debug.Log ("OnProductComsumeSuccessed. Trying to buy: " + _shopID.ToLower());
		GoogleIAB.purchaseProduct(_shopID.ToLower());

	}

    /// <summary>
    /// Called when a product is consumed. Event if failed.
    /// </summary>
    /// <param name="err">Message.</param>
	public void OnProductComsumeFailed(string err)
	{
		// A failed consume, for example when nothing was owned, still continues to the purchase.
		Debug.Log ("OnProductComsumeFailed. Trying to buy: " + _shopID.ToLower());
		GoogleIAB.purchaseProduct(_shopID.ToLower());
	}

	public void OnBillingNotSupported(string err)
	{
        Debug.Log("OnBillingNotSupported");
	}

    /// <summary>
    /// Called when request products succeeded.
    /// </summary>
    /// <param name="_purchaseList">Purchase data.</param>
    /// <param name="_skuList">Sku data.</param>
	public void OnProductList(List <GooglePurchase> _purchaseList, List<GoogleSkuInfo> _skuList)
	{
		// An empty or null list leaves isInitialized false and does not raise onProductList.
		if(_skuList == null || _skuList.Count == 0)
		{
            Debug.LogError("OnProductList failed: Empty sku list!");
			return;
		}
		// Copies the SKU list into a new list, so later changes to the plugin's list do not reach
		// _products.
		_products = new List<GoogleSkuInfo> (_skuList.ToArray());
		
		for (int i = 0; i < _products.Count; i++)
		{
            Debug.Log("IAP Product: " + _products[i].productId);
			// Converts micro-units to a two-decimal dollar string. For example, 2990000 / 1000000
			// = 2.99, giving "$2.99". A repeated query overwrites the existing entries.
			productPriceStringDict[_products[i].productId] = "$" + (_products[i].priceAmountMicros /1000000f).ToString("0.00");
		}
		isInitialized = true;

		if (onProductList != null)
			onProductList ();
	}

    /// <summary>
    /// Called failed on request product data.
    /// </summary>
    /// <param name="result">Message.</param>
	public void OnProductListFailed(string result)
	{
        Debug.Log("OnProductListFailed: " + result);
	}

    /// <summary>
    /// Called when purchasing succeeded.
    /// </summary>
    /// <param name="purchase">Purchase data.</param>
	public void OnPurchaseSucceeded(GooglePurchase purchase)
	{
        // The order is sent to the backend together with the player's id from the saved game data.
        long playerId = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.playerId;
        var request = new PurchaseRequest() {
            PlayerId = playerId,
            OrderId = purchase.orderId,
            ProductId = purchase.productId,
            Token = purchase.purchaseToken,
            Payload = purchase.developerPayload
        };

        Debug.Log("PurchaseRequest: OrderId=" + request.OrderId + ", ProductId=" + request.ProductId);

        byte[] bytes = ToDataBytes(request);
        var headers = new Dictionary<string, string>() { { "Content-Type", "application/json" } };
        // Passing post data makes WWW send a POST with the JSON body.
        var www = new WWW(PurchaseUrl, bytes, headers);

        // The mask stays up until the backend answers. A backend failure goes through the same
        // OnPurchaseFailed path as a store failure.
        StartCoroutine(HandlePurchase(www, (statusCode, response) =>
        {
           Debug.Log("HandlePurchase Success! ");

            HudController.Instance.mask.isVisible = false;
            if (onPurchaseCompleted != null) onPurchaseCompleted(purchase);
        }, (statusCode, errorCode, errorMessage) =>
        {
           Debug.Log("HandlePurchase Fail! " + errorMessage);
            OnPurchaseFailed(errorMessage, errorCode);
        }));
	}

    /// <summary>
    /// Called when purchasing failed.
    /// </summary>
    /// <param name="err">Message.</param>
    /// <param name="code">Code.</param>
	public void OnPurchaseFailed(string err, int code)
	{
		// Hides the mask that TryToBuyIAP showed and tells listeners the purchase did not
		// complete.
		HudController.Instance.mask.isVisible = false;
		if (onPurchaseCanceledOrFailed != null)
			onPurchaseCanceledOrFailed ();
	}

    /// <summary>
    /// Query product data.
    /// </summary>
	public void QueryProduct()
	{
        Debug.Log("billing is supported. QueryProduct..." + this.allProductID.Count);

		// Runs only from billingSupportedEvent, which follows GoogleIAB.init.
		GoogleIAB.queryInventory(this.allProductID.ToArray());
	}

	/// <summary>
	/// The key is passed to the message box unchanged as its message text.
	/// </summary>
	public void ShowEffectMessage(string localizedKey)
	{
		MessageBoxSetting msb = new MessageBoxSetting();
		msb.message = localizedKey;
		
		MessageBox.Instance.Show(msb);
	}

    /// <summary>
    /// Gets the type of the product with given id.
    /// </summary>
    /// <returns>The product type.</returns>
    /// <param name="pid">Pid.</param>
    public EIAPType GetProductType(string pid)
    {
        // Uses an exact, case-sensitive comparison. Any id that is neither a gem nor the revive
        // product returns MAX.
        for (int i = 0; i < GEM_PRODUCT_ID.Length; i++)
        {
            if (string.Compare(pid, GEM_PRODUCT_ID[i]) == 0)
                return EIAPType.GEM;
        }
        if (string.Compare(pid, REVIVE_PRODUCT_ID) == 0)
            return EIAPType.REVIVE;
        else
            return EIAPType.MAX;
    }

    #region Backend

    /// <summary>
    /// Waits for the request, then calls exactly one callback. Error codes: -1 when WWW reports an
    /// error, -2 when the body deserializes to null (for example an empty body), and -3 when the
    /// result is not Success or parsing throws.
    /// </summary>
    private IEnumerator HandlePurchase(WWW www, Action<int, PurchaseResponse> onSuccess, Action<int, int, string> onFailed)
    {
        if (!www.isDone)
            yield return www;

        // The status code is read before the body is checked, so failure reports include it too.
        // It is 0 when it cannot be parsed.
        int statusCode = getResponseCode(www);
        try
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                this.OnPurchaseFailed(statusCode, -1, www.error, onFailed);
            }
            else
            {
                var response = JsonConvert.DeserializeObject<PurchaseResponse>(www.text);
                if (response == null)
                {
                    this.OnPurchaseFailed(statusCode, -2, "Response Null", onFailed);
                }
                else if (response.Result != PurchaseResult.Success)
                {
                    this.OnPurchaseFailed(statusCode, -3, response.Result.ToString(), onFailed);
                }
                else
                {
                    this.OnPurchaseSuccess(statusCode, response, onSuccess);
                }
            }
        }
        catch (Exception ex)
        {
            this.OnPurchaseFailed(statusCode, -3, ex.Message, onFailed);
        }
    }

    private byte[] ToDataBytes<T>(T data)
    {
        // A null object produces a null body, not the bytes of the JSON "null".
        if (data == null)
            return null;

        var json = JsonConvert.SerializeObject(data);
        return Encoding.UTF8.GetBytes(json);
    }

    private static int getResponseCode(WWW request)
    {
        int status = 0;
        // With no headers or no STATUS entry, the code stays 0.
        if (null == request.responseHeaders)
        {
           Debug.LogError("no response headers.");
        }
        else
        {
            if (request.responseHeaders.ContainsKey("STATUS"))
            {
                status = parseResponseCode(request.responseHeaders["STATUS"]);
            }
        }
        return status;
    }

    private static int parseResponseCode(string statusLine)
    {
        int ret = 0;
        // A status line such as "HTTP/1.1 200 OK" splits into three parts, and the second part,
        // "200", is parsed. A line with fewer than three parts, such as "HTTP/1.1 204", is logged
        // and gives 0.
        string[] components = statusLine.Split(' ');
        if (components.Length < 3)
        {
           Debug.LogError("invalid response status: " + statusLine);
        }
        else if (!int.TryParse(components[1], out ret))
        {
           Debug.LogError("invalid response code: " + components[1]);
        }
        return ret;
    }

    private void OnPurchaseSuccess(int statusCode, PurchaseResponse response, Action<int, PurchaseResponse> callback)
    {
        Debug.Log(string.Format("OnPurchaseSuccess: Status={0}, Id={1}", statusCode, response.OrderId));
        if (callback != null)
            callback(statusCode, response);
    }



    private void OnPurchaseFailed(int statusCode, int errorCode, string errorMessage, Action<int, int, string> callback)
    {
        Debug.Log(string.Format("OnPurchaseFailed: Status={0}, Code={1}, Message={2}", statusCode, errorCode, errorMessage));
        if (callback != null)
            callback(statusCode, errorCode, errorMessage);
    }

    #endregion //Backend

    /// <summary>
    /// Serialized with Newtonsoft's default property names. Receipt is never set in
    /// OnPurchaseSucceeded, so it is sent as null.
    /// </summary>
    public class PurchaseRequest
    {
        public long PlayerId { get; set; }
        public string OrderId { get; set; }
        public string ProductId { get; set; }
        public string Token { get; set; }
        public string Payload { get; set; }
        public string Receipt { get; set; }
    }

    public class PurchaseResponse
    {
        public PurchaseResult Result { get; set; }
        public string OrderId { get; set; }
    }

    /// <summary>
    /// None is 0, so a response without a Result field reads as None and counts as a failure. Only
    /// Success is accepted.
    /// </summary>
    public enum PurchaseResult
    {
        None,
        Success,
        PurchaseError,
        ConsumeError
    }
}
