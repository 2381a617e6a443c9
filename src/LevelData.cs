using System;

/// <summary>
/// One row of the LevelData sheet: the body grown at that level, its mutations, its growing and
/// its soil.
/// </summary>
[Serializable]
public class LevelData
{
	public string Body;
	public string MutationBodyA;
	public string MutationBodyB;
	public int MutationRateA;
	public int MutationRateB;
	public int GrowingTime;
	public int GrowBar;
	public string Soil;
	public string Revive;
	public string GrowLimit;
}
