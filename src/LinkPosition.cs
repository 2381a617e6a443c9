/*
 * Copies the linked transform's world position onto this object on every physics step.
 */
using UnityEngine;

public class LinkPosition : MonoBehaviour {
	
	public Transform _linkTarget;
	
	private void FixedUpdate () {
		
		if (_linkTarget != null)
		{
			this.transform.position = _linkTarget.position;	
		}
	
	}
}
