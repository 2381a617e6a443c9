/*
 * Relays a button's press to onButtonPressed and its release to onButtonReleased, either of which
 * may be null.
 */
using UnityEngine;

public class MessageBoxInput : MonoBehaviour 
{
    
    public delegate void OnButtonPressed();
    public delegate void OnButtonReleased();

	public OnButtonPressed onButtonPressed;
    public OnButtonReleased onButtonReleased;

    public void OnPress( bool isPressed)
    {
        // A press never falls through to the release branch, even with no press handler.
        if (onButtonPressed != null && isPressed)
        {
            onButtonPressed();
        }
        else if (onButtonReleased != null && !(isPressed))
        {
            onButtonReleased();
        }
    }

    public void Clear()
    {
        onButtonPressed = null;
        onButtonReleased = null;
    }

}
