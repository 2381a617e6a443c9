/*
 * Lays out one shop list entry from its item data, showing its image and its coin and gem prices.
 * Releasing a press opens the shared detail box for the item, unless the pointer was dragged after
 * going down. Presses and drags are also passed on to a ForbidCrossDrag component found on an
 * ancestor, so that object still receives them.
 */
using UnityEngine;

public class ShopItemButton : MonoBehaviour
{
	private const string FREE_STRING = "FREE";
	
	public ShopItemData itemData = null;
	
	private UILabel _nameLabel		 = null;
	private UILabel _descriptionLabel= null;
	private UILabel _coinPriceLabel  = null;
	private UILabel _gemPriceLabel   = null;
	private UI2DSprite _itemSprite	 = null;
	/// <summary>
	/// Captured once in Awake, so later SetInfo calls can move the gem label and still put it back.
	/// </summary>
	private Vector3 _defaultCoinPricePos;
	private Vector3 _defaultGemPricePos;
	
	private bool _isPressInteruptByDrag	= false;
	public Transform _forbidCross		= null;
	
	private void Awake() 
	{
		BuildObjReference();
	}
	
	private void Start()
	{
		// Looks for an ancestor with ForbidCrossDrag; if none is found, input is not forwarded.
		if (NGUITools.FindInParents<ForbidCrossDrag>(transform) != null) 
		{
			_forbidCross = NGUITools.FindInParents<ForbidCrossDrag>(transform).transform;
		}
	}
	
	private void BuildObjReference()
	{
		// The children "CoinPriceLabel", "GemPriceLabel" and "ItemSprite" must exist, or the
		// dereference throws.
		_coinPriceLabel  = transform.FindChild("CoinPriceLabel").gameObject.GetComponent<UILabel>();
		_gemPriceLabel   = transform.FindChild("GemPriceLabel").gameObject.GetComponent<UILabel>();
		_defaultCoinPricePos = _coinPriceLabel.transform.localPosition;
		_defaultGemPricePos = _gemPriceLabel.transform.localPosition;
		_itemSprite		 = transform.FindChild("ItemSprite").gameObject.GetComponent<UI2DSprite>();
	}
	
	public void OnTooltip()
	{
	}
	
	public void OnHover(bool isHover)
	{
	}
	
	public void OnPress(bool isDown)
	{
		if (_forbidCross != null) 
		{
			// DontRequireReceiver avoids an error when the target has no OnPress handler.
			_forbidCross.gameObject.SendMessage("OnPress", isDown, SendMessageOptions.DontRequireReceiver);
		}
		
		if(isDown == true) 
		{
			_isPressInteruptByDrag = false;
		}
		else 
		{
			// A drag between press and release cancels the click, so scrolling the list does not
			// open the detail box.
			if(_isPressInteruptByDrag == true) 
			{
				return;
			}
			
			if(itemData != null) 
			{
				ShopItemDetailBox.Instance.Show(itemData);
			}
		}
	}
	
	public void OnDrag(Vector2 delta)
	{
		_isPressInteruptByDrag = true;
		
		if (_forbidCross != null) 
		{
			_forbidCross.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetInfo(ShopItemData data)
	{
		itemData			= data;
		_itemSprite.sprite2D = data.Image;
		
		// Free items show "FREE" on the coin label and hide the gem label.
		if (data.price == 0 && data.gemPrice == 0)
		{
			_coinPriceLabel.gameObject.SetActive(true);
			_gemPriceLabel.gameObject.SetActive(false);
			_coinPriceLabel.text = FREE_STRING;
			return;
		}
		
		if (data.price > 0)
		{
			_coinPriceLabel.gameObject.SetActive(true);
			_coinPriceLabel.text = string.Empty + data.price;
			
			_gemPriceLabel.transform.localPosition = _defaultGemPricePos;
		}
		else
		{
			_coinPriceLabel.gameObject.SetActive(false);
			_coinPriceLabel.text = string.Empty;
			
			// With no coin price, the gem label takes the coin label's place: price 0 and gemPrice
			// 5 shows only "5" in the coin slot.
			_gemPriceLabel.transform.localPosition = _defaultCoinPricePos;
		}
		
		if (data.gemPrice > 0) 
		{
			_gemPriceLabel.gameObject.SetActive(true);
			_gemPriceLabel.text = string.Empty + data.gemPrice;
		}
		else
		{
			_gemPriceLabel.gameObject.SetActive(false);
			_gemPriceLabel.text = string.Empty;
		}
	}
}
