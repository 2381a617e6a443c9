using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The structure of each sub pattern. The FoodPack csv splits patterns into lines of
/// sub-patterns. This structure represents the minimal unit of such sub-pattern.
/// </summary>
[Serializable]
public class FoodpackSubPatternSpawnData
{
	public List<string> foodNameList;
	/// <summary>
	/// Ranges from 0.1 for column H1 to 0.9 for column H9.
	/// </summary>
	public float startHeight;
}
