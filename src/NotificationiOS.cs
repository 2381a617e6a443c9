/*
 * Declares an empty component, so it receives none of the notification broadcasts.
 */
using UnityEngine;

public class NotificationiOS : MonoBehaviour {
	
}
