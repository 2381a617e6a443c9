/*
 * Bundles the static, dynamic and level data for the creature and serializes the dynamic part to
 * JSON. Dynamic state is reset on Awake. Once a save finishes loading, or a new game starts,
 * control passes on to the tutorial's game start.
 */
using UnityEngine;
using GalnoVik.Login.RequestResponses;
using GalnoVik.ResearchLab.Ids;
using GalnoVik.ResearchLab.Datas;
using Newtonsoft.Json;

public class BribelixDataCenter : MonoBehaviour
{
		public BribelixData bribelixData;
		public BribelixDynamic bribelixDynamic;
		public BribelixLevelData bribelixLevel;
		
		public LoginManager loginManager;
		
		public Socializations.FacebookHelper facebookHelper;

		public Socializations.GoogleHelper googleHelper;
		// Use this for initialization
		
		public string Serialize(){
			return JsonConvert.SerializeObject(bribelixDynamic);
		}
		
		void Awake ()
		{
				bribelixDynamic.StartNewGame();
		}
		
		void Start ()
		{
				// Removing before adding keeps exactly one subscription if Start runs again.
				SaveDataCenter.Instance.onLoadComplete -= OnLoadFinish;
				SaveDataCenter.Instance.onLoadComplete += OnLoadFinish;
		}
		public void PrintDynamic(){
			Debug.Log("Dynamic: \n" + Serialize());
		}
		/// <summary>
		/// A new game resets state before the feed pack is fetched. It then calls OnLoadFinish
		/// directly, because no save load will raise it; loaded games rely on the onLoadComplete
		/// event.
		/// </summary>
		public void StartGame(bool isNewGame){
				ADController.Instance.ShowBanner();
				if(isNewGame){
						Debug.Log("StartGame New");
						bribelixDynamic.StartNewGame();
				}
					
				FeedSpawnController.Instance.FetchCurrentLevelFeedPack();
			
				if(isNewGame){
							OnLoadFinish();
				}
		}
		
		public void OnLoadFinish(){
				Debug.Log("OnLoadFinish");
				DoLogin();
		}
		
		private void DoLogin(){
				TutorialController.Instance.OnGameStart();
		}
		
		/// <summary>
		/// Both login callbacks take the same start path, so a failed login still starts the game.
		/// </summary>
		private void OnLoginSuccess(int statusCode,LoginResponse response){
				DoLogin();
		}
		
		private void OnLoginFailed(int statusCode,int errorCode,string errorMessage){
				DoLogin();
		}

}
