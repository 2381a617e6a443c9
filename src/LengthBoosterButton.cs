/*
 * One booster purchase button. It shows the length, measure unit and price from its data, and uses
 * the locked colors and sprite when worm tokens can't cover the price. Clicks are forwarded to its
 * controller.
 */
using UnityEngine;

public class LengthBoosterButton : MonoBehaviour
{
		/// <summary>
		/// Set by LengthBoosterController.SetButton before SetButtonData runs, so clicks reach
		/// TryToBuyBooster.
		/// </summary>
		[HideInInspector]public LengthBoosterController controller;
		public UILabel lengthLabel;
		//change measure according to real level data
		public UILabel measureLabel;
		public UILabel priceLabel;
		
		public UI2DSprite bgSprite;
		
		public Color normalPriceColor;
		public Color lockedPriceColor;
		
		public Color normalLengthColor;
		public Color lockedLengthColor;
	
		public Sprite normalSprite;
		public Sprite lockedSprite;
		
		public LengthBoosterData data;
		
		// Use this for initialization
		void Start ()
		{
				
		}
	
		public void SetButtonData( LengthBoosterData inData)
		{
				data = inData;
				lengthLabel.text = string.Empty + inData.length;
				measureLabel.text  = GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure.ToUpper();
				priceLabel.text = string.Empty + inData.price;
				// The button is locked only when the price is strictly above the tokens; an equal
				// price shows as affordable.
				if(inData.price>GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens){
						priceLabel.color = lockedPriceColor;
						bgSprite.sprite2D = lockedSprite;
						lengthLabel.color = lockedLengthColor;
						measureLabel.color = lockedLengthColor;
						
				}else{
						priceLabel.color = normalPriceColor;
						bgSprite.sprite2D = normalSprite;
						lengthLabel.color = normalLengthColor;
                        measureLabel.color = normalLengthColor;
				}
				
				
		
		}
		
		/// <summary>
		/// Clicking a locked button still calls the controller, which rejects it with the same
		/// price check.
		/// </summary>
		public void OnButtonClicked ()
		{
						//try to buy
						
						controller.TryToBuyBooster (data);
				
		}
}
