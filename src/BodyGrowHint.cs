/*
 * Pops up a grow-up message each time BodyController raises onBodyTailed and hides it again, by
 * scaling it to zero, after DISPLAY_DURATION seconds. Start clears the item dictionary,
 * subscribes, finds the child objects by name and hides the message, so Show and Hide depend on
 * the lookups done there. It also keeps a vertical list of count items, one per body id, creating
 * each from a prefab the first time its id is seen and incrementing its label afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyGrowHint : MonoBehaviour {
  public const string
      BODYCOUNTITEM_PREFAB_PATH = "GUI/",
      DEFAULT_BODYCOUNTITEM_NAME = "BodyCountListItem";
  /// <summary>
  /// While false, Show returns early and the message stays hidden.
  /// </summary>
  public bool isEnabled = false;
  Transform _growUpMessagedock;
  Transform _bodyCountListDock;
  SpriteRenderer _bodyPicRenderer;
  UILabel _textLabel;
  /// <summary>
  /// The most recently created count item; each new item is placed below it.
  /// </summary>
  Transform _lowerestGroupItem;
  public float DISPLAY_DURATION = 0.5f;
  public float ITEM_OFFSET_Y = -5f;
  /// <summary>
  /// Keyed by BodyData.id.
  /// </summary>
  private Dictionary<string, GameObject> _groupItemDict = new Dictionary<string, GameObject>();

  void Awake () {
    
  }

  // Use this for initialization
  void Start () {
    Initialize();
    RegisterBodyTailedDelegate();
    BuildObjReference();

    Hide();
  }

  void Initialize()
  {
    _groupItemDict.Clear();
  }

  void RegisterBodyTailedDelegate()
  {
    // Removing before adding keeps a single subscription.
    BodyController.Instance.onBodyTailed -= this.OnBodyTailed;
    BodyController.Instance.onBodyTailed += this.OnBodyTailed;
  }
  
  void BuildObjReference()
  {    
    _growUpMessagedock = transform.FindChild("GrowUpMessage");
    _bodyPicRenderer = _growUpMessagedock.FindChild("BodyPic").GetComponent<Body>().sprite;
    _textLabel = _growUpMessagedock.FindChild("HintLabel").gameObject.GetComponent<UILabel>();
    _bodyCountListDock = transform.FindChild("BodyCountList");
  }

  public void OnBodyTailed(GameObject newBodyObj)
  {
    Show();
  }

  void IncrementBodyCount(BodyData bodyData)
  {
    if(!_groupItemDict.ContainsKey(bodyData.id)) {
      InstantiateBodyCountListItem(bodyData);
    } else {
      GameObject bodyCountItem = _groupItemDict[bodyData.id];
      // The count is stored only as label text and parsed back here.
      int newCount = int.Parse(bodyCountItem.GetComponent<BodyCountListItemController>().countLabel.text) + 1;
      bodyCountItem.GetComponent<BodyCountListItemController>().countLabel.text = string.Empty + newCount;
    }
  }

  void InstantiateBodyCountListItem(BodyData bodyData)
  {
    GameObject newBodyCountItem = Instantiate(Resources.Load(BODYCOUNTITEM_PREFAB_PATH + DEFAULT_BODYCOUNTITEM_NAME)) as GameObject;
    newBodyCountItem.transform.parent = _bodyCountListDock;
    newBodyCountItem.transform.localScale = Vector3.one;
    if(_lowerestGroupItem == null) {
      newBodyCountItem.transform.localPosition = Vector3.zero;
    } else {            
      // The offset uses the new item's image height: with ITEM_OFFSET_Y -5 and a sprite 20 units
      // high, the item sits 15 units below the previous one.
      newBodyCountItem.transform.localPosition = _lowerestGroupItem.transform.localPosition + new Vector3(0, ITEM_OFFSET_Y - bodyData.Image.bounds.size.y/2, 0);
    }
    _lowerestGroupItem = newBodyCountItem.transform;

    _groupItemDict[bodyData.id] = newBodyCountItem;

    newBodyCountItem.GetComponent<BodyCountListItemController>().bodyPic.sprite = bodyData.Image;
    newBodyCountItem.GetComponent<BodyCountListItemController>().bodyPic.color = bodyData.Tint;
    newBodyCountItem.GetComponent<BodyCountListItemController>().countLabel.text = "1";
  }

  public void Show()
  {
    if(!isEnabled) {
      return;
    }
    _growUpMessagedock.transform.localScale = Vector3.one;
    // Cancelling first restarts the timer, so repeated tails keep the message up until
    // DISPLAY_DURATION after the last one.
    CancelInvoke("Hide");
    Invoke("Hide", DISPLAY_DURATION);
  }

  public void Hide()
  {
    _growUpMessagedock.transform.localScale = Vector3.zero;
  }
}
