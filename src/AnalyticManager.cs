/*
 * Forwards game events to the GoogleAnalyticsV4 component in googleAnalytics, which must be
 * assigned before any LogEvent call. Each overload builds an EventHitBuilder with a category plus,
 * optionally, an action and then either a numeric value or a label.
 */
using UnityEngine;

public class AnalyticManager : MonoBehaviour 
{
	private static AnalyticManager _instance;

	public static AnalyticManager Instance
	{
		get { return _instance; }
	}

	public GoogleAnalyticsV4 googleAnalytics;

	void Awake()
	{
		// Only the first instance to wake is kept; later ones leave Instance pointing at it.
		if(_instance==null)
		{
			_instance = this;
		}
	}

	public void LogEvent(string category)
	{
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory (category));
	}

	public void LogEvent(string category, string action)
	{
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory (category)
		                          .SetEventAction (action));
	}

	public void LogEvent(string category, string action, long value)
	{
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory(category)
		                         .SetEventAction(action)
		                         .SetEventValue(value));
	}

	/// <summary>
	/// A value and a label cannot be sent together, since no overload takes both.
	/// </summary>
	public void LogEvent(string category, string action, string label)
	{
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory(category)
		                         .SetEventAction(action)
		                         .SetEventLabel(label));
	}
}
