using UnityEngine;
using System;

/// <summary>
/// Data structure for holding data in FoodPackProgression.csv.
/// </summary>
[Serializable]
public class FoodPackProgressionData  
{
	/// <summary>
	/// The type of food in FoodPack probability.
	/// </summary>
	public enum EFoodType
	{
		FoodRegular_Small,
		FoodRegular_Medium,
		FoodRegular_Large,
		FoodBomb_1,
		FoodVolumeUp,
		FoodBodySpeedDown,
		FoodGrow_Small,
		FoodGrow_Medium,
		/// <summary>
		/// Count sentinel, not a food. GetFoodWeightByEnum has no case for it.
		/// </summary>
		Max
	};

	public int Level;
	public float SpawnRate;				// probability of spawnning food from this food pack
	public float SpawnRateVar;			// Variation in spawn probability.
	public float SpeedMultiplier;		// How fast should the falling time be shortened.
	
	/// <summary>
	/// These weights are read through GetFoodWeightByEnum. A new EFoodType member needs both a
	/// field here and a case in that switch.
	/// </summary>
	public int FoodRegular_Small;		// shorthand for food id "FoodRegular_Small"
	public int FoodRegular_Medium;		// shorthand for food id "FoodRegular_Medium"
	public int FoodRegular_Large;		// food id = "FoodRegular_Large"
	public int FoodBomb_1;				// food id = "FoodBomb_1"
	public int FoodVolumeUp;			// food id = "FoodVolumeUp"
	public int FoodBodySpeedDown;		// food id = "FoodBodySpeedDown"
	public int FoodGrow_Small;			// food id = "FoodGrow_Small"
	public int FoodGrow_Medium;			// food id = "FoodGrow_Medium"
}
