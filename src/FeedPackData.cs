/*
 * Serializable feed-pack row; ConvertToGameData collects the Food1 to Food4 IDs into
 * feedDataIDList in that order and loads the pack's sprite from img.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holding raw data of feed packs.
/// </summary>
[Serializable]
public class FeedPackData  
{
	public string id = string.Empty;

	public int index;

	public string TEXT_Name = string.Empty;
	public string TEXT_Description = string.Empty;

	public string img;
	public string Food1;
	public string Food2;
	public string Food3;
	public string Food4;

	public Sprite Image;
	public List<string> feedDataIDList;

	[ExecuteInEditMode]
	public void ConvertToGameData()
	{
		feedDataIDList = new List<string>();

		// A null value, or one starting with "/", marks an unused slot and is skipped, so the list
		// holds zero to four IDs.
		if (Food1 != null && !Food1.StartsWith("/"))
		{
			feedDataIDList.Add(Food1);
		}

		if (Food2 != null && !Food2.StartsWith("/"))
		{
			feedDataIDList.Add(Food2);
		}

		if (Food3 != null && !Food3.StartsWith("/"))
		{
			feedDataIDList.Add(Food3);
		}

		if (Food4 != null && !Food4.StartsWith("/"))
		{
			feedDataIDList.Add(Food4);
		}

		if (img != null && img.Length != 0)
		{
			Image = FeedPackDataCenter.GetFeedpackSprite(img);
		}
	}
}
