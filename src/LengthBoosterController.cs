/*
 * Drives the booster buttons. Refresh masks the panel while the length record is below the unlock
 * level, then binds each booster entry to the button at the same index. TryToBuyBooster checks
 * worm tokens, logs an analytics event chosen by the booster's order, and asks the pot to grow
 * fast.
 */
using UnityEngine;
using System.Collections.Generic;

public class LengthBoosterController : MonoBehaviour
{
		[HideInInspector]public Pot pot;
	
		public GameObject mask;
		public UILabel lockText;
	
		public List<GameObject> boosterButtonList;
	
		private string _lockString = string.Empty;
		
	
		
		// Use this for initialization
		void Start ()
		{
			//controller is not the same as purchase controller,it's the controller for top 3 buttons
			LocalizationManager.Instance.variableReplaceDict["#LOCK_LENGTH"] = LengthBoosterDataCenter.Instance.openLevel.ToString();
				
		}

		
	
		public void Refresh()
		{
				
		// Stays locked while the total length record is below openLevel; reaching it exactly
		// unlocks.
		if(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord<LengthBoosterDataCenter.Instance.openLevel){
						mask.SetActive(true);
						lockText.text = _lockString;
				}else{
						mask.SetActive(false);
				}
				List<LengthBoosterData> dataList = LengthBoosterDataCenter.Instance.GetBoosterData();
				// Needs boosterButtonList to have at least as many entries as the data list.
				for(int i=0; i<dataList.Count; i++){
						SetButton(boosterButtonList[i],dataList[i]);
				}
		}
		
		public void SetButton(GameObject button,LengthBoosterData data)
		{
				button.GetComponent<LengthBoosterButton>().controller = this;
				button.GetComponent<LengthBoosterButton>().SetButtonData(data);
		}
		
		public void TryToBuyBooster(LengthBoosterData data)
		{
				if(data.price>GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalWormTokens){
						return;
				}
				// Orders other than 2 or 3 keep the first event name.
				string _event = "Booster_Purchase_1";
				switch(data.order){
						case 1:
								break;
						case 2:
								_event = "Booster_Purchase_2";
								break;
						case 3:
								_event = "Booster_Purchase_3";
								break;
				}
				
				// The logged value is the current body count plus one.
				AnalyticManager.Instance.LogEvent(_event ,"Length",(BodyController.Instance.bodyCount+1).ToString());
				pot.FastGrow(data);
		}
}
