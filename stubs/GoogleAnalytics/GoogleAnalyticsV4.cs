// Stand-in for the Google Analytics V4 Unity plugin (GoogleAnalyticsV4, EventHitBuilder), written for this project's callers.
// Nothing is sent: each logged event prints one line, so a run shows what was logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("Analytics event: " + builder.category + "/" + builder.action + "/" + builder.label + "/" + builder.value);
	}
}

public class EventHitBuilder
{
	public string category = string.Empty;
	public string action = string.Empty;
	public string label = string.Empty;
	public long value;

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		category = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		action = eventAction;
		return this;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		label = eventLabel;
		return this;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		value = eventValue;
		return this;
	}
}
