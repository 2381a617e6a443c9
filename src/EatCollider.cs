using UnityEngine;

public class EatCollider : MonoBehaviour {
    public void OnPress(bool pressed) {
        // Presses are dropped while canPress is false, including releases, so a press can end
        // without OnBribelixRelease.
        if (!TouchDetect.Instance.canPress)
            return;
        if (pressed)
            InputController.Instance.OnBribelixPress();
        else
            InputController.Instance.OnBribelixRelease();
    }
}
