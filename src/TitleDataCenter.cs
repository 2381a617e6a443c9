/*
 * Maps a collection count to a localized title through TotalCollection thresholds.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TitleData
{
	public int TotalCollection;
	public string RankupReward;
	public int RankupRewardAmount;
}


public class TitleDataCenter : MonoBehaviour {

	public List<TitleData> titleDataList = new List<TitleData>();

	/// <summary>
	/// Scans from the last entry down: thresholds 0, 10 and 25 with a count of 12 match index 1 and
	/// return "Title_2".
	/// </summary>
	public string GetTitleStringFromCollectionNumber(int collection){
		string ret = string.Empty;
		for(int i = titleDataList.Count-1; i >=0;i--){
			if(collection >= titleDataList[i].TotalCollection){
				return LocalizationManager.Instance.GetText("Title_" + (i+1).ToString() );
			}
		}
		return ret;
	}
}
