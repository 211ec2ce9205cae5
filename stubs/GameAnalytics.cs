// Stands in for GameAnalytics' Unity SDK (the GA.API.Design calls): each design event is
// recorded in GA.Events, in the order sent (a new world starts it empty), and written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class GA
{
	public static readonly GA_API API = new GA_API();
	public static readonly List<string> Events = new List<string>();

	static GA()
	{
		Engine.WorldReset += Events.Clear;
	}
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		GA.Events.Add(eventName);
		Debug.Log("GA design event: " + eventName);
	}
}
