/*
 * Lets the player drag the menu strip sideways and, on release, snaps it to the nearest fitting
 * dock position. BuildDock stores x positions: 0 for the game view, plus one for each Grid child
 * that brings that child into view. On release, OnPress picks a dock, either from the drag
 * distance relative to the current page or, on first use, by nearest distance. It then locks
 * dragging, switches the camera and touch drag direction between game and menu, and tweens to the
 * dock, and OnScrollFinish unlocks.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 選單移動控制器
/// 	若使用觸控板左右滑動時
/// 	若超過某畫面切換臨界點便auto snap至緊鄰的幾種選單
/// </summary>
public class MenuController : MonoBehaviour {
	////////////////////////////////////////////////////////////
	// Constant
	////////////////////////////////////////////////////////////
	private const float BUTTON_LOCK_AFTER_PRESS = 0.3f; // 按壓後不能按按紐瞬間，是為了避免切換畫面時的衝突
	private const float SWITCH_PAGE_DURATION = 0.2f; // 緩衝時間

	////////////////////////////////////////////////////////////
	//Enum
	////////////////////////////////////////////////////////////
	public enum EMenuType {
		SHOP = 0,		
		COLLECTION,		
		SETTINGS,
		OUT_OF_MENU,
		MAX
	}

	////////////////////////////////////////////////////////////
	// Private Variables
	////////////////////////////////////////////////////////////
	private bool _isScrollLocked = false;
	/// <summary>
	/// Stays -1 until the first release; at 0 or -1 the nearest-dock search is used instead of the
	/// relative one.
	/// </summary>
	private int _currentPageIndex = -1;

	////////////////////////////////////////////////////////////
	// Public Variables
	////////////////////////////////////////////////////////////
	public float MENU_NEXT_PAGE_THRESHOLD_RATIO = 0.3f; // 滑動按壓距離判定要進入哪一個menu區間 依目前所佔選單之比例
	public List<float> tempDock = new List<float>();
	public EMenuType forwardMenuType;
	public EMenuType lastMenuType = EMenuType.MAX; // EMenuType.MAX = not used
	public EMenuType currentMenuType = EMenuType.OUT_OF_MENU;
	/// <summary>
	/// Filled by RegisterMenu; a later registration of the same type replaces the earlier one.
	/// </summary>
	public Dictionary<EMenuType, Transform> menuDict = new Dictionary<EMenuType, Transform>();	
	public MenuPageIndicator pageIndicator;
	public float _pressStartX;

	////////////////////////////////////////////////////////////
	// Getter/Setter
	////////////////////////////////////////////////////////////
	static private MenuController _instance = null;
	public static MenuController Instance {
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
	}

	/// <summary>
	/// 初始化所有划入點
	/// </summary>
	private void BuildDock() {
		tempDock.Clear();
		// Dock 0 is the game view.
		tempDock.Add(0);
		
		for (int i = 0; i < transform.FindChild("Grid").childCount; i++) {
			// Dock x is minus the child's x minus the grid's x; for example, a child at 500 in a
			// grid at 100 gives -600, which moves that child to the strip's origin.
			tempDock.Add(- transform.FindChild("Grid").GetChild(i).localPosition.x - transform.FindChild("Grid").localPosition.x);
		}
	}

	void Start () {
		BuildDock();
		// The strip itself is registered as OUT_OF_MENU.
		RegisterMenu(EMenuType.OUT_OF_MENU, transform);
	}

	////////////////////////////////////////////////////////////
	// Public Functions
	////////////////////////////////////////////////////////////
	public void RegisterMenu(EMenuType type, Transform root) {
		menuDict[type] = root;
	}

	public void LeaveMenu() {
		currentMenuType = EMenuType.OUT_OF_MENU;

		CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="MenuController"/> is scroll locked.
	/// </summary>
	/// <value><c>true</c> if is scroll locked; otherwise, <c>false</c>.</value>
	public bool isScrollLocked {
		get { return _isScrollLocked;}
		set {
			_isScrollLocked = value;
			// Dragging is disabled while locked, so a drag cannot fight the snapping tween.
			gameObject.GetComponent<UIDragObject>().enabled = ! value;
		}
	}
	
	////////////////////////////////////////////////////////////
	// GUI Functions
	////////////////////////////////////////////////////////////
	public void OnPress(bool isPressed) {
		if (isPressed) {
			// A press only records the start x; all decisions happen on release.
			_pressStartX = transform.localPosition.x;
		}
		else {
			// 如果鎖定中
			if (isScrollLocked) return;

			int dockChoice = -1;
			
			// 以上次選擇來看
			if (_currentPageIndex > 0) {
				float _X_diff = transform.localPosition.x - _pressStartX;

				// 右划
				if (_X_diff>=0 && _X_diff >= -(tempDock[_currentPageIndex]-tempDock[_currentPageIndex-1]) * MENU_NEXT_PAGE_THRESHOLD_RATIO) {
					// Right drag to the previous dock. For example, with docks 0 and -600 and
					// ratio 0.3, the threshold is -(-600 - 0) * 0.3 = 180, so a drag of 180 or
					// more goes back.
					dockChoice = _currentPageIndex - 1;
				}
				// 左划
				else if (_currentPageIndex < tempDock.Count-1 && _X_diff<0 && _X_diff < -(tempDock[_currentPageIndex]-tempDock[_currentPageIndex+1]) * MENU_NEXT_PAGE_THRESHOLD_RATIO) {
					// Left drag to the next dock, if there is one. For example, with docks -600
					// and -1200 the threshold is -(-600 + 1200) * 0.3 = -180, so a drag below -180
					// goes forward.
					dockChoice = _currentPageIndex + 1;
				}
				else {
					// A drag short of either threshold snaps back to the current dock.
					dockChoice = _currentPageIndex;
				}
			}
			else
			{
				// Finds the first dock left of the current x and picks whichever of it and the
				// previous dock is closer. For example, at x = -250 with docks 0 and -600, the
				// distances are 250 and 350, so dock 0 wins.
				for (int i = 0; i < tempDock.Count; i++) {					
					if (transform.localPosition.x > tempDock[i]) {
						if (i > 0) {
							if ( tempDock[i-1] - transform.localPosition.x < transform.localPosition.x - tempDock[i] ) {
								dockChoice = i-1;
							}
							else {
								dockChoice = i;
							}
						} 
						else {
							dockChoice = i;
						}
						break;
					}
				}

				if (dockChoice < 0) {
					// A position past every dock snaps to the last one.
					dockChoice = tempDock.Count-1;
				}
				
			}		
			
			// Stays locked until OnScrollFinish runs after the tween.
			isScrollLocked = true;
			
			// Any dock other than 0 counts as a menu page.
			if (dockChoice != 0 ) { // 不是在遊戲畫面
				if (CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Menu) {
					// 相機視線為menu
					CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Menu;
					
					// 暫時把方向改掉
					InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.DISABLED;
				}
			}
			else {
				if (CameraMover.Instance.cameraMode != CameraMover.ECameraMode.Eating) {
					// 回遊戲畫面
					CameraMover.Instance.cameraMode = CameraMover.ECameraMode.Eating;
					
					// 恢復擺動方向允許
					InputController.Instance.touchController.dragDirection = TouchDetect.EDragDirection.VERTICAL_LARGER_THERSHOLD;
				}

			}
			
			// Tweens to the chosen dock in SWITCH_PAGE_DURATION seconds, with y set to 0.
			HOTween.To(transform, SWITCH_PAGE_DURATION, new TweenParms().Prop("localPosition", new Vector3(tempDock[dockChoice], 0, transform.localPosition.z)).OnComplete(OnScrollFinish));
			// The page index changes at once, before the tween finishes.
			_currentPageIndex = dockChoice;
		}
	}
	
	public void OnScrollFinish() {
		// UIDraggablePanel問題，手動修正，不修正會面板重置
		gameObject.GetComponent<UIPanel>().clipOffset = new Vector2(- transform.localPosition.x, 0);
		// Dragging is re-enabled only after the clip offset matches the final position.
		isScrollLocked = false;
	}
}
