/*
 * Shows each successfully bought shop item by placing its prefab under the child transform named
 * after the item's category. Awake keeps the first instance as the singleton, Start subscribes to
 * the shop's purchase event, and each successful purchase loads the prefab from Resources,
 * replaces the dock's children with it and rescales particles when the dock has a ParticleScaler.
 */
using UnityEngine;
using System;

public class ItemDockController : MonoBehaviour {

	private static ItemDockController _instance;
	public static ItemDockController Instance { get {return _instance;} }

	private const string ITEM_PREFAB_PATH = "Art/Item/";
	private const string ITEM_PREFAB_POSTFIX = "_prefab";

	void Awake() {
		// Later instances leave the first one as the singleton.
		if(_instance == null) {
			_instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		RegisterDelegate ();
	}

	public void RegisterDelegate() {

		// Removing before adding keeps repeated calls from subscribing the handler twice.
		NewShopController.Instance.onItemBought -= OnItemBought;
		NewShopController.Instance.onItemBought += OnItemBought;

	}

	public void OnItemBought(NewShopData shopData, NewShopController.EBuyResult result) {

		if(!NewShopController.IsPurchaseSuccess(result)) {
			Debug.Log("purchase failed.");
			return;
		}


		// The dictionary indexer throws if the shop id has no item data.
		ItemData commonItemData = GameDataCenter.Instance.CommonItemData.itemDataDict[shopData.id];

		Transform dock = this.transform.FindChild(shopData.Category);

		if(dock != null) {
			Debug.Log("Dock for item found");
			// For example, category "Hat" and img "cap" give the path "Art/Item/Hat/cap_prefab".
			UnityEngine.Object obj = Resources.Load(ITEM_PREFAB_PATH + shopData.Category + "/" + commonItemData.img + ITEM_PREFAB_POSTFIX);

			if(obj == null) {
				Debug.LogWarning("Item prefab not found: " + ITEM_PREFAB_PATH + shopData.Category + "/" + commonItemData.img + ITEM_PREFAB_POSTFIX);
				return;
			} else {
				// Clearing first leaves only the newest item in the dock.
				BribelixUtil.DeleteAllChildren(dock);
				GameObject itemObj = (GameObject.Instantiate(obj) as GameObject);
				Debug.Log ("Item found. adjust position and particle");
				itemObj.transform.parent = dock;
				// Scale and position are reset after parenting, so the item sits at the dock's
				// origin at its own size.
				itemObj.transform.localScale = Vector3.one;
				itemObj.transform.localPosition = Vector3.zero;
				
				if(dock.gameObject.GetComponent<ParticleScaler>() != null){
					dock.gameObject.GetComponent<ParticleScaler>().ScanParticle();
					dock.gameObject.GetComponent<ParticleScaler>().ScaleParticle();
				}
			}
		}
	}
}
