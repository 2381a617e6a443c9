/*
 * When a press is released and the camera is not scrolling, this repositions the camera and
 * scrolls it to the bottom.
 */
using UnityEngine;

public class CapHint : MonoBehaviour
{
    public CapHint() {}

    public void OnPress(bool isPress)
    {
        if(!isPress && !CameraMover.Instance.isScrolling)
        {
            CameraMover.Instance.ImmediatelyRepositionCamera();
            CameraMover.Instance.ScrollToBottom();
        }
        
    }
}
