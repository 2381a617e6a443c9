/*
 * Shows a "new item" hint badge that follows the player's coin total, in one of two modes. With no
 * item data (null or empty id), it adds up the buyable counts of every listed category and shows
 * the sum on a number label. With item data, it only toggles the background, based on whether that
 * one item is still on sale and affordable. The count pop tween is not played when the count
 * changes. It is flagged then, and played later when the level-up tween finishes or the menu
 * closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewItemHint : MonoBehaviour {
	public List<string> categoryNameList = null;
	
	public NewShopData data = null;
	
	public UI2DSprite BGSprite;
	
	public UILabel NumberLabel;
	
	public UITweener newHintTween;
	public TweenScale refreshNumberTween;
	
	/// <summary>
	/// Set when the shown count changes, and cleared when the pop tween is played, so each change
	/// plays the tween at most once.
	/// </summary>
	private bool goTweenNumber = false;
	
	void Start() {
		// Removing the handler before adding it keeps a second Start from registering it twice.
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= RefreshWithCoin;
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged += RefreshWithCoin;
		
		LengthLabelLevelUpTween.Instance.onTweenFinish += OnTweenFinished;
		PressMenuController.Instance.onMenuTypeChanged += OnMenuTypeChanged;
	}
	
	void OnDestroy() {
		GameDataCenter.Instance.BribelixData.bribelixDynamic.onCoinChanged -= RefreshWithCoin;
		LengthLabelLevelUpTween.Instance.onTweenFinish -= OnTweenFinished;
		PressMenuController.Instance.onMenuTypeChanged -= OnMenuTypeChanged;
	}
	
	public void Refresh() {
		// Reads the current coin total and runs the same path a coin change would.
		RefreshWithCoin(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalCoin);
	}
	
	public void RefreshWithCoin(int newCoin) {
		int count = 0;
		
		if(data == null || (string.IsNullOrEmpty(data.id) == true)) {
			if(categoryNameList == null) {
				return;
			}
			
			// Example: two categories with 2 and 3 buyable items at this coin total give count 5.
			for(int i = 0; i < categoryNameList.Count; i++) {
				count += GameDataCenter.Instance.NewShopData.itemBuyableDict[categoryNameList[i]].GetBuyableCount(newCoin);
			}
			
			if(count == 0) {
				if(BGSprite != null) {
					BGSprite.enabled = false;
				}
				
				if(NumberLabel != null) {
					NumberLabel.enabled = false;
				}
				
				if(newHintTween != null) {
					newHintTween.enabled = false;
				}
			}
			else {
				if(BGSprite != null) {
					BGSprite.enabled = true;
				}
				
				if(NumberLabel != null) {
					NumberLabel.enabled = true;
					
					//if its a different value, play the tween
					if(string.Compare(NumberLabel.text, count.ToString()) != 0) {
						goTweenNumber = true;
					}
					
					NumberLabel.text = string.Empty + count;
				}
				
				if(newHintTween != null) {
					newHintTween.enabled = true;
				}
			}
		}
		else {
			if(BGSprite == null) {
				return;
			}
			
			// The hint is hidden if the item is already bought, its category, price or id is
			// missing from the buyable lookup, or it costs more than the coins given.
			if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.boughtShopItemID.Contains(data.id) == true ||
			(GameDataCenter.Instance.NewShopData.itemBuyableDict.ContainsKey(data.Category) == false) ||
			(GameDataCenter.Instance.NewShopData.itemBuyableDict[data.Category].priceToItemIDDict.ContainsKey(data.Coin) == false) ||
			(GameDataCenter.Instance.NewShopData.itemBuyableDict[data.Category].priceToItemIDDict[data.Coin].Contains(data.id) == false) ||
			data.Coin > newCoin) {
				BGSprite.enabled = false;
				
				if(newHintTween != null) {
					newHintTween.enabled = false;
				}
			}
			else {
				BGSprite.enabled = true;
				
				if(newHintTween != null) {
					newHintTween.enabled = true;
				}
			}
		}
	}
	
	public void OnMenuTypeChanged(PressMenuController.EMenuType type) {
		if(type == PressMenuController.EMenuType.None) {
			// Closing the menu releases any queued count tween, just as the level-up tween
			// finishing does.
			OnTweenFinished();
		}
	}
	
	public void OnTweenFinished() {
		if(goTweenNumber == true) {
			goTweenNumber = false;
			
			//the tween
			if(refreshNumberTween != null) {
				// The scale is set back to the start value and the tween rewound, so it replays in
				// full each time rather than resuming.
				refreshNumberTween.transform.localScale = refreshNumberTween.from;
				refreshNumberTween.enabled = true;
				refreshNumberTween.ResetToBeginning();
				refreshNumberTween.PlayForward();
			}
		}
	}
}
