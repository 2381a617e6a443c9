/*
 * Decides once per press whether a drag is vertical or horizontal, then forwards each later drag
 * delta only to the matching target. OnPress starts sampling. The first sampleAmount deltas are
 * averaged as slopes and compared with angleThreshold, and those sampled deltas are not forwarded
 * themselves. Press events go to both targets whatever the direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForbidCrossDrag : MonoBehaviour
{
    public enum EDirection
    {
        VERTICAL = 0,
        HORIZONTAL,
        NONE
    }
    
    public GameObject verticalTarget;
    public GameObject horizontalTarget;
    public float angleThreshold;
    public int sampleAmount = 3;
    
    private float _angleRadian;
    private bool _isFixDirection;
    private EDirection _fixDirection = EDirection.NONE;
    private bool _isFirstDragAfterPress;
    private List<Vector2> _deltaSamples = new List<Vector2>();

    private void Start()
    {
        // Converted only once in Start, so changing angleThreshold afterwards has no effect.
        _angleRadian = Mathf.Deg2Rad * angleThreshold;
    }

    private void Update()
    {
        
    }

    public void OnDrag(Vector2 delta)
    {
        // Before any press, or after a release, _fixDirection is NONE, so neither branch forwards
        // anything.
        if (!_isFirstDragAfterPress)
        {
            if (_fixDirection == EDirection.VERTICAL && verticalTarget != null)
            {
                verticalTarget.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
            }
            else if (_fixDirection == EDirection.HORIZONTAL && horizontalTarget != null)
            {
                horizontalTarget.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            _deltaSamples.Add(delta);
            if (_deltaSamples.Count < sampleAmount)
            {
                return;
            }

            _isFirstDragAfterPress = false;
            float totalSlope = 0f;
            for (int index = 0; index < _deltaSamples.Count; ++index)
            {
                // A zero x component would divide by zero, so any such sample settles the
                // direction as vertical at once and skips the average.
                if (Mathf.Approximately(_deltaSamples[index].x, 0.0f))
                {
                    _fixDirection = EDirection.VERTICAL;
                    return;
                }
                totalSlope += (_deltaSamples[index].y / _deltaSamples[index].x);                    
            }

            totalSlope /= (float)_deltaSamples.Count;
            _deltaSamples.Clear();
            // Example with angleThreshold 45, where tan is 1: samples (1,2), (1,3) and (2,2) give
            // slopes 2, 3 and 1, so the average is 2, which is greater than 1 and gives vertical.
            // An average of 0.5 lies between -1 and 1 and gives horizontal.
            if ((totalSlope > 0f && totalSlope > Mathf.Tan(_angleRadian)) || (totalSlope <= 0.0f && totalSlope <= -Mathf.Tan(_angleRadian)))
            {
                _fixDirection = EDirection.VERTICAL;
            }
            else
            {
                _fixDirection = EDirection.HORIZONTAL;
            }
            
        }
    }

    public void OnPress(bool isPress)
    {
        if (isPress)
        {
            _isFirstDragAfterPress = true;
            _deltaSamples.Clear();
        }
        else
        {
            _isFirstDragAfterPress = false;
            _fixDirection = EDirection.NONE;
        }
        
        if (verticalTarget != null)
        {
            verticalTarget.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
        }
        if (horizontalTarget != null)
        {
            horizontalTarget.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
        }
    }
}
