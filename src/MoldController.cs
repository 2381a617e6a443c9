/*
 * Singleton holding the current mold stage and its MoldData. Setting a new stage cancels pending
 * invokes and looks up the data for that stage. Pausing also cancels invokes.
 */
using UnityEngine;

public class MoldController : MonoBehaviour ,IPauseable
{
		private static MoldController _instance;
		public MoldData currentMoldData;
		public bool isEnabled = false;
		private int _moldStage = 0;
		private float _pausetimeStamp = 0.0f;
		private float _timeToNextTick;
		private float _lastTickTime;
	
		public static MoldController Instance {
				get {
						return _instance;
				}
		}
		
		public int moldStage
		{
			  get {return _moldStage;}
			  set { SetMoldStage(value); }
		}
	
		private void SetMoldStage(int newStage)
		{
				if(newStage == _moldStage)
					return;
				CancelInvoke();
				_moldStage = newStage;
				// Stage n maps to dataList[n-1], e.g. stage 1 uses the first entry.
				currentMoldData = GameDataCenter.Instance.MoldData.dataList[_moldStage-1];
		}
	
	
		
		void Awake ()
		{
				if (_instance == null)
						_instance = this;
		}

		// Use this for initialization
		void Start ()
		{			
	
		}
		
		public void Pause()
		{
			CancelInvoke();
		}
		
		public void Resume(float pauseDuration)
		{
		}
}
