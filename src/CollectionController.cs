/*
 * Holds the set of collected bodies, keyed by body id, and keeps the collection board UI in step
 * with it. Start makes sure the default body is in the set, registers the board with
 * MenuController and refreshes. CheckIsNewCollection adds a body not yet collected, records its id
 * in the saved new-collection list and refreshes again. Refresh sets the title from the collection
 * count, resets paging and buttons on CollectionButtonController, and reports the new count to
 * onCollectionNumberChange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 集點板主控制器
/// </summary>
public class CollectionController : MonoBehaviour {
	public delegate void OnCollectionNumberChange(int newCount);

	////////////////////////////////////////////////////////////
	// Constant
	////////////////////////////////////////////////////////////
	public const string DEFAULT_BODY_ID = "Body_Common01_Bribelix"; // 初始東西的銅像ID
	public const string UNBORN_BODY_NAME = "Body_Common02_Bad";
	public const string DEAD_BODY_NAME = "Body_Common03_Dead";
	/// <summary>
	/// Called with the collection count at the end of each Refresh; when null, no one is notified.
	/// </summary>
	public OnCollectionNumberChange onCollectionNumberChange;

	////////////////////////////////////////////////////////////
	// Private Variables
	////////////////////////////////////////////////////////////
	private UILabel _titleLabel;

	////////////////////////////////////////////////////////////
	// Public Variables
	////////////////////////////////////////////////////////////
	[HideInInspector] public GameObject closeButton;
	public GameObject dragBG;
	public float buttonDragThreshold = 50f;
	/// <summary>
	/// Keys are body ids. CollectionButtonController.Refresh reads this dictionary to mark owned
	/// items, and its Count is the collection number.
	/// </summary>
	public Dictionary<string, BodyData> BodydataCollection = new Dictionary<string, BodyData>();

	////////////////////////////////////////////////////////////
	// Getter/Setter
	////////////////////////////////////////////////////////////
	static private CollectionController _instance = null;
	public static CollectionController Instance {
		get {
			return _instance;
		}
	}

	////////////////////////////////////////////////////////////
	// Monoebehaviour Functions
	////////////////////////////////////////////////////////////
	void Awake () {
		// Holds the first instance that ran Awake; later instances never replace it.
		if (_instance == null) {
			_instance = this;
		}
	
		// Build Object Reference & variables
		BuildObjReference();	
	}

	// Private
	private void BuildObjReference() {
		// Get Object
		_titleLabel = transform.FindChild("TitleLabel").gameObject.GetComponent<UILabel>();
		// The close button and the title label are found by child name and must exist.
		closeButton = transform.FindChild("CloseButton").gameObject;
	}

	/// <summary>
	/// 依照目前陣列大小回傳收集了幾種銅像
	/// </summary>
	/// <returns>The current collection number.</returns>
	public int GetCurrentCollectionNumber() {
		// A null dictionary counts as zero collected bodies.
		if (BodydataCollection == null) return 0;
		return BodydataCollection.Count;
	}
		
	void Start () {
		// "一定有"預設主角銅像
		if (!BodydataCollection.ContainsKey(DEFAULT_BODY_ID)) {
				// Adds the default body when it is missing, so the collection starts with at least
				// that entry.
				BodydataCollection[DEFAULT_BODY_ID] = GameDataCenter.Instance.BodyData.GetDataFromBodyID(DEFAULT_BODY_ID);			
		}

		// Registers the board so MenuController's menuDict has a transform for COLLECTION.
		MenuController.Instance.RegisterMenu(MenuController.EMenuType.COLLECTION, transform);

		// If the button grid has not been scanned yet, its Refresh returns early, and the buttons
		// are updated later when ScanAllBodyData finishes.
		Refresh();
	}

	////////////////////////////////////////////////////////////
	// Public Functions
	////////////////////////////////////////////////////////////
	public bool CheckIsNewCollection(Body body) {
		// A body that is already collected changes nothing and returns false.
		if (BodydataCollection.ContainsKey(body.bodyData.id)) {
			return false;
		}
		else {
			// The id goes into the saved new-collection list, which drives the buttons' new flag
			// and the hint count.
			if (!GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Contains(body.bodyData.id)) {
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Add(body.bodyData.id);
				NewCollectionHint.Instance.RefreshNumber();
			}
			else {
				// An id already in the list only logs a warning; the body is still added to the
				// collection below.
				Debug.LogWarning("Add to new collection list failed. ID existed!");
			}

			BodydataCollection[body.bodyData.id] = body.bodyData;
			Refresh();
			
			// True means the body was collected for the first time.
			return true;
		}
	}

	////////////////////////////////////////////////////////////
	// GUI Functions
	////////////////////////////////////////////////////////////
	/// <summary>
	/// 顯示目前擁有哪些集點板
	/// </summary>
	public void Refresh()
	{		
		// 修改title文字
		_titleLabel.text = GameDataCenter.Instance.TitleData.GetTitleStringFromCollectionNumber(this.GetCurrentCollectionNumber());
		
		// 修正為六張
		CollectionButtonController.Instance.SetPageNumber();
		// SetPageNumber just ran, so each refresh also returns the board to page 1.
		CollectionButtonController.Instance.Refresh();

		if (onCollectionNumberChange != null) {
			onCollectionNumberChange(BodydataCollection.Count);
		}
	}

	public void OnPress(bool isPressed) {
		MenuController.Instance.OnPress(isPressed);
	}
}
