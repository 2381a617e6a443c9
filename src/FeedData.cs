using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Holds the raw feed data.
/// </summary>
[Serializable]
public class FeedData
{
	/// <summary>
	/// A parameter structure that indicates how a feed should move.
	/// </summary>
	[Serializable]
	public class MoveParam
	{
		public float StartX;
		public float EndX;
		public float StartY;
		public float EndY;
		public float Duration = 2f;				// time needed to fall down from the top of Unity view to the base of Unity view.

		public float MaxYRatio = -1;			// The local y-axis upper bound of where this spawning entity can reach of the FEED-BOX height. In 0 to 1.
		public float MinYRatio = -1;			// The local y-axis lower bound of where this spawning entity can reach of the FEED-BOX height. In 0 to 1.

		public string OnFinishFunction = string.Empty;
		public string OnFinishFunctionParam = string.Empty;
	}

	[Serializable]
	public class StaticData
	{
		public string Name = string.Empty;
		public string ID = string.Empty;
		public string Description = string.Empty;
		public Sprite Image;
		public Color Tint = Color.white;
		public string Function = string.Empty;					// the function when intersecting with player.
		public string FunctionParam = string.Empty;				// the function parameter when intersecting with player.
		public float Probability = 1f;							// The probability of this feed entity to be spawned.
		
		public float SpawnInterval;								// The average time needed for this entity to spawn.
		public float SpawnVariation;							// Variation to the spawn interval 
		public string defaultBodyID = string.Empty;				// the Body ID of this Food.
		public int GrowUpCount;									// How many foods are needed for a player to grow.
		public List<MutatePair> Mutations;						// body id and mutation rate.
		public int GrowPoint;
	}


	[Serializable]
	public class MutatePair
	{
		public string bodyID;
		public float mutationRate;
	}

	public string id;
	public string TEXT_name;
	public string TEXT_description;

	public int rarityRate;									// The probability of a feed to be spawned when the player's body is small in size.

	/// <summary>
	/// Kept as text so that a blank or unparsable cell leaves MoveParam.Duration at its default of
	/// 2.
	/// </summary>
	public string duration;									// How long does the food fall down from top to the bottom.
	public string durationVariation;						// Variation to the duration.
	public float maxY;										// The local y-axis upper bound of where this spawning entity can reach of the FEED-BOX height. In 0 to 1.
	public float minY;										// The local y-axis lower bound of where this spawning entity can reach of the FEED-BOX height. In 0 to 1.

	public string function;									// The function to call when falls.
	public string parameter;								// The function parameter when calls.
	public float FunctionDuration;							// Duration to make this food movement function work.

	public string function2;								// The second function to call when falls.
	public string parameter2;								// The second function parameter when calls.
	public float FunctionDuration2;							// Duration to make this food movement function 2 work.

	public string hitbodyfunction;							// the function to call when this food hits body.
	public string hitbodyparameter;							// the parameter to pass to the function to call when this food hits body.
	public float hitbodyduration;							// How long is this function alive after the food hit the body.

	public float spawnInterval;								// The average time needed for this entity to spawn.
	public float spawnVariation;							// Variation to the spawn interval.


	public float SizeMin;
	public float SizeMax;

	public string img;
	public string size;
	public int growAmount;									// How many foods are needed for a player to grow (increase score).
	public string Body;										// This food's body data ID.
	public string mutationBodyA;							// The body data ID that's the mutation target of a body data when the mutation dice is first checked.
	/// <summary>
	/// Parsed with float.Parse only when mutationBodyA is set and does not start with '/'.
	/// Unparsable text then throws.
	/// </summary>
	public string mutationRateA;
	public string mutationBodyB;							// The body data ID that's the mutation target of a body data when the mutation dice is first checked.
	public string mutationRateB;
	public int GrowPoint;

	public string path = string.Empty;

	/// <summary>
	/// parameters related to movement.
	/// </summary>
	public MoveParam moveParam;

	/// <summary>
	/// Null until ConvertToGameData runs. FeedDataCenter keys its lookup by staticData.ID.
	/// </summary>
	public StaticData staticData;


	/// <summary>
	/// Builds new moveParam and staticData objects from the raw columns on every call. Fields not
	/// assigned here, such as Tint, Probability and Function, keep the StaticData defaults (white,
	/// 1, empty).
	/// </summary>
	[ExecuteInEditMode]
	public void ConvertToGameData()
	{
		moveParam = new MoveParam();

		float resultDuration;
		if (float.TryParse(duration, out resultDuration))
		{
			moveParam.Duration = resultDuration;
		}

		moveParam.MaxYRatio = maxY;
		moveParam.MinYRatio = minY;

		// Only the first function and parameter pair goes into moveParam.
		moveParam.OnFinishFunction = function;
		moveParam.OnFinishFunctionParam = parameter;

		staticData = new StaticData();
		staticData.Name = TEXT_name;
		staticData.Description 		= TEXT_description;
		staticData.GrowUpCount		= growAmount;
		staticData.ID				= id;
		staticData.defaultBodyID 	= this.Body;

		// mutation
		staticData.Mutations = new List<MutatePair>();
		MutatePair mutationPairA, mutationPairB;

		// mutation A
		if (mutationBodyA != null && !mutationBodyA.StartsWith("/"))
		{
			mutationPairA = new MutatePair();
			mutationPairA.bodyID = mutationBodyA;
			mutationPairA.mutationRate = float.Parse(mutationRateA);
			staticData.Mutations.Add(mutationPairA);
		}
		
		// mutation B
		if (mutationBodyB != null && !mutationBodyB.StartsWith("/"))
		{
			mutationPairB = new MutatePair();
			mutationPairB.bodyID = mutationBodyB;
			mutationPairB.mutationRate = float.Parse(mutationRateB);
			staticData.Mutations.Add(mutationPairB);
		}
		
		staticData.SpawnInterval = spawnInterval;
		staticData.SpawnVariation = spawnVariation;
		staticData.GrowPoint = GrowPoint;

		// Image stays null when img is null or empty.
		if (img != null && img.Length != 0)
		{
			staticData.Image = FeedDataCenter.GetFeedSprite(img);
		}
	}
}
