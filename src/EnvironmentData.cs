/*
 * Serializable record for one environment row: an id, a background image, three treasures each
 * paired with a y value, and five soil layers each paired with a depth.
 */
using System;
using UnityEngine;

/// <summary>
/// Environment data.
/// </summary>
[Serializable]
public class EnvironmentData
{
	public string id;
	public string BackgroundImg;

	public int treasure1y;
	public string treasure1;
	public int treasure2y;
	public string treasure2;
	public int treasure3y;
	public string treasure3;

	public string Soil1;			// The deepest layer.
	public int SoilDeep1;

	public string Soil2;
	public int SoilDeep2;

	public string Soil3;
	public int SoilDeep3;

	public string Soil4;
	public int SoilDeep4;

	public string Soil5;
	public int SoilDeep5;			// The most shallow layer.
}
