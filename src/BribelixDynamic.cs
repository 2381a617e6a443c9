/*
 * Wraps the saved dynamic data with coin and gem properties that notify listeners on every set. It
 * also resets state for a new game.
 */
using System;


[Serializable]
public class BribelixDynamic
{
		public delegate void OnCoinChanged (int newCoin);

		public delegate void OnGemChanged (int newGem);

		public OnCoinChanged onCoinChanged;
		public OnGemChanged onGemChanged;
		
		public delegate void OnMoldStageChanged (int newStage);
		public OnMoldStageChanged onMoldStageChanged;
		

		
		
		public int DefaultCoin;
		public int DefaultGem=25;
		public static readonly int LoginRewardCoin = 100;
		
		public BribelixDynamicData data = new BribelixDynamicData();
		
		/// <summary>
		/// Resets currency to its defaults and pushes fresh ground state and the saved mold stage
		/// into their controllers. Those singletons must already exist, since this runs from the
		/// data center's Awake.
		/// </summary>
		public void StartNewGame ()
		{
				data.totalCoin = DefaultCoin;
				data.totalGem = DefaultGem;
				
				GroundController.Instance.Initialize();
				
				MoldController.Instance.moldStage = data.currentMoldStage;
				PressMenuController.Instance.RefreshButtonHint();
		}
		
		/// <summary>
		/// Re-sends the current values so newly subscribed UI can sync without any change
		/// happening.
		/// </summary>
		public void Refresh ()
		{
				if (onCoinChanged != null) {
						onCoinChanged (data.totalCoin);
				}
				if (onGemChanged != null) {
						onGemChanged (data.totalGem);
				}
		}
		
		public int totalCoin {
			get{return data.totalCoin;}
			// Assigning the same value still fires the callback.
			set{data.totalCoin = value; if (onCoinChanged != null) onCoinChanged (data.totalCoin);}
		}
		
		public int totalGem {
			get{return data.totalGem;}
			set {
					data.totalGem = value;
					if (onGemChanged != null) {
							
							onGemChanged (data.totalGem);
					}
			}
		}
	

}
