/*
 * Forwards a release to target only when no drag happened since the press, so a drag that starts
 * on the grid never counts as a tap. Press-down events are never forwarded.
 */
using UnityEngine;

public class GridPressForwarder : MonoBehaviour
{
    public GameObject target;
    private bool _isPressInterruptedByDrag = false;

    public void OnDrag(Vector2 delta)
    {
        _isPressInterruptedByDrag = true;
    }

    public void OnPress(bool isPress)
    {
        if (isPress)
        {
            _isPressInterruptedByDrag = false;
        }
        else
        {
            if (_isPressInterruptedByDrag)
            {
                return;
            }

            if (target != null)
            {
                target.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
