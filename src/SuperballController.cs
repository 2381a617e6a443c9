/*
 * Shows and spends the player's superball count held in persisted dynamic data, and opens the
 * social gift request list when the player has none left.
 */
using UnityEngine;

public class SuperballController : MonoBehaviour {

	#region Member variables
	private static SuperballController _instance;
	
	public UILabel superballCountLabel;
	public SocialPanel connectSocialPanel;
	#endregion
	
	#region Properties
	public static SuperballController Instance {
		get {
			return _instance;
		}
	}
	#endregion
	
	#region Monobehaviours
	void Awake () {
		if(_instance == null){
			_instance = this;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdateSuperballCount();
	}
	#endregion
	
	#region Methods
	public void TryUseSuperball ()
	{
		// At zero or below nothing is spent and the gift request list opens.
		if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball <= 0){
			// out of stock
			connectSocialPanel.OpenGiftReqList();
		}else{
			// fire
			Debug.Log("Use superball");
			// Decrements the count, then refreshes the label.
			GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball--;
			UpdateSuperballCount();
		}
	}
	
	public void UpdateSuperballCount ()
	{
		Debug.Log("UpdateSuperballCount: " + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball);
		
		// The label is hidden only at exactly zero; any other count, including a negative one, is
		// shown.
		if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball == 0){
			// out of stock
			superballCountLabel.gameObject.SetActive(false);
		}else{
			superballCountLabel.gameObject.SetActive(true);
			superballCountLabel.text = string.Empty + GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball;
		}
	}
	#endregion
}
