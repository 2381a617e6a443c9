using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Reads csv file that stores food pack probabilities of different types of foods.
/// </summary>
public class FoodPackProgressionDataCenter : MonoBehaviour 
{
	public List<FoodPackProgressionData> dataList = new List<FoodPackProgressionData>();

	/// <summary>
	/// Gets the food probability By enum.
	/// </summary>
	/// <returns>The food weight By enum.</returns>
	/// <param name="data">Data.</param>
	/// <param name="type">Type.</param>
	public static int GetFoodWeightByEnum(FoodPackProgressionData data, FoodPackProgressionData.EFoodType type)
	{
		if (data == null)
		{
			Debug.LogError("GetFoodWeightByEnum failed: data is null!");
			return -1;
		}

		// A new EFoodType member needs a case here, otherwise it gets a weight of 0.
		switch (type)
		{
		case FoodPackProgressionData.EFoodType.FoodBodySpeedDown:
			return data.FoodBodySpeedDown;
		case FoodPackProgressionData.EFoodType.FoodBomb_1:
			return data.FoodBomb_1;
		case FoodPackProgressionData.EFoodType.FoodGrow_Small:
			return data.FoodGrow_Small;
		case FoodPackProgressionData.EFoodType.FoodGrow_Medium:
			return data.FoodGrow_Medium;
		case FoodPackProgressionData.EFoodType.FoodRegular_Large:
			return data.FoodRegular_Large;
		case FoodPackProgressionData.EFoodType.FoodRegular_Medium:
			return data.FoodRegular_Medium;
		case FoodPackProgressionData.EFoodType.FoodRegular_Small:
			return data.FoodRegular_Small;
		case FoodPackProgressionData.EFoodType.FoodVolumeUp:
			return data.FoodVolumeUp;
		}

		Debug.LogError("Unknown food type: " + type);

		return 0;
	}
}
