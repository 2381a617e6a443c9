/*
 * Ticking isPlayTween in the Inspector calls ShowClock on the sibling BodyCDStatus once, then
 * clears the flag.
 */
using UnityEngine;

public class BodyCDStatusTest : MonoBehaviour
{
  BodyCDStatus _controller;

  public bool isPlayTween;

  void Awake()
  {
    _controller = gameObject.GetComponent<BodyCDStatus>();
  }

  void Update()
  {
    if(isPlayTween) {
      isPlayTween = false;
      _controller.ShowClock();
    }
  }

}
