/*
 * Keeps a row of cooldown slot objects under this transform, tracks which are occupied, and shows
 * "occupied/total" in a HUD label. SetMaxCDSlot and AddMaxCDSlot build the slots from a prefab.
 * SetSlotState, keyed by a caller index, and PushSlot, which works like a stack from slot 0, both
 * mark slots through TurnSlot, which moves objects in and out of the empty list. When the last
 * empty slot fills, a clock tween slides in showing BodyController's shortest growing time,
 * counting down once per second, and freeing a slot hides it. Slot names are their indices, parsed
 * back when a slot is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyCDStatus : MonoBehaviour
{
  /// <summary>
  /// Joined to give the Resources path of the slot prefab.
  /// </summary>
  private const string 
      SLOT_PREFAB_PATH = "GUI/",
      SLOT_PREFAB_BASE = "UIGameSlot";
  private const float 
      SLOT_X_OFFSET = 0f,
      SLOT_Y_OFFSET = -20f;
  public UILabel hudSlotLabel;
  public Color hudSlotColor;
  public GameObject hudCDClock;
  /// <summary>
  /// Cached in Awake from hudCDClock, so hudCDClock must be assigned before Awake; ShowClock plays
  /// it forward and HideClock plays it in reverse.
  /// </summary>
  TweenPosition _clockTweener;
  public UILabel shortestCDOnClock;

  List<GameObject> _slotList = new List<GameObject>();
  /// <summary>
  /// Holds the slots of _slotList that are currently off; a count of zero means every slot is
  /// occupied.
  /// </summary>
  List<GameObject> _emptySlotList = new List<GameObject>();
  /// <summary>
  /// Maps the index passed to SetSlotState to the slot object that was taken for it, so turning
  /// that index off finds the same object.
  /// </summary>
  Dictionary<int, GameObject> _slotNameToObjDict = new Dictionary<int, GameObject>();
  /// <summary>
  /// Top of the PushSlot stack; -1 means nothing has been pushed.
  /// </summary>
  int _currentLowestOccupiedSlotIndex = -1;
  float _clockTimeLeft;
  bool _isClockDisplayed = false;

  void Awake()
  {
    _clockTweener = hudCDClock.GetComponent<TweenPosition>();
  }

  // Start is called before the first frame update
  void Start()
  {
    HideClock();
    RegisterDelegates();
  }

  GameObject InstantiateSlot()
  {
    // The prefab's local scale is saved and put back because assigning transform.parent keeps
    // world scale and so can change localScale.
    GameObject slot = Instantiate(Resources.Load(SLOT_PREFAB_PATH + SLOT_PREFAB_BASE)) as GameObject;
    Vector3 orgScale = slot.transform.localScale;
    slot.transform.parent = transform;
    slot.transform.localPosition = Vector3.zero;
    slot.transform.localScale = orgScale;
    return slot;
  }

  void RegisterDelegates()
  {
    // Removing before adding keeps a single subscription if this runs more than once.
    BodyController.Instance.onBodyGrowBoost -= this.OnBodyGrowBoost;
    BodyController.Instance.onBodyGrowBoost += this.OnBodyGrowBoost;
  }

  public void SetMaxCDSlot(int maxSlot)
  {
    // DestroyImmediate removes each child at once and shrinks childCount, so the loop walks
    // backwards to keep the indices valid.
    for(int i = transform.childCount - 1; i >= 0; i--) {
      DestroyImmediate(transform.GetChild(i).gameObject);
    }
    _slotList.Clear();
    _emptySlotList.Clear();
    _slotNameToObjDict.Clear();
    _currentLowestOccupiedSlotIndex = -1;
    AddMaxCDSlot (maxSlot);
  }

  public void AddMaxCDSlot(int count)
  {
    GameObject newSlot;
    int curSlotCount = _slotList.Count;
    for(int i = 0; i < count; i++) {
      newSlot = InstantiateSlot();
      // Numbering continues from the existing count: with 3 slots and count 2, the new slots are
      // named "3" and "4". OnSlotPressed parses these names.
      newSlot.name = string.Empty + (i+curSlotCount).ToString();
      newSlot.GetComponent<StomachSlot>().Controller = this;
      _slotList.Add(newSlot);
      _emptySlotList.Add(newSlot);
      newSlot.GetComponent<SpriteRenderer>().sprite = newSlot.GetComponent<StomachSlot>().OffSprite;
    }
    // Lays out the new children in the grid.
    gameObject.GetComponent<UIGrid>().Reposition();
    UpdateHudSlot();
  }

  public void SetSlotState(int index, bool isOn)
  {
    // Turning a slot on needs a free slot; with none left, the call only logs.
    if(_slotList == null || index < 0 || (isOn && _emptySlotList.Count == 0)) {
      Debug.LogError("Set slot #" + index + " failed!");
      return;
    }

    if(isOn) {
      // Any free slot will do, so the last one in the list is taken.
      _slotNameToObjDict[index] = _emptySlotList[_emptySlotList.Count-1];
      TurnSlot(_slotNameToObjDict[index], isOn);
    } else {
      // Turning off an index that was never mapped does nothing.
      if(_slotNameToObjDict.ContainsKey(index)) {
        TurnSlot(_slotNameToObjDict[index], isOn);
        _slotNameToObjDict.Remove(index);
      }
    }
  }

  public void PushSlot(bool isOn)
  {
    int index;
    if(isOn) {
      // Starting from -1, the first push on uses slot 0; a push off uses the current top and then
      // lowers it.
      index = ++_currentLowestOccupiedSlotIndex;
    } else {
      index = _currentLowestOccupiedSlotIndex;
      --_currentLowestOccupiedSlotIndex;
    }
    if(index >= _slotList.Count || index < 0) {
      Debug.LogError("push slot failed: index out of bound: "+index+ " v.s. " + _slotList.Count);
      return;
    }
    TurnSlot(_slotList[index], isOn);
  }

  void TurnSlot(GameObject obj, bool isOn)
  {
    obj.GetComponent<StomachSlot>().isOn = isOn;
    if(isOn) {
      _emptySlotList.Remove(obj);
      // Only filling the last free slot starts the clock.
      if(_emptySlotList.Count == 0) {
        _clockTimeLeft = BodyController.Instance.GetShortestGrowingTime();
        shortestCDOnClock.text = string.Empty + _clockTimeLeft;
        ShowClock();
        // Cancelling first keeps a single repeating countdown even if the clock was already
        // running.
        CancelInvoke("UpdateClock");
        InvokeRepeating("UpdateClock", 1f, 1f);
      } 
    } else {
      _emptySlotList.Add(obj);
      if(_isClockDisplayed) {
        HideClock();
      }
    }
    UpdateHudSlot();
  }

  public void OnBodyGrowBoost(GameObject bodyObj)
  {
    // Refreshes the value after a boost without restarting the one-second countdown.
    _clockTimeLeft = BodyController.Instance.GetShortestGrowingTime();
    shortestCDOnClock.text = string.Empty + _clockTimeLeft;

  }

  public void OnSlotPressed(string slotName)
  {
    Debug.Log("OnSlotPressed: " + slotName);
    CameraMover.Instance.ScrollToGrowingBody(int.Parse(slotName));
  }

  public void UpdateClock()
  {
    _clockTimeLeft -= 1;
    // Starting from 3, the label shows 2, 1 and then 0, and the countdown stops.
    if(_clockTimeLeft <= 0) {
      CancelInvoke("UpdateClock");
    }
    shortestCDOnClock.text = string.Empty + _clockTimeLeft;
  }

  public void UpdateHudSlot()
  {
    // With 5 slots and 2 of them empty, this shows "3/5"; the label turns red when none are empty.
    hudSlotLabel.text = string.Empty + (_slotList.Count - _emptySlotList.Count).ToString() + "/" + _slotList.Count;
    if(_emptySlotList.Count == 0) {
      hudSlotLabel.color = Color.red;
    } else {
      hudSlotLabel.color = hudSlotColor;
    }
  }

  public void HideClock()
  {
    _isClockDisplayed = false;
    _clockTweener.PlayReverse();
  }

  public void ShowClock()
  {
    // The clock only shows while every slot is occupied; otherwise the call returns without
    // changing anything.
    if( _emptySlotList == null || _emptySlotList.Count != 0 ) {
      return;
    }
    _isClockDisplayed = true;
    _clockTweener.PlayForward();
  }
}
