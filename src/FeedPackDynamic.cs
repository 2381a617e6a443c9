/*
 * Serializable per-pack state that holds only whether the pack is unlocked.
 */
using System;
using UnityEngine;

[Serializable]
public class FeedPackDynamic  
{
	public bool isUnlocked;
}
