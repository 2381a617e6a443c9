using UnityEngine;

public class HeadCollision : MonoBehaviour {
	
  private HeadController _controller;
    
  // Use this for initialization
  void Start() {
    BuildObjReference();
  }
    
  void BuildObjReference() {
    // Needs a HeadController on a parent, or _controller stays null and Eat throws.
    _controller = NGUITools.FindInParents<HeadController>(gameObject);
  }

	void OnTriggerEnter(Collider col) {
		if (IsColliderFood (col.gameObject)) {
			// The collider is disabled first so the same food cannot trigger Eat twice.
			col.collider.enabled = false;
			bool isEat = _controller.Eat (col.gameObject);
			if (!isEat) {
        col.gameObject.GetComponent<FoodFly>().HitNonMouthCollider();
			}
		}
	}

  // Only check if it's food, or bomb.
  bool IsColliderFood(GameObject colObj) {
    if (colObj.GetComponent<FoodFly>() == null) 
      return false;
    return true;
  }

  /* Sinc EatCollider has a large area, this allow head to receive press event too */
  public void OnPress(bool pressed) {
    if (!TouchDetect.Instance.canPress)
      return;
    if (pressed)
      InputController.Instance.OnBribelixPress();
    else
      InputController.Instance.OnBribelixRelease();
  }
}
