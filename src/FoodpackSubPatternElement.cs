using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This class maps to one line in the Pattern csv
/// </summary>
[Serializable]
public class FoodpackSubPatternElement
{
	public List<FoodpackSubPatternSpawnData> spawnList;

	// Each delay is called once.
	public float beforeDelayUnit;
	/// <summary>
	/// Both values are counts of empty rows. SetSubPattern sets afterDelayUnit only on a pattern's
	/// last element.
	/// </summary>
	public float afterDelayUnit;
}
