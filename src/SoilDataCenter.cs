/*
 * Keeps soil definitions from a serialized list and looks them up by id through a dictionary built
 * in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoilData
{
	public string id;
	public string TEXT_name;
    public string TEXT_description;
	public string img;
	public string treasure1;
	public int treasureRate1;
	public string treasure2;
	public int treasureRate2;
	public int moldRate;
	public int moldInterval;
	public int moldValue;
}

public class SoilDataCenter : MonoBehaviour {

	public List<SoilData> soilDataList = new List<SoilData>();
	private Dictionary<string, SoilData> _soilDataDict = new Dictionary<string, SoilData>();

	private void Awake()
	{
		BuildSoilDataDict();
	}
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// A later list entry with a repeated id replaces the earlier one.
	/// </summary>
	public void BuildSoilDataDict(){
		if (soilDataList == null) {
			return;
		}

		_soilDataDict.Clear();
		for(int i=0;i<soilDataList.Count;i++){
			_soilDataDict[soilDataList[i].id] = soilDataList[i];
		}
	}

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public SoilData GetSoilWithID(string ID){
		if(_soilDataDict != null && _soilDataDict.ContainsKey(ID))
			return _soilDataDict[ID];
		return null;
	}
}
