/*
 * Applies and removes the effects of items bought through the new shop. Each item's record names a
 * method on this GameObject, which is reached by SendMessage for items with no positive Time, and
 * by the same name plus _Unequipped when the effect is lost. The stat methods adjust the counters
 * in dynamicData. Items with a positive Time instead start a once-per-second check that removes
 * entries from the parallel renting ID and expire-time lists once their time passes and raises
 * onItemExpireEffect.
 */
using UnityEngine;

public class ItemEffectManager : MonoBehaviour
{
    public delegate void OnItemStartEffect(ItemData item);
    public delegate void OnItemExpireEffect(ItemData item);

    public OnItemStartEffect onItemStartEffect = null;
    public OnItemExpireEffect onItemExpireEffect = null;

    /// <summary>
    /// Running totals that the effect methods add to and subtract from.
    /// </summary>
    public ItemEffectDynamicData dynamicData = new ItemEffectDynamicData();

    private static ItemEffectManager _instance;

    public static ItemEffectManager Instance
    {
        get
        {
            return _instance;
        }
    }

	void Awake ()
    {
        if(_instance == null)
        {
            _instance = this;
        }
	}
	
	void Start ()
    {
        RegisterDelegates();
	}

    public void RegisterDelegates()
    {
        NewShopController.Instance.onItemBought -= OnItemEffect;
        NewShopController.Instance.onItemBought += OnItemEffect;
    }

    public void OnItemEffect(NewShopData itemData, NewShopController.EBuyResult result)
    {
        if(NewShopController.IsPurchaseSuccess(result) == false)
        {
            return;
        }

        Debug.Log("Item effect: " + itemData.id);

        // Throws KeyNotFoundException if the shop item id has no entry in the common item table.
        ItemData _commonItemData = GameDataCenter.Instance.CommonItemData.itemDataDict[itemData.id];

        Debug.Log("call func: " + _commonItemData.Function);
        
        if(_commonItemData.Time > 0)
        {
            // The guard keeps a second timed purchase from starting another repeating check; one
            // poll covers every rented item.
            if(!IsInvoking("CheckItemExpiration"))
            {
                InvokeRepeating("CheckItemExpiration", 0.0f, 1.0f);
            }
        }
        else
        {
            // For example, a Function of MutationRate with Parameter 2 calls MutationRate below
            // and raises mutationRateDicePlus by 2; a name with no matching method is ignored.
            this.gameObject.SendMessage(_commonItemData.Function, _commonItemData, SendMessageOptions.DontRequireReceiver);
        }
    }
	
	public void OnItemLoseEffect(ItemData _commonItemData)
    {
        Debug.Log("call func: " + _commonItemData.Function);
        
        if(_commonItemData.Time > 0)
        {
            // Timed items are looked up in the renting ID list; an item that is not being rented
            // is ignored.
            int index = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.IndexOf(_commonItemData.id);

            if(index < 0)
                return;

            // Setting the expire time to now makes the next check treat the item as expired and
            // remove it.
            GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime[index] = Time.realtimeSinceStartup;

            if(!IsInvoking("CheckItemExpiration"))
            {
                InvokeRepeating("CheckItemExpiration", 0.0f, 1.0f);
            }
        }
        else
        {
			this.gameObject.SendMessage(_commonItemData.Function + "_Unequipped", _commonItemData, SendMessageOptions.DontRequireReceiver);
        }
        
    }

    public void CheckItemExpiration()
    {
        if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime == null || GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.Count == 0)
        {
            // Stops the repeating check once nothing is rented; a later timed item starts it
            // again.
            CancelInvoke("CheckItemExpiration");
            return;
        }

        // Walks backwards so RemoveAt does not shift entries still to be checked; both lists are
        // removed at the same index to stay aligned.
        for(int i = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.Count - 1; i >= 0; i--)
        {
            if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime[i] <= Time.realtimeSinceStartup)
            {
                string expiredItemID = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID[i];

                GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemExpireTime.RemoveAt(i);
                GameDataCenter.Instance.BribelixData.bribelixDynamic.data.rentingShopItemID.RemoveAt(i);

                if(onItemExpireEffect != null)
                {
                    ItemData itemData = GameDataCenter.Instance.CommonItemData.itemDataDict[expiredItemID];
                    onItemExpireEffect(itemData);
                }
            }
        }
    }

    public void MutationRate(ItemData _currentCommonItemData)
    {
        Debug.Log("MutationRate: " + _currentCommonItemData.Parameter);
        
        // Parameter must parse as an integer, otherwise int.Parse throws and the total is left
        // unchanged.
        dynamicData.mutationRateDicePlus += int.Parse(_currentCommonItemData.Parameter);
    }
    
    public void MutationRate_Unequipped(ItemData _currentCommonItemData)
    {
        Debug.Log("MutationRate Unequipped: " + _currentCommonItemData.Parameter);
        
        // Subtracts the same Parameter that MutationRate added, so equip then unequip returns the
        // total to its prior value.
        dynamicData.mutationRateDicePlus -= int.Parse(_currentCommonItemData.Parameter);
    }

    public void MoldValue(ItemData _currentCommonItemData)
    {
        Debug.Log("MoldValue: " + _currentCommonItemData.Parameter);
        
        dynamicData.moldValuePlus += int.Parse(_currentCommonItemData.Parameter);
    }

    public void MoldValue_Unequipped(ItemData _currentCommonItemData)
    {
        Debug.Log("MoldValue Unequipped: " + _currentCommonItemData.Parameter);
        
        dynamicData.moldValuePlus -= int.Parse(_currentCommonItemData.Parameter);
    }

    public void EquipHat(ItemData _currentCommonItemData)
    {
        BribelixEquip.Instance.SetHat(_currentCommonItemData.Parameter);
    }

    public void EquipHat_Unequipped(ItemData _currentCommonItemData)
    {
        
    }

    public void EquipGlass(ItemData _currentCommonItemData)
    {
        BribelixEquip.Instance.SetGlass(_currentCommonItemData.Parameter);
    }

    public void EquipGlass_Unequipped(ItemData _currentCommonItemData)
    {

    }

    public void ChangeProgPack(ItemData _currentCommonItemData)
    {
        GameDataCenter.Instance.BribelixData.bribelixDynamic.data.currentFoodPatternID = _currentCommonItemData.Parameter;

        // The pattern id is stored before the spawn controller is asked to fetch the current level
        // pattern.
        FeedSpawnController.Instance.FetchCurrentLevelPattern();
    }
}

[System.Serializable]
public class ItemEffectDynamicData
{
    public int mutationRateDicePlus;
    public int moldValuePlus;
}
