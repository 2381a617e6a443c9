/*
 * Revive panel for a bombed body. Show stores and hides two head hints, then fills in the name,
 * the lost length and the revive condition from the level entry for the current body count.
 * ConfirmRevive takes the free, purchase or video path. Each successful path ends in
 * PlayReviveSFX, which clears the pending bomb decision, saves, plays the bucket effect and calls
 * Revive once the animation ends. CancelRevive logs the choice, clears the decision and scrolls
 * the camera to the bomb instead.
 */
using UnityEngine;
using Prime31;

public class ReviveController : MonoBehaviour
{
		private static ReviveController _instance;
		
		/// <summary>
		/// Child named Root, found in Awake; toggled to show or hide the panel.
		/// </summary>
		private GameObject _root;
		public GameObject reviveSFX;
		
		public UILabel _conditionLabel;
		public UILabel bribelixNameLabel;
		public UILabel loseLengthLabel;
		
		/// <summary>
		/// Hint states captured by Show and restored by Hide.
		/// </summary>
		bool _isBetterFoodHintEnabled;
		bool _isGrowLimitHintEnabled;
		
		private bool _OKToRefresh = false;
		/// <summary>
		/// Set by Show for the purchase and video conditions; ConfirmRevive then requires a
		/// connection.
		/// </summary>
		private bool _needInternet = false;
		/// <summary>
		/// Kept so ConfirmRevive can reshow the panel with the same lost length.
		/// </summary>
		private int _damage;
		
		#region IAP Callbacks
		/// <summary>
		/// Ignores purchases of other product types, and purchases that arrive with no bomb
		/// decision pending, so a stray completion doesn't revive.
		/// </summary>
		public void OnIAPCompleted (GooglePurchase purchase)
		{
				if(IAPManager.Instance.GetProductType(purchase.productId) != IAPManager.EIAPType.REVIVE){
						return;
				}
				if(string.IsNullOrEmpty(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam)){
						return;
				}
				
				Debug.Log("OnIAPCompleted: success!");
				PlayReviveSFX();
		}
		
		public void OnIAPCancelOrFailed ()
		{
				
		}
		#endregion
		
		public void OnVideoADCompleted (bool isSuccessed)
		{
				// Unsubscribes first, so the handler runs once per ShowVideo call even when the
				// video fails.
				ADController.Instance.onVideoCompleted -= OnVideoADCompleted;
				Debug.Log("OnVideoADCompleted: revive");
				if(!isSuccessed){
						return;
				}
				
				if(string.IsNullOrEmpty(GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam)){
						return;
				}
				Debug.Log("OnVideoADCompleted: success!");
				PlayReviveSFX();
		}
		
		/// <summary>
		/// Delay in seconds before Revive is invoked.
		/// </summary>
		private static float REVIVE_ANIMATION_LENGTH = 1.0f;
		
		public static ReviveController Instance {
				get {
						return _instance;
				}
		}
		#region Unity Functions

		void Awake ()
		{
				if (_instance == null) {
						_instance = this;
				}
				_root = transform.FindChild("Root").gameObject;
		}

		// Use this for initialization
		void Start ()
		{
				//register observers 
				IAPManager.Instance.onPurchaseCompleted -= OnIAPCompleted;
				// Paired with the removal before it, so only one subscription exists if Start runs
				// again.
				IAPManager.Instance.onPurchaseCompleted += OnIAPCompleted;
				IAPManager.Instance.onPurchaseCanceledOrFailed -= OnIAPCancelOrFailed;
				IAPManager.Instance.onPurchaseCanceledOrFailed += OnIAPCancelOrFailed;
		
		}
		#endregion		
		
		public void Show(int damage)
		{
				_damage = damage;
				// Each hint's visible state is stored before the hint is hidden, so Hide can
				// restore it.
				_isBetterFoodHintEnabled = HeadHint.Instance.isHintEnabled(HeadHint.EHintType.NEED_NEW_FOOD);
				HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD,false);
				
				_isGrowLimitHintEnabled = HeadHint.Instance.isHintEnabled(HeadHint.EHintType.GROW_LIMIT);
				HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT,false);
				
				_root.SetActive(true);
				bribelixNameLabel.text =  GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name;
				
				// Damage replaces %d in the localized text, and then the unit and "!" are
				// appended, e.g. damage 3 with unit mm ends in 3mm!.
				loseLengthLabel.text = LocalizationManager.Instance.GetText("Revive_loseLength").Replace("%d",string.Empty+damage)+
						GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure + "!";
				
				_needInternet = false;
				
				int index = BodyController.Instance.bodyCount;
				
				// Body counts past the table use the last level entry, e.g. 12 bodies with 10
				// entries reads entry 9.
				if(index >= GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count)
				{
						index = GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count - 1;
				}
				
				// An unknown condition leaves the label's previous text in place and needs no
				// connection.
				switch(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[index].Revive)
				{
					case "Free":
						_conditionLabel.text = LocalizationManager.Instance.GetText ("Revive_Free");	
						break;
					case "IAP":
						// When no price is cached, product data is requested and the label shows
						// without a price.
						if (IAPManager.Instance.productPriceStringDict.ContainsKey ("com.solvovik.galnovik01.revivenow")) {
								_conditionLabel.text = LocalizationManager.Instance.GetText ("Revive_IAP") + " " + IAPManager.Instance.productPriceStringDict ["com.solvovik.galnovik01.revivenow"];
						} else {
								IAPManager.Instance.RequestProductData ();
								_conditionLabel.text = LocalizationManager.Instance.GetText ("Revive_IAP");
						}
						_needInternet = true;
						break;
					case "AD":
						_conditionLabel.text = LocalizationManager.Instance.GetText ("Revive_AD");
						_needInternet = true;
						break;
				}
		
		}
		
		public void Hide()
		{
				HeadHint.Instance.EnableHint(HeadHint.EHintType.NEED_NEW_FOOD, _isBetterFoodHintEnabled);
				HeadHint.Instance.EnableHint(HeadHint.EHintType.GROW_LIMIT,_isGrowLimitHintEnabled);
				_root.SetActive(false);
		}
		
		public void ConfirmRevive()
		{	
				// When offline with a purchase or video condition, the panel is reshown with a
				// no-connection message, and the method stops before any purchase or logging.
				if (_needInternet&&!ADController.Instance.isInternetAvailable()) {
						Show (_damage);
						MessageBoxSetting _setting = new MessageBoxSetting ();
						_setting.message = LocalizationManager.Instance.GetText ("Shop_NoConnection");
						MessageBox.Instance.Show (_setting);
						return;
				}
				string eventID = "Playfield_WaterBucket_Free_Yes";
				
				// Same clamp as in Show.
				int index = BodyController.Instance.bodyCount;
				if(index >= GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count)
				{
						index = GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count - 1;
				}
					
				switch(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[index].Revive){
					case "Free":
						//do free
						PlayReviveSFX();
						break;
					case "IAP":
						//tru to cash in
						eventID = "Playfield_WaterBucket_iAP_Yes";
						// Success arrives later through OnIAPCompleted.
						IAPManager.Instance.TryToBuyIAP("com.solvovik.galnovik01.revivenow");
						break;
					case "AD":
						//tru to cash in
						eventID = "Playfield_WaterBucket_Ad_Yes";
						// Subscribed on each attempt; OnVideoADCompleted removes itself when it
						// runs.
						ADController.Instance.onVideoCompleted += OnVideoADCompleted;
						ADController.Instance.ShowVideo();
						break;
					// Unknown conditions revive at once, as Free does.
					default:
						PlayReviveSFX();
						break;
						
				}
				
				// Logged on every path, including purchases and videos that may still fail.
				AnalyticManager.Instance.LogEvent(eventID,"Length",(BodyController.Instance.bodyCount+1).ToString());
		}
		
		public void PlayReviveSFX()
		{
				AudioManager.Instance.Play(AudioManager.ESFXType.Bucket,false);	
				// Clearing the pending decision before saving makes the revive persist, and later
				// IAP or video callbacks then return early.
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam= string.Empty;
				SaveDataCenter.Instance.Save();
				reviveSFX.SetActive(true);
				Hide();
				HeadHint.Instance.EnableHint(HeadHint.EHintType.DIALOGUE,false);
				reviveSFX.GetComponent<Animator>().enabled = true;
				// Revive is called by name after REVIVE_ANIMATION_LENGTH seconds.
				Invoke("Revive",REVIVE_ANIMATION_LENGTH);
		}
		
		/// <summary>
		/// Stops the effect, ends the bomb animation and lets food functions resume.
		/// </summary>
		public void Revive()
		{
				reviveSFX.GetComponent<Animator>().enabled = false;
				reviveSFX.SetActive(false);
				HeadController.Instance.EndBombBribelixAnimation();
				FoodFunctionController.Instance.OnRevive();
		}
		
		public void CancelRevive()
		{
				ADController.Instance.RestoreSoundStatus();
				int index = BodyController.Instance.bodyCount;
				if(index >= GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count)
				{
						index = GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count - 1;
				}
				
				string eventID = "Playfield_WaterBucket_Free_No";
				
				// Unknown conditions keep the Free event name.
				switch(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[index].Revive){
					case "Free":
						eventID = "Playfield_WaterBucket_Free_No";
						break;
					case "IAP":
						eventID = "Playfield_WaterBucket_iAP_No";
						break;
					case "AD":
						eventID = "Playfield_WaterBucket_Ad_No";
						break;
						
				}
				AnalyticManager.Instance.LogEvent(eventID,"Length",(BodyController.Instance.bodyCount+1).ToString());
				
				// Cleared and saved as on the revive path, then the camera scrolls to the bomb.
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isWaitingBombDecisionOfParam = string.Empty;
				SaveDataCenter.Instance.Save();
				
				Hide();
				HeadHint.Instance.EnableHint(HeadHint.EHintType.DIALOGUE,false);
				FoodFunctionController.Instance.BombScrollCamera();
				
		}
	
}
