using System;
using UnityEngine;


/// <summary>
/// Raw data of food-spawn pattern.
/// </summary>
[Serializable]
public class FoodpackSubPatternDataRaw
{
	/// <summary>
	/// Rows that share a Pattern name form one pattern, in row order.
	/// </summary>
	public string Pattern;

	public string H1;
	public string H2;
	public string H3;
	public string H4;
	public string H5;
	public string H6;
	public string H7;
	public string H8;
	public string H9;

	/// <summary>
	/// Determines whether this instance is an empty sub-pattern. If that's the case, all H# values are null.
	/// </summary>
	/// <returns><c>true</c> if this instance is empty sub-pattern; otherwise, <c>false</c>.</returns>
	public bool isEmptySubpattern()
	{
		// Empty strings count as well as null. In FoodpackPatternData such a row becomes a delay
		// unit instead of a spawn.
		return (string.IsNullOrEmpty(H1) && string.IsNullOrEmpty(H2) && string.IsNullOrEmpty(H3) &&
			string.IsNullOrEmpty(H4) && string.IsNullOrEmpty(H5) && string.IsNullOrEmpty(H6) &&
			string.IsNullOrEmpty(H7) && string.IsNullOrEmpty(H8) && string.IsNullOrEmpty(H9));
	}
}
