/*
 * Grid button for one BodyData entry, showing rarity marks, a static sprite or an animated body, a
 * soil background and a "new" tag. SetInfo fills it in; locked entries are tinted black and lose
 * the new tag. Two seconds later SetToRenderer has SpriteRenderer2UI2DSprite convert the body's
 * renderers into UI2DSprites, reapplies the tint and puts the head and tail back in place. Presses
 * are forwarded to the collection's drag background. For an unlocked entry, a release whose list
 * moved less than the drag threshold opens NewBodyPage.
 */
using Holoville.HOTween;
using UnityEngine;

public class CollectionItemButton : MonoBehaviour {
  public bool isNew {
    get {
      // Uses activeInHierarchy, so this reads false whenever the button itself is inactive.
      if (_newTag == null) {
        return false;
      }
      return _newTag.activeInHierarchy;
    }
    set {
      if (_newTag != null) {
        _newTag.SetActive(value);
      }

      if (tweenNewLabel != null) {
        tweenNewLabel.enabled = value;
      }
    }
  }

  public TweenScale tweenNewLabel;

  /// <summary>
  /// Prefix for the Resources path of the soil sprite named by data.imgSoil.
  /// </summary>
  private string GROUND_ELEMENT_PATH = "Ground/";
  private UI2DSprite _bodySprite;
  private UI2DSprite _bgSprite;
  private AnimatedBodyController _animBodyController;
  private bool _isLocked = true;
  private UILabel _nameLabel;
  private UILabel _idLabel;
  private UnityEngine.GameObject _newTag;
  private Transform _rarityRoot;
  private BodyData _data;

  /// <summary>
  /// White, or black when locked; kept so SetToRenderer can tint the converted sprites the same
  /// way.
  /// </summary>
  private Color _allSpriteColor;

  /// <summary>
  /// The parent's local position at press time, compared on release to tell a tap from a drag.
  /// </summary>
  private Vector3 _pressPosition;

  void Awake() {
    BuildObjReference();
  }

  private void BuildObjReference() {
    _bodySprite = transform.FindChild("Body").FindChild("BodySprite").gameObject
        .GetComponent<UI2DSprite>();
    _bgSprite = transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>();
    _animBodyController = transform.FindChild("Body").FindChild("BodySprite").gameObject
        .GetComponent<AnimatedBodyController>();
    _newTag = transform.FindChild("NewLabel").gameObject;
    _rarityRoot = transform.FindChild("Rarity");
  }

  // Use this for initialization
  void Start() {
  }

  public void SetInfo(BodyData data, bool isLocked) {
    _data = data;
    int i;
    // Children are counted from 1 here: with 5 children and Rarity 3, the first three are shown
    // and the last two hidden.
    for (i = 1; i <= _rarityRoot.childCount; i++) {
      if (i > data.Rarity) {
        _rarityRoot.GetChild(i - 1).gameObject.SetActive(false);
      } else {
        _rarityRoot.GetChild(i - 1).gameObject.SetActive(true);
      }
    }

    if (data.Image != null) {
      _bodySprite.enabled = true;
      _bodySprite.sprite2D = data.Image;
      _animBodyController.enabled = false;
    } else {
      _animBodyController.enabled = true;
      _animBodyController.Set(data.img);
      _animBodyController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.normal);
      _animBodyController.SetDrawingOrder(_bodySprite.depth);
      _bodySprite.enabled = false;
      _animBodyController.headDock.gameObject.SetActive(true);
      _animBodyController._animator.enabled = false;
    }

    Sprite soil = Resources.Load(GROUND_ELEMENT_PATH + data.imgSoil, typeof(Sprite)) as Sprite;
    _bgSprite.sprite2D = soil;

    _allSpriteColor = Color.white;
    if (isLocked) {
      _allSpriteColor = Color.black;
      isNew = false;
    }

    // Passing true includes inactive children, so hidden parts are tinted too.
    UI2DSprite[] uiSprites = transform.FindChild("Body").gameObject.GetComponentsInChildren<UI2DSprite>(true);

    if (uiSprites != null) {
      for (i = 0; i < uiSprites.Length; i++) {
        uiSprites[i].color = _allSpriteColor;
      }
    }

    _isLocked = isLocked;

    _animBodyController._animator.enabled = true;
    _animBodyController.SetAnimationState(AnimatedBodyController.EBodyAnimationState.normal);
    // Gives the animator two seconds before its renderers are converted.
    Invoke("SetToRenderer", 2.0f);
  }

  public void SetToRenderer() {
    // Head and tail positions are saved before the conversion and the pivot changes, then written
    // back afterwards.
    Vector3 headVector = _animBodyController.headDock.transform.localPosition;
    Vector3 tailVector = _animBodyController.tailDock.transform.localPosition;

    gameObject.GetComponent<SpriteRenderer2UI2DSprite>().ScanSpriteRenderer();
    gameObject.GetComponent<SpriteRenderer2UI2DSprite>().Transform2UI2DSprite();

    UI2DSprite[] uiSprites = transform.FindChild("Body").gameObject.GetComponentsInChildren<UI2DSprite>(true);

    if (uiSprites != null) {
      for (int i = 0; i < uiSprites.Length; i++) {
        // Entries of the array are checked for null before tinting.
        if (uiSprites[i] != null)
          uiSprites[i].color = _allSpriteColor;

      }
    }

    if (_animBodyController.headDock.gameObject.GetComponent<UI2DSprite>())
      _animBodyController.headDock.gameObject.GetComponent<UI2DSprite>().pivot = UIWidget.Pivot.Bottom;

    _animBodyController.headDock.transform.localPosition = headVector;
    if (_animBodyController.tailDock.gameObject.GetComponent<UI2DSprite>())
      _animBodyController.tailDock.gameObject.GetComponent<UI2DSprite>().pivot = UIWidget.Pivot.Top;

    _animBodyController.tailDock.transform.localPosition = tailVector;
  }

  public void OnPress(bool isPressed) {
    // Forwarded so a press that starts on a button can still drag the list; DontRequireReceiver
    // lets the message go out without error when nothing handles it.
    CollectionController.Instance.dragBG.SendMessage("OnPress", isPressed,
        SendMessageOptions.DontRequireReceiver);

    if (isPressed) {
      // The parent's position is recorded because dragging the list moves the parent.
      _pressPosition = transform.parent.localPosition;
    } else {
      if (_isLocked) {
        return;
      }

      float pos = transform.parent.localPosition.y - _pressPosition.y;
      // With a threshold of 10, a release after the list moved 25 counts as a drag and opens
      // nothing.
      if (Mathf.Abs(pos) > CollectionController.Instance.buttonDragThreshold) {
        return;
      }
      NewBodyPage.Instance.isNewInSoil = false;
      // The new tag is shown on the info page once, then cleared from this button.
      if (isNew) {
        NewBodyPage.Instance.ShowNewTag(true);
        isNew = false;
      } else {
        NewBodyPage.Instance.ShowNewTag(false);
      }

      NewBodyPage.Instance.SetMask();
      NewBodyPage.Instance.ShowInfo(_data);
      AnalyticManager.Instance.LogEvent("Collection_Info", "Body ID", _data.id);
    }
  }

  public void CloseNewBodyPage() {
    HudController.Instance.mask.RevertSortOrder();
    HudController.Instance.mask.isVisible = false;
    NewBodyPage.Instance.Hide();
    // Clears the close button's handlers along with hiding the page.
    NewBodyPage.Instance.closeButton.onClick.Clear();
  }

  public void OnDrag(Vector2 delta) {
  }
}
