using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stores environment data from CSV files, and provide the EnvironmentData to other classes.
/// </summary>
public class EnvironmentDataCenter : MonoBehaviour 
{
	public List<EnvironmentData> environmentDataList = new List<EnvironmentData>();

	private Dictionary<string, EnvironmentData> _environmentDataDict = new Dictionary<string, EnvironmentData>();

	void Awake()
	{
		BuildDataDict();
	}

	/// <summary>
	/// The dictionary is rebuilt before the ground is set, because the ground may read environments
	/// through this lookup.
	/// </summary>
	public void RefreshData()
	{
		BuildDataDict();
		GroundController.Instance.SetGround();
	}

	/// <summary>
	/// Builds the lookup dictionary from the environment data list.
	/// </summary>
	public void BuildDataDict()
	{
		if (environmentDataList == null)
			return;

		_environmentDataDict.Clear();

		for (int i = 0; i < environmentDataList.Count; i++)
		{
			// Duplicate ids keep the last row. A null id throws here.
			_environmentDataDict[environmentDataList[i].id] = environmentDataList[i];
		}
	}

	public EnvironmentData GetEnvironmentDataWithID(string ID)
	{
		if (_environmentDataDict != null && _environmentDataDict.ContainsKey(ID))
		{
			return _environmentDataDict[ID];
		}
		else
		{
			return null;
		}
	}
}
