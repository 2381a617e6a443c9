using UnityEngine;
using System.Collections.Generic;

public class GrowUpCD : MonoBehaviour
{
	public const string SLOT_PREFAB_PATH = "GUI/"; 
	public const string DEFAULT_SLOT_TYPE = "GrowUpSlot"; 
	public float SLOT_X_OFFSET = 80.0f; 
	public float SLOT_Y_OFFSET = -20.0f; 
	public float CHECK_CD_INTERVAL = 0.5f; 
	
	private List<UILabel> _availableCDLabelList = new List<UILabel>();		// Count of index not in this dict means available
	private Dictionary<int, UILabel> _countingCDLabelDict = new Dictionary<int, UILabel>();
	private List<int> _expiredIndexList = new List<int>();

	// Use this for initialization
	void Start() 
	{
	
	}

	/// <summary>
	/// Clears existing children, then lays slots out diagonally: the first at zero, each next one
	/// offset by (80, -20) from the previous.
	/// </summary>
	public void SetMaxCDSlot(int maxSlot)
	{
		int i = 0;
		for (i = transform.childCount - 1; i >= 0; i--)
		{
			// Destroy is deferred to the end of the frame, so children still count until then; the
			// label collections are cleared below so no destroyed label is used again.
			Destroy(transform.GetChild(i).gameObject);
		}
		_availableCDLabelList.Clear();
		_countingCDLabelDict.Clear();
		
		Vector3 nextSlotPos = Vector3.zero;
		GameObject slot = InstantiateSlot();
		_availableCDLabelList.Add(slot.GetComponent<UILabel>());
		for (int j = 1; j < maxSlot; j++)
		{
			slot = InstantiateSlot();	
			slot.transform.localPosition = nextSlotPos + new Vector3(SLOT_X_OFFSET, SLOT_Y_OFFSET, 0);
			nextSlotPos = slot.transform.localPosition;
			_availableCDLabelList.Add(slot.GetComponent<UILabel>());
		}
	}

	public void AddMaxCDSlot(int number)
	{
		for (int i = 0; i < number; i++)
		{
			// Added slots all sit at the local origin, not continuing the diagonal.
			GameObject slot = InstantiateSlot();
			_availableCDLabelList.Add(slot.GetComponent<UILabel>());
		}
	}
	
	public void PushCD(int index, float CDTime)
	{
		// An index already counting gives its label back before it takes one again.
		RemoveCD(index);
		if (_availableCDLabelList.Count == 0)
		{
			Debug.LogError("Try to push CD while no slot available!");
			return;
		}
		
		// CDTime is an absolute real-time deadline, turned here into seconds remaining.
		float CD = CDTime - Time.realtimeSinceStartup;

		_availableCDLabelList[0].text = CD.ToString("0.0");
		_countingCDLabelDict[index] = _availableCDLabelList[0];
		_availableCDLabelList.RemoveAt(0);
		
		// Only the first active countdown starts the repeat; one still running from a removed
		// countdown is cancelled first, so it never runs twice.
		if (_countingCDLabelDict.Count == 1)
		{	//the first CD will trigger update
			CancelInvoke("CheckCD");
			InvokeRepeating("CheckCD", 0.0f, CHECK_CD_INTERVAL);
		}
	}
	
	public void RemoveCD(int index)
	{
		if (_countingCDLabelDict.ContainsKey(index))
		{
			_countingCDLabelDict[index].text = "0";
			_availableCDLabelList.Add (_countingCDLabelDict[index]);
			_countingCDLabelDict.Remove (index);
		}
	}

	/// <summary>
	/// Invoked by InvokeRepeatingly
	/// </summary>
	private void CheckCD()
	{
		float CD = 0.0f;
		_expiredIndexList.Clear();
		foreach (KeyValuePair<int, UILabel> kv in _countingCDLabelDict)
		{
			// The label text holds the countdown, so each check subtracts one interval from the
			// parsed value instead of rereading the clock.
			CD = float.Parse(kv.Value.text) - CHECK_CD_INTERVAL;
			if (CD > 0.0f)
			{
				kv.Value.text = CD.ToString("0.0");
			}
			else
			{
				kv.Value.text = "0";
				_expiredIndexList.Add(kv.Key);
				_availableCDLabelList.Add(kv.Value);
			}
		}
		
		//recover expired indexes
		for (int i = 0; i < _expiredIndexList.Count; i++)
		{
			_countingCDLabelDict.Remove(_expiredIndexList[i]);
		}
		
		if (_countingCDLabelDict.Count == 0)
		{	//stop invoke due to all CD has expired
			CancelInvoke("CheckCD");
		}
	}
	
	private GameObject InstantiateSlot()
	{
		GameObject slot =  Instantiate(Resources.Load(GrowUpCD.SLOT_PREFAB_PATH + GrowUpCD.DEFAULT_SLOT_TYPE)) as GameObject;
		slot.transform.parent = transform;
		slot.transform.localScale = Vector3.one;
		slot.transform.localPosition = Vector3.zero;
		return slot;
	}
}
