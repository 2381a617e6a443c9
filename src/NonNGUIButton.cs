/*
 * Acts as a button for a plain collider: when a click is released over it, it sends a message
 * named after this GameObject to controller.
 */
using UnityEngine;

public class NonNGUIButton : MonoBehaviour
{
    public GameObject controller;
	// Use this for initialization
	private void Start ()
    {
	
	}
	
    private void OnMouseUpAsButton()
    {
        controller.SendMessage(this.name, SendMessageOptions.DontRequireReceiver);
    }
}
