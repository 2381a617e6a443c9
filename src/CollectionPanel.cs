/*
 * Shows collection progress as a label reading collected count over total body data entries, e.g.
 * "3/12", with both labels found by child name in Awake.
 */
using UnityEngine;

public class CollectionPanel : MonoBehaviour
{
	private UILabel _title;
	private UILabel _currentStatus;

	private void Awake()
	{
		_title = transform.FindChild("Title").gameObject.GetComponent<UILabel>();
		_currentStatus = transform.FindChild("Current").gameObject.GetComponent<UILabel>();
	}

	public void RefreshStatus()
	{
		_currentStatus.text = string.Empty + CollectionController.Instance.BodydataCollection.Count + "/" + GameDataCenter.Instance.BodyData.BodyDataList.Count;
	}
}
