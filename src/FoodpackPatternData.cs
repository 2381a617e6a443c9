/*
 * Turns raw sub-pattern rows into a list of elements for each pattern name, where each element
 * holds the foods to spawn at up to nine start heights. Rows with an empty Pattern are skipped,
 * and rows whose H1 to H9 are all empty count as gaps. SetSubPattern then folds each run of gaps
 * into a delay count stored on the next element. Trailing gaps become afterDelayUnit on the last
 * element, and the gap elements are removed. GetPatternFoodIDs and DumpDictContent read the
 * resulting dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FoodpackPatternData
{
	public Dictionary<string, List<FoodpackSubPatternElement>> patternDict = new Dictionary<string, List<FoodpackSubPatternElement>>();

	/// <summary>
	/// Food IDs within one height cell are split on commas or newlines.
	/// </summary>
	char[] _heightFoodDelimiterChar = new char[]{',', '\n'};

	public FoodpackPatternData(List<FoodpackSubPatternDataRaw> rawDataList)
	{	
		SetSubPattern(rawDataList);
	}

	public void SetSubPattern(List<FoodpackSubPatternDataRaw> rawDataList)
	{
		// Rebuilds from scratch, so a second call replaces every pattern rather than merging with
		// the old ones.
		patternDict.Clear();

		for (int i = 0; i < rawDataList.Count; i++)
		{
			if (String.IsNullOrEmpty(rawDataList[i].Pattern))
			{
				continue;
			}

			FoodpackSubPatternElement element = new FoodpackSubPatternElement();

			if (!patternDict.ContainsKey(rawDataList[i].Pattern))
			{
				patternDict[rawDataList[i].Pattern] = new List<FoodpackSubPatternElement>();
			}

			if (rawDataList[i].isEmptySubpattern())
			{
				// A null spawnList marks a gap row, which the pass below turns into delay units
				// and then removes.
				element.spawnList = null;			
				patternDict[rawDataList[i].Pattern].Add(element);
			}
			else
			{
				// Add spawn data.

				element.spawnList = ExtractHeightData(rawDataList[i]);
				patternDict[rawDataList[i].Pattern].Add(element);
			}
		}

		// remove empty sub-patterns

		foreach (KeyValuePair<string, List<FoodpackSubPatternElement>> pair in patternDict)
		{
			// precalculate the delay
			int delay = 0;
			List<int> indexNeedToRemove = new List<int>();

			int lastValidIndex = 0;

			// Example: rows gap, A, gap, gap, B, gap give A.beforeDelayUnit 1 and
			// B.beforeDelayUnit 2. After the loop, delay is 1, so B.afterDelayUnit becomes 1. The
			// gap indices 0, 2, 3 and 5 are then removed, leaving [A, B].
			for (int i = 0; i < pair.Value.Count; i++)
			{
				if (pair.Value[i].spawnList == null)
				{
					delay++;
					indexNeedToRemove.Add(i);
				}
				else
				{
					pair.Value[i].beforeDelayUnit = delay;
					lastValidIndex = i;

					delay = 0;
				}
			}

			// This is set before removal so that lastValidIndex still points at the right element;
			// the trailing gap count becomes its afterDelayUnit.
			pair.Value[lastValidIndex].afterDelayUnit = delay;


			// Indices are removed from the highest down, so earlier removals do not shift the
			// positions still waiting to be removed.
			for (int i = indexNeedToRemove.Count - 1; i >= 0; i--)
			{
				pair.Value.RemoveAt(indexNeedToRemove[i]);
			}
		}
	}

	public List<FoodpackSubPatternSpawnData> ExtractHeightData(FoodpackSubPatternDataRaw rawData)
	{
		List<FoodpackSubPatternSpawnData> heightSpawnDataList = new List<FoodpackSubPatternSpawnData>();

		FoodpackSubPatternSpawnData spawnData;

		// Each non-empty column Hn becomes one entry with startHeight of n tenths, from 0.1 for H1
		// to 0.9 for H9. Empty columns are skipped, so entries are ordered by height but the
		// heights need not be consecutive.
		if (!string.IsNullOrEmpty(rawData.H1))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			// Example: an H1 of "a,b" yields foodNameList [a, b] at height 0.1; a trailing comma
			// would add an empty string, since Split keeps empty parts.
			spawnData.foodNameList = new List<string>(rawData.H1.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.1f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H2))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H2.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.2f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H3))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H3.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.3f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H4))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H4.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.4f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H5))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H5.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.5f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H6))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H6.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.6f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H7))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H7.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.7f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H8))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H8.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.8f;
			heightSpawnDataList.Add(spawnData);
		}

		if (!string.IsNullOrEmpty(rawData.H9))
		{
			spawnData = new FoodpackSubPatternSpawnData();
			spawnData.foodNameList = new List<string>(rawData.H9.Split(_heightFoodDelimiterChar));
			spawnData.startHeight = 0.9f;
			heightSpawnDataList.Add(spawnData);
		}

		return heightSpawnDataList;
	}

	public void DumpDictContent()
	{
		if (patternDict == null || patternDict.Count == 0)
		{
			Debug.Log("Empty sub-pattern dictionary!");
			return;
		}

		foreach (KeyValuePair<string, List<FoodpackSubPatternElement>> pair in patternDict)
		{
			Debug.Log ("Pattern: " + pair.Key + "; count = " + pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
			{
				Debug.Log ("#" + i + " with delay (" + pair.Value[i].beforeDelayUnit + ", " +pair.Value[i].afterDelayUnit +")");

				// Elements built by SetSubPattern all have a spawnList, because gap elements are
				// removed there.
				for (int j = 0; j < pair.Value[i].spawnList.Count; j++)
				{
					Debug.Log ("\tHeight: " + pair.Value[i].spawnList[j].startHeight);
					for (int k = 0; k < pair.Value[i].spawnList[j].foodNameList.Count; k++)
					{
						Debug.Log ("\t\tFood: " + pair.Value[i].spawnList[j].foodNameList[k]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets the food IDs within this sub-pattern.
	/// </summary>
	/// <returns>The pattern food I ds.</returns>
	/// <param name="pattern">Pattern.</param>
	public List<string> GetPatternFoodIDs(string pattern)
	{
		List<string> foodNameList = new List<string>();

		if (!patternDict.ContainsKey(pattern))
		{
			Debug.LogError("GetPatternFoodIDs failed: unknown patteren " + pattern);
			// An unknown pattern returns null rather than an empty list.
			return null;
		}

		// Collects the foods of every element and every height in order and keeps duplicates, so a
		// food used twice appears twice.
		for (int i = 0; i < patternDict[pattern].Count; i++)
		{
			for (int j = 0; j < patternDict[pattern][i].spawnList.Count; j++)
			{
				foodNameList.AddRange(patternDict[pattern][i].spawnList[j].foodNameList);
			}
		}

		return foodNameList;
	}
}	// End of FoodpackPatternData
