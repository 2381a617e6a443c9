/*
 * An empty class with only a parameterless constructor and no state.
 */
using UnityEngine;
using P31RestKit;
using Parse;

public class CBGNotificationServices
{
	public CBGNotificationServices ()
	{
	}
}
