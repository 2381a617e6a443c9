/*
 * Relays collection count changes from CollectionController to onTitleChange listeners. A title
 * index counts as locked while it exceeds the current collection number.
 */
using UnityEngine;

public class TitleManager : MonoBehaviour {
	public delegate void OnTitleChange(int newTitleIndex);
	public OnTitleChange onTitleChange;
	private static TitleManager _instance = null;
	public static TitleManager Instance { get { return _instance; } }
	// Use this for initialization
	void Awake() {
		if(_instance == null) {
			_instance = this;
		}
	}

	void Start () {
		RegisterDelegates();
	}

	private void RegisterDelegates() {
		CollectionController.Instance.onCollectionNumberChange -= OnCollectionNumberChanged;
		CollectionController.Instance.onCollectionNumberChange += OnCollectionNumberChanged;
	}

	public void OnCollectionNumberChanged(int newNumber) {
		if(onTitleChange != null) {
			onTitleChange(newNumber);
		}
	}

	public bool isItemLocked(int titleIndex) {
		// An index equal to the number is unlocked; with 3 collected, index 3 is open and 4 is
		// locked.
		if(titleIndex > CollectionController.Instance.GetCurrentCollectionNumber()) {
			return true;
		}
		else {
			return false;
		}
	}
	

}
