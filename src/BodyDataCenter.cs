/*
 * Holds the list of body definitions and finds them by id. Before Initialize has run it scans the
 * list; after that it reads a dictionary built from the list. GetDataFromFoodID picks a body for
 * an eaten food by rolling against that food's mutation rates, falling back to the food's default
 * body. ConvertToGameData refreshes each entry's sprite and ratios, then rebuilds the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyDataCenter : MonoBehaviour
{
		public List<BodyData> BodyDataList = new List<BodyData>();
		/// <summary>
		/// Keyed by BodyData.id; when an id is duplicated, the last list entry wins.
		/// </summary>
		private Dictionary<string, BodyData> _bodyDataDict = new Dictionary<string, BodyData>();
		public List<string> rateUsPopUpID;
		public bool isInitialized =false;
		
		static string BODY_SPRITE_PATH = "Art/BodySet/";
			
		[ExecuteInEditMode]
		public void ConvertToGameData()
		{
								Debug.Log("ConvertToGameData: " + BodyDataList.Count);
								if(BodyDataList==null){
										return;
								}
								for(int i=0;i<BodyDataList.Count;i++){
										BodyDataList[i].ConvertToGameData();
								}
								Initialize();
		}
		
		
		// Use this for initialization
		
		void Start ()
		{
				Initialize();
		}
		
		private void Initialize()
		{
				_bodyDataDict.Clear();
				for (int i=0; i<BodyDataList.Count; i++) {
						_bodyDataDict [BodyDataList[i].id] = BodyDataList[i];
				}
				isInitialized =true;
		}
		public BodyData GetDataFromBodyID (string bodyID)
		{
				BodyData _data = null;
			
				// The pre-initialize scan returns the first matching id, unlike the dictionary. On
				// a miss it falls through to the still-empty dictionary and returns null.
				if(!isInitialized)
				{
						for (int i=0; i<BodyDataList.Count; i++) {
								if(string.Compare(bodyID, BodyDataList[i].id)==0){
										return BodyDataList[i];
								}
						}
						
				}
				
				if(_bodyDataDict.ContainsKey(bodyID))
					_data = _bodyDataDict[bodyID];
				return _data;
		}
		
		public BodyData GetDataFromFoodID (string foodID)
		{
				BodyData _data = null;
				FeedData feedData = GameDataCenter.Instance.FeedData.GetFeedDataByID (foodID);
				if (feedData.staticData.Mutations == null || feedData.staticData.Mutations.Count == 0) {
						Debug.Log ("Mutate data empty. use default body");
						_data = GetDataFromBodyID (feedData.staticData.defaultBodyID);
				} else {
						// randomRate is 0 to 99. Rates are summed as truncated integer percents,
						// e.g. rates 0.1 and 0.25 give bounds 10 and 35, so a roll of 20 selects
						// the second mutation.
						int randomRate = Random.Range (0, 100);
						int rateOffset = 0;
						for (int i=0; i<feedData.staticData.Mutations.Count; i++) {
								rateOffset += (int)(feedData.staticData.Mutations [i].mutationRate * 100);
								if (randomRate < rateOffset) {
										Debug.Log ("Mutate! Eat " + foodID + " => " + feedData.staticData.Mutations [i].bodyID + " out of probability " + feedData.staticData.Mutations [i].mutationRate);
										_data = GetDataFromBodyID (feedData.staticData.Mutations [i].bodyID);
										break;
								}
						}
						// Reached when the roll is at or above the summed rates (rates totalling
						// under 1), or when the chosen body id is not found.
						if (_data == null) {
								Debug.Log ("No mutate. use default body");
								_data = GetDataFromBodyID (feedData.staticData.defaultBodyID);
						}
				}
				return _data;
		}
		
		[ExecuteInEditMode]
		public static Sprite GetBodySprite(string img){
				// Loads from a Resources path under Art/BodySet and yields null when the asset is
				// missing or is not a Sprite.
				return Resources.Load(BODY_SPRITE_PATH+img,typeof(Sprite)) as Sprite;
		}
}
