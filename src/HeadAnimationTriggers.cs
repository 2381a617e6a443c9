using UnityEngine;
using Holoville.HOTween;

public class HeadAnimationTriggers : MonoBehaviour {
  private static HeadAnimationTriggers _instance;

  public float YAmount = 5;
  public float bombDuration = 0.4f;
  public int loopTimes = 6;
  public EaseType easeType = EaseType.EaseInElastic;
  private float _totalY;

  public static HeadAnimationTriggers Instance {
    get {
      return _instance;
    }
  }

  private void Awake() {
    if (_instance == null) _instance = this;
  }

  /// <summary>
  /// Plays the sound, then bounces the control camera up by YAmount and back, loopTimes times.
  /// </summary>
  public void OnBombShake() {
    AudioManager.Instance.Play (AudioManager.ESFXType.BombHead, false);
    // A shake still bouncing keeps the height it started from.
    if (!HOTween.IsTweening (TouchDetect.Instance.ControlCamera.transform)) _totalY = TouchDetect.Instance.ControlCamera.transform.localPosition.y;
    Debug.Log ("_totalY: " + _totalY);
    // Killing running tweens and putting the camera back first stops overlapping shakes from
    // drifting the camera; x and z are reset to 0.
    HOTween.Kill (TouchDetect.Instance.ControlCamera.transform);
    TouchDetect.Instance.ControlCamera.transform.localPosition = new Vector3 (0, _totalY, 0);
    HOTween.To (TouchDetect.Instance.ControlCamera.transform, bombDuration, 
                new TweenParms ().Prop ("localPosition", new Vector3 (0, _totalY+YAmount, 0)).Loops (loopTimes, LoopType.Yoyo).Ease (easeType));
    }
}
