using UnityEngine;

/// <summary>
/// Editor harness. Ticking REFRESH runs the checked steps once, then clears it. The test list holds
/// the same body reference duplicateNumber times, so AttachResult moves that one object over and
/// over.
/// </summary>
public class ResultScreenControllerTest : MonoBehaviour {
	
	public bool REFRESH;
	public bool isShow;
	public bool isAttachTestResult;
	public bool isPlayDropToPot;
	public bool isPopupNextBody;
	public GameObject bodyToAttached;
	public int duplicateNumber;
	
	void Update () {
		if(REFRESH){
			REFRESH = false;
			if(isShow) ResultScreenController.Instance.Show();
			else ResultScreenController.Instance.Hide();
			if(isAttachTestResult){
				System.Collections.Generic.List<GameObject> list = new System.Collections.Generic.List<GameObject>();
				for(int i=0; i<duplicateNumber; i++){
					list.Add(bodyToAttached);
				}
				ResultScreenController.Instance.AttachResult(list);
			}
			if(isPlayDropToPot) ResultScreenController.Instance.WholeBodyDropDown();
			if(isPopupNextBody) ResultScreenController.Instance.PopupNextBody();
		}
	}
}
