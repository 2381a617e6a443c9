/*
 * Holds treasure definitions and indexes them by id in Awake. The first instance to wake becomes
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TreasureData
{
	public string id;
	public string TEXT_name;
	public string img;
	public int value;
}

public class TreasureDataCenter : MonoBehaviour {

	private static TreasureDataCenter _instance;
	public static TreasureDataCenter Instance {
		get {
			return _instance;
		}
	}

	public List<TreasureData> treasureDataList = new List<TreasureData>();
	private Dictionary<string, TreasureData> _treasureDataDict = new Dictionary<string, TreasureData>();
	
	void Awake(){
		if(_instance == null)
			_instance = this;
		BuildDict();
	}

	/// <summary>
	/// Rebuilt from treasureDataList. A repeated id keeps the later entry.
	/// </summary>
	void BuildDict(){
		_treasureDataDict.Clear();
		for(int i=0;i<treasureDataList.Count;i++){
			_treasureDataDict[ treasureDataList[i].id ] = treasureDataList[i];
		}
	}
}
