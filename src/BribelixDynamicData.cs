using System;
using System.Collections.Generic;
using GalnoVik.Login.Ids;
using GalnoVik.User.Datas;
using Socializations;

[System.Serializable]
public class BribelixDynamicData
{
		public string Name =string.Empty;
		public int totalCoin =0;
		public int totalGem =0;
		public int totalWormTokens =0;
		public int totalSuperball =0;

		public int maxGrowingBody =10;
		public int cutLengthRecord =0;
		public int cutMoneyRecord =0;
		public int totalMoneyRecord =0;
		public int totalLengthRecord =0;
		
		/// <summary>
		/// Bodies longer than this burst.
		/// </summary>
		public int maxBodyLength =20;//bodies >maxBodyLength will be bombed
		//food
		public string currentFoodPatternID ="FoodPack_Basic1";
		public int maxFoodCapacity =10;
		public float foodRecoveryInterval =10;
		public int foodRecoveryAmount =1;
		
		public string currentFeedPackID ;
		public string currentEnvironmentID;
		
		// speedbooster
		public float currentHeadSpeedFactor =1.0f;
		public float currentFoodSpeedFactor = 1.0f;
		
		// for bomb
		public string isWaitingBombDecisionOfParam =string.Empty; // contain bombed body's index
		public string isWaitingBombDecisionOfID=string.Empty;
		
		public int eatenPoint;
		//ads
		public DateTime lastClickedADTime;
		
		//mold
		public int currentMoldStage =0;//  0  no status      n status with no time      n status n time       5   moldd
		public int currentMoldValue=0;
	
		//shop
		public List<string> boughtShopItemID = new List<string>();
		public List<string> newShopItemID = new List<string>();
		public List<string> newCollectionID = new List<string>();
		public List<string> equippedShopItemID = new List<string>();
		
		public List<string> rentingShopItemID = new List<string>(); // renting might have time limit
		/// <summary>
		/// Parallel to rentingShopItemID by index.
		/// </summary>
		public List<float> rentingShopItemExpireTime = new List<float>(); // stored the timestamp when player open the app last time
		
		public bool isFBLiked =false;  // track facebook fanpage
		public bool isTwitterFollowed =false;
		
		
		//deviceLock
		public string deviceId = string.Empty; // not in use.  deviceId + facebook id is unique;
		
		//login
		public bool isResearchLocked;
		public bool isCollectionLocked;
		public string uniqueId = string.Empty;
		public long playerId = 0;
		public bool isNewPlayer;
		public bool canTakeReward = false;
		public bool loginSelected = false;
		/// <summary>
		/// Private, so Newtonsoft.Json skips it by default.
		/// </summary>
		private bool preferFacebook = false;
		public LoginSource preferSource;
		

}
