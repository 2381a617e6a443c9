using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Data sturucture that stores food pack pattern information. The structure maps to the LevelDesign file
/// e.g. FeedPackProgression_Grass.csv.
/// </summary>
[Serializable]
public class FoodpackPatternProgressionData
{
	#region private variables cached to save performance
	/// <summary>
	/// -1 means not yet computed. The first GetValidPatternCount call fills the count, sum and
	/// list, and later calls reuse them, so changes to the Pattern fields after that are not picked
	/// up.
	/// </summary>
	int _patternCount = -1;
	int _patternProbSum = -1;				// The sum of all prob in _patternProbList.
	List<int> _patternProbList = new List<int>();
	List<string> _patternNameList = new List<string>();	// The valid pattern names, in the order of _patternProbList.
	#endregion

	// Raw data
	public string FoodPack = string.Empty;
	public string BasicFood = string.Empty;
	public string Bomb = string.Empty;
	public string Warning = string.Empty;
	public int Level;
	public string Pattern1;
	/// <summary>
	/// Weight stored as text. It is parsed with int.Parse only when Pattern1 is non-empty, and
	/// unparsable text throws.
	/// </summary>
	public string Pattern1Prob;
	public string Pattern2;
	public string Pattern2Prob;
	public string Pattern3;
	public string Pattern3Prob;
	public string Pattern4;
	public string Pattern4Prob;
	public float SpawnRate;
	public float SpeedMultiplier;
	public float SpawnRateVar;
	public string Special1;
	public float Special1Spawn;
	public float Special1SpawnVar;
	public string Special2;
	public float Special2Spawn;
	public float Special2SpawnVar;


	/// <summary>
	/// Gets the number of valid patterns.
	/// </summary>
	/// <returns>The valid pattern count.</returns>
	public int GetValidPatternCount()
	{
		if (_patternCount >= 0)
			return _patternCount;

		int count = 0;
		_patternProbSum = 0;
		_patternProbList.Clear();
		_patternNameList.Clear();

		// An empty pattern contributes neither to the count nor to the weight sum.
		if (!String.IsNullOrEmpty(Pattern1))
		{
			count++;
			_patternProbList.Add(int.Parse(Pattern1Prob));
			_patternNameList.Add(Pattern1);
			_patternProbSum += _patternProbList[_patternProbList.Count - 1];
		}

		if (!string.IsNullOrEmpty(Pattern2))
		{
			count++;
			_patternProbList.Add(int.Parse(Pattern2Prob));
			_patternNameList.Add(Pattern2);
			_patternProbSum += _patternProbList[_patternProbList.Count - 1];
		}

		if (!string.IsNullOrEmpty(Pattern3))
		{
			count++;
			_patternProbList.Add(int.Parse(Pattern3Prob));
			_patternNameList.Add(Pattern3);
			_patternProbSum += _patternProbList[_patternProbList.Count - 1];
		}

		if (!string.IsNullOrEmpty(Pattern4))
		{
			count++;
			_patternProbList.Add(int.Parse(Pattern4Prob));
			_patternNameList.Add(Pattern4);
			_patternProbSum += _patternProbList[_patternProbList.Count - 1];
		}

		_patternCount = count;

		return _patternCount;
	}

	/// <summary>
	/// Gets the pattern name by the order in the patten list.
	/// </summary>
	/// <returns>The pattern ordered by index.</returns>
	/// <param name="index">Index.</param>
	public string GetPatternByIndex(int index)
	{
		// Index is the column slot 0 to 3. Any other value returns an empty string.
		switch (index)
		{
		case 0:
			return Pattern1;
		case 1:
			return Pattern2;
		case 2:
			return Pattern3;
		case 3:
			return Pattern4;
		}

		return string.Empty;
	}

	/// <summary>
	/// Rolls the dice to find a valid pattern.
	/// </summary>
	/// <returns>The dice of pattern probability assigned.</returns>
	public string GetPatternByDice()
	{
		int patternCount = GetValidPatternCount();
		if (patternCount == 0)
			return string.Empty;

		int boundary = 0;

		// The dice falls in 0 to sum-1. Example: weights 50, 30 and 20 give 0-49 for the first
		// pattern, 50-79 for the second and 80-99 for the third. With a sum of 0 the dice is 0,
		// nothing matches, and the result is empty.
		int dice = UnityEngine.Random.Range(0, _patternProbSum);

		for (int i = 0; i < patternCount; i++)
		{
			boundary += _patternProbList[i];

			if (dice < boundary)
				return _patternNameList[i];
		}

		return string.Empty;
	}
}
