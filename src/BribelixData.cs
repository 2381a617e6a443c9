using UnityEngine;
using GalnoVik.Login.Datas;
using System.Collections.Generic;

[System.Serializable]
public class BribelixData
{
		//stable properties
	
		public float restingTimeForOpeningOverMax = 0.0f;
		//max time that mouth can stay at maximum open
		public float maxOpenDuration = -1f;

		//growing body's sell price = GrowingBodyPriceRate * defaultBodyLength * (currentBodyCharge/maxBodyCharge)
		public float GrowingBodyPriceRate = 0.2f;
		public int ImmatureBodyPrice = 1;
		public int RottenBodyPrice = 2;

		public int MaxComboBound = 5;
		/// <summary>
		/// Length in units where innate body speed equals this value.
		/// </summary>
		public int defaultBodyLength = 1;		//measure in (10^-decimalPointToMM)cm, where innateBodySpeed = defaultBodyLength
		public List<float> defaultComboBonusRatio = new List<float> ();
		
		public int defaultMatureNowGemPrice = 10;
		public int defaultBodyLengthUnit = 10;
		public string defaultBodyLengthMeasure="mm";
		
		public float MATURE_BOOST_AMOUNT_PER_CLICK = 1f;	
	
		/// <summary>
		/// Clicking a body within this many seconds turns it into the pull handle.
		/// </summary>
		public float CLICK_LOCK_DURATION = 0.2f;//if we click a body within this time, the body become the pull handle
	
		public int defaultGroundNumber = 20;
		
}
