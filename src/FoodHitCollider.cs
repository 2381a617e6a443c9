using UnityEngine;

public class FoodHitCollider : MonoBehaviour {
	public bool isEnabledDuringOpeningMouth = true;

	void Start() {
    
	}

	void BuildObjReference() {
	}

	void OnTriggerEnter(Collider col) {
		if (!IsColliderFood (col.gameObject))
			return;
		// When isEnabledDuringOpeningMouth is false, food only counts while the head ratio is
		// about zero.
		if (!isEnabledDuringOpeningMouth && !Mathf.Approximately (HeadController.Instance.GetCurrentRatio (), 0))
			return;
		col.gameObject.GetComponent<FoodFly> ().HitNonMouthCollider ();
	}

	// Only check if it's food, or bomb. 
	bool IsColliderFood(GameObject colObj) {
		// Anything carrying FoodFly counts, bombs included.
		if (colObj.GetComponent<FoodFly>() == null) 
			return false;
		return true;
	}

	/* Sinc EatCollider has a large area, this allow head to receive press event too */
	public void OnPress(bool pressed) {
		// Same gate as EatCollider, so head and eat area forward presses the same way.
		if (!TouchDetect.Instance.canPress)
			return;
		if (pressed)
			InputController.Instance.OnBribelixPress();
		else
			InputController.Instance.OnBribelixRelease();
	}
}
