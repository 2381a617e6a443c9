/*
 * Stores a serialized list of delay, duration and ease entries on an object that must also carry
 * an iTweenPath.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[ExecuteInEditMode]
[RequireComponent(typeof(iTweenPath))]
public class PathSpeed : MonoBehaviour {
	private iTweenPath _path;
	
	[HideInInspector]
	public string pathName = string.Empty;
	
	public List<PathSpeedElement> speed;
	
	#region Private methods
	private void OnEnable () {
		
	}
	
	[ExecuteInEditMode]
	private void Update () {
		
	}
	#endregion
}

[System.Serializable]
public class PathSpeedElement {
	public float delay;
	public float duration = 1;
	public EaseType easetype;
	
	public PathSpeedElement () {
	}
}
