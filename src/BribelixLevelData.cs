using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A data structure for reading Level.csv, which stores body levelling information.
/// </summary>
[Serializable]
public class BribelixLevelData
{
	/// <summary>
	/// Indexed directly by level, so row 0 is level 0.
	/// </summary>
	public List<LevelData> levelDataList;

	/// <summary>
	/// Gets the body data by the player's current level.
	/// </summary>
	/// <returns>The BodyData which the player shoul wear when reaching a certain level.</returns>
	/// <param name="level">Level.</param>
	public BodyData GetBodyDataByLevel(int level)
	{
		BodyData bodyData = null;

		LevelData data;

		// reached maximum level
		if (level >= levelDataList.Count)
		{
			Debug.LogWarning("Max level reached");
			data = levelDataList[levelDataList.Count - 1];

			GroundController.Instance.ExtendGround(levelDataList.Count - 1);
		}
		else
		{
			data = levelDataList[level];
		}

		List<KeyValuePair<string, int>> mutationList = GetMutationList(data);

		if (mutationList.Count == 0)
		{
			bodyData = GameDataCenter.Instance.BodyData.GetDataFromBodyID(data.Body);
		}
		else
		{
			// Reseeds the shared Unity generator from the clock on every call, which also changes
			// the sequence seen by other users of UnityEngine.Random.
			UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
			int dice = UnityEngine.Random.Range(0, 100);
			int boundary = 0;

			int mutationRatePlus = ItemEffectManager.Instance.dynamicData.mutationRateDicePlus;

			// Find a valid body to mutate
			for (int i = mutationList.Count - 1; i>= 0; i--)
			{
				if (string.IsNullOrEmpty(mutationList[i].Key)) { continue; }

				boundary += mutationList[i].Value;

				if (mutationRatePlus != 0)
				{
					boundary += mutationRatePlus;
				}

				if (dice < boundary)
				{
					// Mutate		
					bodyData = GameDataCenter.Instance.BodyData.GetDataFromBodyID(mutationList[i].Key);
					break;
				}
				else
				{
					// A negative weight can pull the running boundary below zero; resetting it
					// stops later entries from losing part of their share.
					if (boundary < 0)
						boundary = 0;
				}
			}

			// All mutations failed
			if (bodyData == null)
			{
				bodyData = GameDataCenter.Instance.BodyData.GetDataFromBodyID(data.Body);
			}
		}
		
		return bodyData;
	}

	List<KeyValuePair<string, int>> GetMutationList(LevelData data)
	{
		List<KeyValuePair<string, int>> mutationBodyIDList = new List<KeyValuePair<string, int>>();
		if (data.MutationBodyA != null)
		{
			mutationBodyIDList.Add(new KeyValuePair<string, int>(data.MutationBodyA, data.MutationRateA));
		}

		if (data.MutationBodyB != null)
		{
			mutationBodyIDList.Add(new KeyValuePair<string, int>(data.MutationBodyB, data.MutationRateB));
		}

		return mutationBodyIDList;
	}
}
