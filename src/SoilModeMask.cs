/*
 * Dims a UIPanel mask by the control camera's height while the mask is enabled, recomputing the
 * alpha every FixedUpdate from the camera's distance above a floor taken at Start.
 */
using UnityEngine;
using Holoville.HOTween;

public class SoilModeMask : MonoBehaviour {
  bool _isEnabled = false;
  UIPanel _maskPanel;
  float _minCameraY;
  float CAMERA_Y_RANGE = 500f;
  float MAX_MASK_ALPHA = 0.5f;

  public bool isEnabled {
    get {
      return _isEnabled;
    }
    // Setting before Start only records the flag; Start applies it to the panel.
    set {

      if(_maskPanel != null ) {
        _maskPanel.enabled = value;
      }
      _isEnabled = value;
    }
  }

  void Start()
  {
    _maskPanel = gameObject.GetComponent<UIPanel>();
    _maskPanel.enabled = _isEnabled;
    // The floor is the ground top minus the camera drag's momentum amount.
    _minCameraY = CameraMover.Instance.cameraGroundTop.localPosition.y 
      - TouchDetect.Instance.ControlCamera.gameObject.GetComponent<UIDraggableCamera>().momentumAmount;
  }
  
  void FixedUpdate()
  {
    if(_maskPanel == null || _maskPanel.enabled == false) {
      return;
    }

    float _currentCameraY = TouchDetect.Instance.ControlCamera.transform.localPosition.y;
    // At the floor the alpha is 0.5; 250 units above it, 0.5 × (1 − 0.5) = 0.25; 500 units above
    // it, 0.
    _maskPanel.alpha = MAX_MASK_ALPHA * (1 - (_currentCameraY - _minCameraY)/CAMERA_Y_RANGE);
  }

}
