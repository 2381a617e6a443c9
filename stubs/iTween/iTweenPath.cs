// Stand-in for iTween's iTweenPath component, written for this project's callers: a named list of
// path nodes, found by name among the scene's paths.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	/// <summary>The nodes of the scene's path with that name (any case), or null when there is none.</summary>
	public static Vector3[] GetPath(string requestedName)
	{
		foreach (var path in FindObjectsOfType<iTweenPath>())
		{
			if (path.enabled && string.Equals(path.pathName, requestedName, StringComparison.OrdinalIgnoreCase))
			{
				return path.nodes.ToArray();
			}
		}
		Debug.LogWarning("iTweenPath: the scene has no path named " + requestedName);
		return null;
	}
}
