/*
 * Plays the slash on a body part. Awake loads two hidden effect prefabs as children on this
 * object's layer. ShowSlash places the cut effect at the numbered body, replays its animation,
 * shows the close-up and turns off dragging. Three seconds later DealSlash hides the close-up and
 * asks BodyController to cut. If the cut fails, the gesture's drag distance is passed on as an
 * OnDrag message.
 */
using UnityEngine;

public class CutController : MonoBehaviour {
  private const string CUT_SFX_PATH = "Art/SfxCut";
  private const string CUT_CLOSE_UP_PATH = "Art/Other/Sfx_CloseUp";
  /// <summary>
  /// Seconds from ShowSlash to DealSlash.
  /// </summary>
  private const float CUT_SFX_DURATION = 3;
  private const float HIDE_SLASH_TIME = 1f;

  public Vector3 closeUpOffset;
  public Camera uiCamera;

  private GameObject _cutSFX;
  private GameObject _closeUpSfx;
  private Gesture _currentGesture;
  private string _currentBodyName;

  private void Awake() {
    BuildObjReference();
    GenerateCutSfx();
  }

  private void Start() {
  }

  private void GenerateCutSfx() {
    _cutSFX = (Instantiate(Resources.Load(CUT_SFX_PATH)) as GameObject);
    _cutSFX.transform.parent = transform;
    _cutSFX.transform.localPosition = Vector3.zero;
    _cutSFX.transform.localScale = Vector3.one;
    _cutSFX.layer = gameObject.layer;
    // Sets every descendant's layer, not just the root's.
    NGUITools.SetChildLayer (_cutSFX.transform, _cutSFX.layer);
    _cutSFX.SetActive (false);

    _closeUpSfx =  (Instantiate(Resources.Load(CUT_CLOSE_UP_PATH)) as GameObject);
    _closeUpSfx.transform.parent = transform;
    _closeUpSfx.transform.localPosition = Vector3.zero;
    _closeUpSfx.transform.localScale = Vector3.one;
    _closeUpSfx.layer = gameObject.layer;
    NGUITools.SetChildLayer (_closeUpSfx.transform, _closeUpSfx.layer);
    _closeUpSfx.SetActive (false);
  }

  private void BuildObjReference() {
  }

  public void ShowSlash(Gesture gesture, string bodyName) {

    Debug.Log ("ShowSlash: " + bodyName);
    _currentGesture = gesture;
    _currentBodyName = bodyName;

    // bodyName must be an integer string, or int.Parse throws.
    Transform bodyTransform = BodyController.Instance.GetBodyPosition (int.Parse(bodyName));

    if (bodyTransform != null) {

      _cutSFX.transform.position = new Vector3(0, bodyTransform.position.y, 0);
      // Lifts the effect by half the body picture's height; a height of 200 adds 100 in local y.
      _cutSFX.transform.localPosition = new Vector3(_cutSFX.transform.localPosition.x, _cutSFX.transform.localPosition.y + BodyController.Instance.GetBodyPicSize(int.Parse(bodyName)).y/2, _cutSFX.transform.localPosition.z);
    }
    _cutSFX.SetActive (true);
    // Turning the Animator off and on, then Play at time 0, restarts the cut from its first frame
    // even if it is already playing.
    _cutSFX.GetComponent<Animator> ().enabled = false;
    _cutSFX.GetComponent<Animator> ().enabled = true;
    _cutSFX.GetComponent<Animator> ().SetBool ("play", true);
    _cutSFX.GetComponent<Animator> ().Play ("Base Layer.Anim_Sfx_Cut", -1, 0);

    // The close-up sits at closeUpOffset's x and z, at the top of the screen plus its y.
    _closeUpSfx.transform.localPosition = new Vector3(closeUpOffset.x, TouchDetect.Instance.ControlCamera.transform.localPosition.y + FeedController.Instance.actualResolution.y / 2 + closeUpOffset.y, closeUpOffset.z);
    
    _closeUpSfx.SetActive (true);

    // Invoke calls the method by name, so renaming DealSlash silently stops the cut.
    Invoke ("DealSlash", CUT_SFX_DURATION);

    TouchDetect.Instance.canDrag = false;
  }

  /// <summary>
  /// Reads the gesture and body stored by the latest ShowSlash, so two slashes within three seconds
  /// both use the second one's values.
  /// </summary>
  public void DealSlash() {
    _closeUpSfx.SetActive (false);
    bool isCut = BodyController.Instance.CutBody (_currentBodyName);
    if (!isCut) {
      // Start (100,50) and position (160,20) give a delta of (60,-30).
      Vector2 delta = _currentGesture.Position - _currentGesture.StartPosition;
      InputController.Instance.touchController.gameObject.SendMessage ("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
  }
}
