/*
 * Builds the grid of collection item buttons and keeps it in step with the collected bodies.
 * ScanAllBodyData creates one button for each body definition in GameDataCenter's body list and
 * indexes the buttons by body id. Refresh then updates each button from
 * CollectionController.Instance.BodydataCollection and the saved new-collection list. Awake sets
 * up references and empties the grid, Start runs the scan, and Refresh does nothing until the scan
 * has set isInitialized. Paging splits the body count into pages of six, and each page turn
 * scrolls the grid by three cell widths while the page labels are updated.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionButtonController : MonoBehaviour {

	////////////////////////////////////////////////////////////
	// Constant
	////////////////////////////////////////////////////////////
	private const string COLLECTION_ITEM_BUTTON_PATH = "GUI/";
	private const string COLLECTION_ITEM_BUTTON_BASE_PREFAB = "CollectionItemButtonBase";

	////////////////////////////////////////////////////////////
	// Private Variables
	////////////////////////////////////////////////////////////
	private Dictionary<string, GameObject> _bodyIdToObjDict = new Dictionary<string, GameObject>();
	private UIGrid _grid;
	private UIPanel _panel;
	/// <summary>
	/// One-based page number; TurnNextPage and TurnLastPage keep it between 1 and _maxPage.
	/// </summary>
	private int _currentPage = 1;

	/// <summary>
	/// 第一頁面放6個
	/// </summary>
	private int _maxPage;

	////////////////////////////////////////////////////////////
	// Public Variables
	////////////////////////////////////////////////////////////
	public UITweenSync _tweenSync;
	public BoxCollider DraggableBG;
	public UILabel maxPageNumberLabel;
	public UILabel currentPageNumberLabel;
	public bool isInitialized = false;

	////////////////////////////////////////////////////////////
	// Getter/Setter
	////////////////////////////////////////////////////////////
	static private CollectionButtonController _instance = null;
	/// <summary>
	/// Holds the first instance that ran Awake; later instances never replace it.
	/// </summary>
	public static CollectionButtonController Instance {
		get {
			return _instance;
		}
	}
	
	////////////////////////////////////////////////////////////
	// MonoBehaviour Functions
	////////////////////////////////////////////////////////////
	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		// Build Object Reference
		BuildObjReference();

		// Clear
		Clear();
	}
	
	void Start() {
		// 先把所有銅像吻合的img塞進去
		ScanAllBodyData();
	}

	////////////////////////////////////////////////////////////
	// Public Functions
	////////////////////////////////////////////////////////////
	private void BuildObjReference() {
		// A child named "Grid" with a UIGrid is required, otherwise this line throws before Clear
		// runs.
		_grid = transform.FindChild("Grid").GetComponent<UIGrid>();
		_panel = gameObject.GetComponent<UIPanel>();
		_tweenSync = gameObject.GetComponent<UITweenSync>();

		// Removing the handler before adding it keeps it registered only once if this method runs
		// again.
		_grid.onReposition -= OnGridReposition;
		_grid.onReposition += OnGridReposition;
	}
	
	/// <summary>
	/// 清空所有img
	/// </summary>
	public void Clear() {
		// Child buttons, the id index and the tween list are emptied together so they stay in
		// step.
		BribelixUtil.DeleteAllChildren(_grid.transform);
		_bodyIdToObjDict.Clear();
		_tweenSync.uiTweenList.Clear();
	}
	
	/// <summary>
	/// 依照json裡的bodyData撇出所有個別的圖片
	/// </summary>
	public void ScanAllBodyData() {
		// Clearing first means a rescan replaces the buttons instead of adding a second set.
		this.Clear();

		for (int i = 0; i < GameDataCenter.Instance.BodyData.BodyDataList.Count; i++) {			
			BodyData data = GameDataCenter.Instance.BodyData.BodyDataList[i];
			
			GameObject imgObj = Instantiate (Resources.Load(COLLECTION_ITEM_BUTTON_PATH + COLLECTION_ITEM_BUTTON_BASE_PREFAB)) as GameObject;
			// The prefab's own z is kept so its depth survives, while x and y are zeroed for the
			// grid to lay out.
			float origin_z = imgObj.transform.localPosition.z;
			
			// The object name is the body index padded to three digits, for example index 7
			// becomes "007"; SetNewBodyIndex finds buttons by this name.
			imgObj.name = "" + data.index.ToString("000");
			imgObj.transform.parent = _grid.transform;
			// Scale is reset after parenting so the button is not rescaled by the grid's
			// transform.
			imgObj.transform.localScale = Vector3.one;
			imgObj.transform.localPosition = new Vector3(0f, 0f, origin_z);
			
			// Every button starts from SetInfo with true; Refresh later calls SetInfo with false
			// only for collected bodies.
			imgObj.gameObject.GetComponent<CollectionItemButton>().SetInfo(data, true);
			
			_bodyIdToObjDict[data.id] = imgObj;

			// The button's new-label tween is added to the list that Clear empties, so the list
			// always matches the current buttons.
			_tweenSync.uiTweenList.Add(imgObj.gameObject.GetComponent<CollectionItemButton>().tweenNewLabel);
		}
		// In NGUI, Reposition lays out the children and raises onReposition, which reaches
		// OnGridReposition to resize the collider.
		_grid.Reposition();
		// This flag must be set before the Refresh call below, which returns early while it is
		// false.
		isInitialized = true;

		// On Finished refresh 
		Refresh();
	}

	/// <summary>
	/// Indices that match no child are skipped; the "000" format must match the names set in
	/// ScanAllBodyData.
	/// </summary>
	public void SetNewBodyIndex(List<int> newIndexList) {
		for (int i = 0; i < newIndexList.Count; i++) {
			if ( _grid.transform.FindChild(newIndexList[i].ToString("000")) != null ) {
				_grid.transform.FindChild(newIndexList[i].ToString("000")).gameObject.GetComponent<CollectionItemButton>().isNew = true;
			}
		}
	}

	/// <summary>
	/// Every grid child must carry a CollectionItemButton, or the loop throws.
	/// </summary>
	public void ClearNewBody() {
		for (int i = 0; i < _grid.transform.childCount; i++) {
			_grid.transform.GetChild(i).gameObject.GetComponent<CollectionItemButton>().isNew = false;
		}
		return;
	}

	/// <summary>
	/// 依據CollectionController取出的值 刷新目前集點
	/// </summary>
	public void Refresh() {
		// Not initialized or data is null
		if (!isInitialized || _bodyIdToObjDict == null) return;
		

		// Only collected bodies are visited, so uncollected buttons keep the state set during the
		// scan.
		foreach (KeyValuePair<string, BodyData> pair in CollectionController.Instance.BodydataCollection) {
			// A collected id that has no button is logged and skipped instead of throwing.
			if(!_bodyIdToObjDict.ContainsKey(pair.Value.id) || _bodyIdToObjDict[pair.Value.id] == null) {
				Debug.Log("Null dict entry");
				continue;
			}
				
			_bodyIdToObjDict[pair.Value.id].GetComponent<CollectionItemButton>().SetInfo(pair.Value, false);

			// The new flag mirrors whether the id is in the saved newCollectionID list.
			if (GameDataCenter.Instance.BribelixData.bribelixDynamic.data.newCollectionID.Contains(pair.Value.id)) {
				_bodyIdToObjDict[pair.Value.id].GetComponent<CollectionItemButton>().isNew = true;	
			}
			else {
				_bodyIdToObjDict[pair.Value.id].GetComponent<CollectionItemButton>().isNew = false;	
			}

		}

		//update new collection hint
		NewCollectionHint.Instance.RefreshNumber();

		return;
	}

	/// <summary>
	/// 每次grid重新排版過（像是轉換方向）都會執行 重新計算collider
	/// </summary>
	public void OnGridReposition() {
		// Recomputes the grid's collider so it matches the new layout.
		NGUITools.UpdateWidgetCollider(_grid.gameObject);
	}
	
	////////////////////////////////////////////////////////////
	// GUI Functions
	////////////////////////////////////////////////////////////
	
	/// <summary>
	/// 依據數量算出支有多少頁
	/// 並初始化到第1頁
	/// </summary>
	public void SetPageNumber() {		
		// Six items per page. For example, 13 bodies give 13 / 6f = 2.17, which rounds up to 3
		// pages; 0 bodies give 0 pages, and then TurnNextPage returns at once because 1 >= 0.
		_maxPage = Mathf.CeilToInt( GameDataCenter.Instance.BodyData.BodyDataList.Count / 6f );
				
		// 拉回第一頁(預設是第1頁）
		_grid.gameObject.GetComponent<UIScrollView>().ResetPosition();
		// The page counter is reset together with the scroll position so the two stay aligned.
		_currentPage = 1;
		
		maxPageNumberLabel.text = "" + _maxPage;
		currentPageNumberLabel.text = "" + _currentPage;
	}
	
	/// <summary>
	/// 刷新目前頁數
	/// </summary>
	public void RefreshPageNumber() {
		currentPageNumberLabel.text = "" + _currentPage;
	}

	public void TurnNextPage() {		
		// Stops at the last page so scrolling never passes the computed page count.
		if (_currentPage >= _maxPage) return;

		// The length reported with the event is the body count plus one.
		AnalyticManager.Instance.LogEvent(
			"Collection_Arrow_Right", 
			"Length", 
			(BodyController.Instance.bodyCount + 1).ToString()
			);
		
		// A negative x moves the content left, showing the next page; one page step is three cell
		// widths.
		_grid.gameObject.GetComponent<UIScrollView>().MoveRelative(new Vector3(-_grid.cellWidth*3f, 0f, 0f));
		
		_currentPage++;
		RefreshPageNumber();		
	}
	
	public void TurnLastPage() {
		// Page 1 is the lower bound.
		if (_currentPage <= 1) return;	

		AnalyticManager.Instance.LogEvent(
			"Collection_Arrow_Left", 
			"Length", 
			(BodyController.Instance.bodyCount + 1).ToString()
			);
		
		_grid.gameObject.GetComponent<UIScrollView>().MoveRelative(new Vector3(_grid.cellWidth*3f, 0f, 0f));
		
		_currentPage--;
		RefreshPageNumber();
	}

	public void Show() {
		// Show and Hide jump straight to the TweenPosition end points without playing the tween.
		transform.localPosition = gameObject.GetComponent<TweenPosition>().from;
	}

	public void Hide() {
		transform.localPosition = gameObject.GetComponent<TweenPosition>().to;
	}
}
