/*
 * On release, unless the camera is already scrolling, snaps it back and scrolls to the next
 * growing body.
 */
using UnityEngine;


public class SlotHint : MonoBehaviour
{
		public void OnPress (bool isPress)
		{
				if (!isPress) {
						if (!CameraMover.Instance.isScrolling) {
								CameraMover.Instance.ImmediatelyRepositionCamera ();
								CameraMover.Instance.ScrollToNextGrowingBody ();
						}
				}
		}
}
