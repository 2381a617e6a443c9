/*
 * Serializable runtime state of one body: its id, slot index, remaining growth time, and mold and
 * rotten timers.
 */
using System;

[Serializable]
public class BodyDynamicData
{

	public string ID;
	public int index;
	public float growingTimeLeft;
	
	public enum EMoldStatus { NORMAL, MOLDING, ROTTEN }
	public EMoldStatus moldStatus = EMoldStatus.NORMAL;
	public float moldTimeLeft;
	public float rottenTimeLeft;
}
