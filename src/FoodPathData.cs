/*
 * Keeps per-path ease types and PathSpeed components for iTweenPath children, looked up by path
 * name. Setting scanPath or refreshEasetype in the Inspector runs ScanPath or BuildDict on the
 * next Update, since the class runs in edit mode. ScanPath refills the ease list with Linear
 * defaults. BuildDict, which Start also runs, turns both lists into dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FoodPathData : MonoBehaviour 
{
	public List<FoodPath> pathEaseTypeList;
	public List<PathSpeed> pathSpeedList;

	private Dictionary<string, FoodPath> _pathDict = new Dictionary<string, FoodPath>();

	private Dictionary<string, PathSpeed> _pathSpeedDict = new Dictionary<string, PathSpeed>();
	
	#region Singleton
	private static FoodPathData _instance;

	public static FoodPathData Instance
	{
		get
		{
			return _instance;
		}
	}
	#endregion

	#region Inspector callbacks
	public bool scanPath;

	public bool refreshEasetype;
	#endregion

	void Awake()
	{
		// Only the first instance to wake becomes the singleton; later instances are not
		// registered.
		if (_instance == null)
		{
			_instance = this;
		}
	}

	[ExecuteInEditMode]
	void Update()
	{
		if (scanPath)
		{
			// The flag is reset before the work is done, so each setting of it runs the action
			// once.
			scanPath = false;
			ScanPath();
		}

		if (refreshEasetype)
		{
			refreshEasetype = false;
			BuildDict();
		}
	}

	void Start()
	{
		BuildDict();
	}
	
	void ScanPath()
	{
		iTweenPath[] paths = gameObject.GetComponentsInChildren<iTweenPath>();
		
		pathEaseTypeList = new List<FoodPath>();
		_pathSpeedDict.Clear();

		if (paths != null)
		{
			for(int i = 0 ; i < paths.Length ; i++)
			{
				FoodPath path = new FoodPath();
				path.Name = paths[i].pathName;
				path.easeType = Holoville.HOTween.EaseType.Linear;
				pathEaseTypeList.Add(path);

				PathSpeed speed = paths[i].gameObject.GetComponent<PathSpeed>();
				if (speed != null)
				{
					pathSpeedList.Add(speed);
				}
			}
		}
	}

	void BuildDict()
	{
		// Both lists must be present; if either is null, the dictionaries keep their previous
		// contents.
		if (pathEaseTypeList == null || pathSpeedList == null)
		{
			return;
		}

		_pathDict.Clear();
		_pathSpeedDict.Clear();

		for (int i = 0; i < pathEaseTypeList.Count; i++)
		{
			_pathDict[pathEaseTypeList[i].Name] = pathEaseTypeList[i];
		}

		for(int i = 0 ; i < pathSpeedList.Count ; i++)
		{
			if (pathSpeedList[i] != null)
			{
				_pathSpeedDict[pathSpeedList[i].pathName] = pathSpeedList[i];
			}
		}
	}
	
	public Vector3[] GetPathByName(string pathName)
	{
		return iTweenPath.GetPath(pathName);
	}
	
	public Holoville.HOTween.EaseType GetEaseTypeByName(string pathName)
	{
		if (_pathDict.ContainsKey(pathName))
		{
			return _pathDict[pathName].easeType;
		}
		else
		{
			// An unknown name falls back to Linear rather than failing.
			return Holoville.HOTween.EaseType.Linear;
		}
	}

	public PathSpeed GetPathSpeedByName(string pathName)
	{
		if (_pathSpeedDict.ContainsKey(pathName))
		{
			return _pathSpeedDict[pathName];
		}
		else
		{
			return null;
		}
	}
}
